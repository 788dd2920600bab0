using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Torridex.Service.Data;

namespace Torridex.Client
{
    public partial class AddContactGroup : UserControl, IWindowContent
    {
        /// <summary>
        /// The constructor never sets this, so it stays null unless other code assigns it.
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

        /// <summary>
        /// Adds a group only when no existing group has exactly the same name. The same object used
        /// for the lookup is sent to AddContactGroup.
        /// </summary>
        private void Apply()
        {
            string groupName = TextBoxGroupName.Text;
            ContactGroup cg = new ContactGroup();
            cg.Name = groupName;
            var c = AppOperationContract.GetClient();
            var ret = from a in c.GetContactGroup(cg)
                      where a.Name == groupName
                      select a;
            
            // A duplicate name shows a message and leaves the dialog open so the user can change
            // it.
            if (ret.Count() != 0)
            {
                Util.ShowMessageBoxError(S.GetLanguageValue("ExistNameMsg"));
                return;
            }

            c.AddContactGroup(cg);
            Workspace.This.ContactConsole.Refresh();
            Close();
        }

        private static void Close()
        {
            AddContactGroup.Instance = null;
            MainWindow.ContentSlideInFromRight(Entry.MainWindow.DefaultContent);
        }

        public static void Show()
        {
            MainWindow.ContentSlideOutFromBottom(new AddContactGroup());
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
