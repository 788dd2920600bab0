/*
 * Defines the chamber status codes and adds data-contract fields to ChamberView, along with checks
 * of its status code against those codes.
 */
using System.Runtime.Serialization;

namespace Torridex.Service.Data
{
    /// <summary>
    /// 展厅的状态（ChamberView.ChamberStatus）；MainPage.SetChamberList 另以 3（待审核）、4 比较。
    /// </summary>
    public static class ChamberStatus
    {
        public const int Active = 1;

        public const int Frozen = 2;
    }

    public partial class ChamberView
    {
        /// <summary>
        /// 是否为社区展厅（非 0）。
        /// </summary>
        [DataMember()]
        public int IsComunity { get; set; }

        [DataMember()]
        public int ChamberStatus { get; set; }

        public bool Active()
        {
            // The comparison is exact, so a view is never both Active and Frozen, and any other
            // code is neither.
            return ChamberStatus == Data.ChamberStatus.Active;
        }

        public bool Frozen()
        {
            return ChamberStatus == Data.ChamberStatus.Frozen;
        }
    }
}
