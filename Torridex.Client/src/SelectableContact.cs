using Torridex.Service.Data;

namespace Torridex.Client
{
    /// <summary>
    /// Contact with a selection flag for list checkboxes; the flag does not raise change
    /// notifications.
    /// </summary>
    public class SelectableContact : Contact
    {
        /// <summary>
        /// The contact this entry was made from.
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// A selectable entry for a contact: its number and names, with the contact as Tag.
        /// </summary>
        public static SelectableContact FromContact(Contact contact)
        {
            return new SelectableContact
            {
                ID = contact.ID,
                Name = contact.Name,
                Comment = contact.Comment,
                GroupName = contact.GroupName,
                Tag = contact
            };
        }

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
