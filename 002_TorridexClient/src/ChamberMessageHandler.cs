using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Torridex.Service.Data;

namespace Torridex.Client
{
    /// <summary>
    /// A class to parse a flat message to a visual component.
    /// </summary>
    public class ChamberMessageHandler
    {
        #region Properties

        private List<string> _updatedPictures;

        public List<string> UpdatedPictures
        {
            get { return _updatedPictures; }
        }

        #endregion
    }
    public class ChamberAutoEqualityComparer : IEqualityComparer<ChamberAuto>
    {
        #region Properties

        /// <summary>
        /// Defines the globally shared singleton instance.
        /// </summary>
        public static ChamberAutoEqualityComparer Instance = new ChamberAutoEqualityComparer();

        #endregion
        #region Methods

        public bool Equals(ChamberAuto x, ChamberAuto y)
        {
            if (x == null || y == null)
            {
                return false;
            }

            return x.Id == y.Id
                && x.GroupId == y.GroupId
                && StringComparer.Ordinal.Equals(x.Name, y.Name)
                && StringComparer.Ordinal.Equals(x.CellphoneNumbers, y.CellphoneNumbers)
                && StringComparer.Ordinal.Equals(x.Comment, y.Comment);
        }

        public int GetHashCode(ChamberAuto obj)
        {
            int result = 0;

            result = (result * 397) ^ obj.Id;
            result = (result * 397) ^ obj.GroupId;

            if (obj.Name != null)
            {
                result = (result * 397) ^ obj.Name.GetHashCode();
            }
            if (obj.CellphoneNumbers != null)
            {
                result = (result * 397) ^ obj.CellphoneNumbers.GetHashCode();
            }
            if (obj.Comment != null)
            {
                result = (result * 397) ^ obj.Comment.GetHashCode();
            }

            return result;
        }

        #endregion
    }

    public class ContactGroupComparer : IComparer<ContactGroup>
    {
        #region Properties

        /// <summary>
        /// Defines the globally shared singleton instance.
        /// </summary>
        public static ContactGroupComparer Instance = new ContactGroupComparer();

        #endregion
        #region Methods

        public int Compare(ContactGroup x, ContactGroup y)
        {
            return x.Id - y.Id;
        }

        #endregion
    }
}
