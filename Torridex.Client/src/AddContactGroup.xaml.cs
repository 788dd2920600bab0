/*
 * Hosts a dialog that adds a named contact group to the shared contact list. Show builds a
 * ThemeWindow around a new instance and keeps it in the static Instance. Enter in the name box or
 * OK runs Apply, and Apply or Cancel goes through the static Close, which finds the hosting window
 * from Instance and then clears it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Torridex.Service;
using Torridex.Service.Data;

namespace Torridex.Client
{
    public partial class AddContactGroup : UserControl, IWindowContent
    {
        /// <summary>
        /// The dialog Show opened; Close clears it.
        /// </summary>
        public static AddContactGroup Instance;

        public AddContactGroup()
        {
            InitializeComponent();
        }

        private void TextBoxGroupName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Apply();
            }
        }
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            Apply();
        }

        private void Apply()
        {
            string groupName = TextBoxGroupName.Text;
            ContactGroup cg = new ContactGroup();
            cg.Name = groupName;
            var c = AppData.ContactList;
            // The match is exact and case-sensitive: if a group named "Friends" exists, "friends"
            // passes and "Friends" is refused.
            var ret = from a in c
                      where a.Name == groupName
                      select a;
            
            // On a clash the dialog stays open so the name can be edited.
            if (ret.Count() != 0)
            {
                Util.ShowMessageBoxError(StringResources.Instance.ExistNameMsg);
                return;
            }

            c.Add(cg);
            ContactListView.Instance.Items.Refresh();
            Close();
        }

        private static void Close()
        {
            // Needs Instance as Show set it; the constructor does not set Instance, so only a
            // dialog opened through Show can close here.
            ThemeWindow.GetCurrentAccessWindow(AddContactGroup.Instance).CloseWindow(AddContactGroup.Instance);
            AddContactGroup.Instance = null;
        }

        public static void Show()
        {
            ThemeWindow window = new ThemeWindow();
            window.ShowWindow(Instance = new AddContactGroup());
            window.Show();
        }

        #region IWindowContent

        public void LoadContent()
        {
        }

        public void UnloadContent()
        {
        }
        #endregion
    }
}
