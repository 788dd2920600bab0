using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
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
        /// GetData2.Data, refreshes the contact console and closes.
        /// </summary>
        private void Apply()
        {
            string newGroupName = TextBoxGroupName.Text;
            var c = AppOperationContract.GetClient();
            ContactGroup cg = new ContactGroup();
            cg.Name = newGroupName;
            // The query runs when Count is called, and the check compares names exactly, including
            // case.
            var ret = from a in c.GetContactGroup(cg)
                      where a.Name == newGroupName
                          select a;

            if (ret.Count() != 0)
            {
                Util.ShowMessageBoxError(S.GetLanguageValue("ExistNameMsg"));
                return;
            }
            
            // Renames the object Show put in GetData2.Data, not the probe built above, so that
            // object must still be set when OK or Enter is pressed.
            ContactGroup contactGroup = GetData2.Data;
            contactGroup.Name = TextBoxGroupName.Text;
            c.UpdateContactGroup(contactGroup);
            Workspace.This.ContactConsole.Refresh();
            Close();
        }

        private static void Close()
        {
            RenameContactGroup.Instance = null;
            MainWindow.ContentSlideInFromRight(Entry.MainWindow.DefaultContent);
        }

        /// <summary>
        /// Stores the group before building the dialog, because LoadContent reads the name from
        /// GetData2.Data.
        /// </summary>
        public static void Show(ContactGroup contactGroup)
        {
            GetData2.Data = contactGroup;
            MainWindow.ContentSlideOutFromBottom(new RenameContactGroup());
        }

        #region IWindowContent

        public void LoadContent()
        {
            TextBoxGroupName.Text = GetData2.Data.Name;
            TextBoxGroupName.Focus();
        }

        public void UnloadContent()
        {

        }
        #endregion
    }
}
