using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Torridex.Service.Data;

namespace Torridex.Client
{
    public partial class UpdateContactGroup : UserControl, IWindowContent
    {
        private Contact _contact;

        public static UpdateContactGroup Instance;
     
      

        /// <summary>
        /// ctor
        /// </summary>
        public UpdateContactGroup()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// button add contact group click
        /// </summary>
        /// <param name="sender">sender of the command</param>
        /// <param name="e">routed event arguments</param>
        private void ButtonAddContactGroup_Click(object sender, RoutedEventArgs e)
        {
            AddContactGroup.Show();
        }

     
        // This method is called when the user control is loaded
        private void UpdateContactGroup_Loaded(object sender, RoutedEventArgs e)
        {
          
        }

        /// <summary>
        /// buttone cancel click callback
        /// </summary>
        /// <param name="sender">sender of the command</param>
        /// <param name="e">routed event arguments</param>
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            string displayName = EditGroupName.Text;
            string groupName = displayName;
            // Appends "1" to the display name until no group uses it, then does the same for the
            // name. The loop ends only when both are free. E.g. with "Work" and "Work1" taken,
            // "Work" becomes "Work11".
            while (true)
            {
                // Both lookups re-scan ContactGroups on every pass.
                var group = AppData.ContactList.Where(a => a.Name == displayName).FirstOrDefault();
                if (group == null)
                {
                    group = AppData.ContactList.Where(a => a.Name == groupName).FirstOrDefault();
                    if (group != null)
                    {
                        groupName += "1";
                        continue;
                    }
                    break;
                }
                else
                {
                    displayName += "1";
                }
            }

            Apply();
            Close();
        }

        /// <summary>
        /// Lists the contact's groups, showing DisplayName, and preselects the group whose Name
        /// equals groupName.
        /// </summary>
        public static void Apply(Contact contact,string groupName)
        {
            UpdateContactGroup dialog =  new UpdateContactGroup();
            dialog._contact = contact;
          
            dialog.EditGroupName.ItemsSource = AppData.ContactList;
            dialog.EditGroupName.SelectedValue = "displayName";
            dialog.EditGroupName.DisplayMemberPath = "Name";
            dialog.EditGroupName.SelectedValuePath = "Name";
            // This is set after SelectedValuePath so it is matched against Name and not against
            // the whole item.
            dialog.EditGroupName.SelectedValue = groupName;//Name  = groupName

            ThemeWindow window = new ThemeWindow();
            window.ShowWindow(Instance = dialog);
            window.Show();
        }
        private void Apply()
        {
            // The contact moves into the picked or typed group. Net keeps the contact, its CONTACT
            // row and the contact tree's groups (AppData.ContactList), which the tree then shows.
            Net.Current.UpdateContactGroup(_contact.ID, EditGroupName.Text);
            ContactListView.Instance.ItemsSource = AppData.ContactList;
        }
        // This method is called when the user closes the user control
        private static void Close()
        {
            // Closes the window of the dialog Show opened.
            ThemeWindow.GetCurrentAccessWindow(Instance).CloseWindow(Instance);
        }

        public static void Show(Contact contact)
        {
            string displayGroupName = "";
            string groupName = "";
            if (AppData.ContactList.Any(a => a.Name == contact.GroupName))
            {
                // Any already proved that a match exists, so this never returns null.
                ContactGroup contactGroup = AppData.ContactList.Where(a => a.Name == contact.GroupName).FirstOrDefault();
                displayGroupName = contactGroup.Name;
                groupName = contactGroup.Name;
            }
            UpdateContactGroup dialog = new UpdateContactGroup();
            dialog._contact = contact;
            dialog.EditGroupName.ItemsSource = AppData.ContactList;
            dialog.EditGroupName.DisplayMemberPath = "Name";
            dialog.EditGroupName.SelectedValuePath = "Name";
            dialog.EditGroupName.SelectedValue = groupName;
            dialog.EditGroupName.Text = displayGroupName;
            ThemeWindow window = new ThemeWindow();
            window.ShowWindow(Instance = dialog);
            window.Show();
        }

        /// <summary>
        /// Implementation of the LoadContent method of the IWindowContent interface
        /// </summary>
        public void LoadContent()
        {
        }

        /// <summary>
        /// Implementation of the UnloadContent method of the IWindowContent interface
        /// </summary>
        public void UnloadContent()
        {
        }
    }
}
