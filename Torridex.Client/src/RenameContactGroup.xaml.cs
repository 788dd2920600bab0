using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Torridex.Service;
using Torridex.Service.Data;

namespace Torridex.Client
{
    public partial class RenameContactGroup : UserControl, IWindowContent
    {
        /// <summary>
        /// Holds the dialog currently shown, so other code can reach it; Close clears it back to
        /// null.
        /// </summary>
        public static RenameContactGroup Instance;

        /// <summary>
        /// The group being renamed, set by Show.
        /// </summary>
        private static ContactGroup Data;

        public RenameContactGroup()
        {
            InitializeComponent();
            Instance = this;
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

        /// <summary>
        /// Rejects a name any existing group already has, then renames the group stored in
        /// Data, refreshes the contact list and closes.
        /// </summary>
        private void Apply()
        {
            string newGroupName = TextBoxGroupName.Text;
            var c = AppData.ContactList;
            ContactGroup cg = new ContactGroup();
            cg.Name = newGroupName;
            // The query runs when Count is called, and the check compares names exactly, including
            // case.
            var ret = from a in c
                      where a.Name == newGroupName
                          select a;

            if (ret.Count() != 0)
            {
                Util.ShowMessageBoxError(StringResources.Instance.ExistNameMsg);
                return;
            }
            
            // Renames the object Show put in Data, not the probe built above, so that
            // object must still be set when OK or Enter is pressed.
            ContactGroup contactGroup = Data;
            Net.Current.RenameContactGroup(contactGroup.Name, TextBoxGroupName.Text);
            contactGroup.Name = TextBoxGroupName.Text;
            ContactListView.Instance.Items.Refresh();
            Close();
        }

        private static void Close()
        {
            ThemeWindow.GetCurrentAccessWindow(RenameContactGroup.Instance).CloseWindow(RenameContactGroup.Instance);
            RenameContactGroup.Instance = null;
        }

        /// <summary>
        /// Stores the group before building the dialog, because LoadContent reads the name from
        /// Data.
        /// </summary>
        public static void Show(ContactGroup contactGroup)
        {
            Data = contactGroup;
            ThemeWindow window = new ThemeWindow();
            window.ShowWindow(new RenameContactGroup());
            window.Show();
        }

        #region IWindowContent

        public void LoadContent()
        {
            TextBoxGroupName.Text = Data.Name;
            TextBoxGroupName.Focus();
        }

        public void UnloadContent()
        {

        }
        #endregion
    }
}
