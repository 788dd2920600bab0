/*
 * Holds one chamber auto record as plain settable properties, with no validation or other logic;
 * each setter stores its value unchanged.
 */
namespace Torridex.Client
{
    /// <summary>
    /// All values start at zero or empty until set.
    /// </summary>
    public class ChamberAuto
    {
        /// <summary>
        /// ChamberId and ChannelId behave the same as the auto-properties below despite their
        /// explicit backing fields.
        /// </summary>
        private int _chamberId = 0;
        public int ChamberId
        {
            get { return _chamberId; }
            set { _chamberId = value; }
        }

        private int _channelId = 0;
        public int ChannelId
        {
            get { return _channelId; }
            set { _channelId = value; }
        }

        public int Id { get; set; }

        public int GroupId { get; set; }

        public string Name { get; set; }

        public string CellphoneNumbers { get; set; }

        public string Comment { get; set; }

        private string _password = "";
        public string Password
        {
            get { return _password; }
            // Null is accepted, so Password can become null after its non-null start.
            set { _password = value; }
        }
    }
}
