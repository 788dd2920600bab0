using Torridex.Service.Data;

namespace Torridex.Client
{
    /// <summary>
    /// Contact with a selection flag for list checkboxes; the flag does not raise change
    /// notifications.
    /// </summary>
    public class SelectableContact : Contact
    {
        private bool _isSelected = false;
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
            }
        }
    }
}
