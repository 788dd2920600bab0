/*
 * Shows the user's non-stranger contacts, sorted by name, as a selectable list in a modal themed
 * window, and passes the chosen contacts' Tag values to a callback when OK is pressed. Show builds
 * the control, sets Callback and Caller, and stores the window in _host before ShowDialog. Loaded
 * then fills _source and binds it to the list, so Apply depends on Loaded having run first. Both
 * buttons close the window through _host.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Torridex.Service.Data;

namespace Torridex.Client
{
    /// <summary>
    /// 联系人选择控件
    /// </summary>
    public partial class ContactSelector : UserControl
    {
        /// <summary>
        /// Set only by Show, and both buttons close through it, so the control expects to be opened
        /// via Show.
        /// </summary>
        private ThemeWindow _host = null;
        private List<SelectableContact> _source;
        private DependencyObject _caller = null;

        public DependencyObject Caller
        {
            get { return this._caller; }
            set { this._caller = value; }
        }
        public Action<object> Callback { get; set; }
        public object CallbackState { get; set; }

        public ContactSelector()
        {
            RenderOptions.SetBitmapScalingMode(this, BitmapScalingMode.LowQuality);
            InitializeComponent();
            this.Loaded += this.ContactSelector_Loaded;
        }

        private void ContactSelector_Loaded(object sender, RoutedEventArgs e)
        {
            this.LoadData();
            this.cSelectableContactList.ItemsSource = this._source;
        }

        private void LoadData()
        {
            this._source = null;

            // Contacts flagged as Stranger are left out; the rest are copied to an array so the
            // count and the loop see the same snapshot.
            Contact[] contacts = GlobalDataSingleton.GetInstance().ContactList.Where(a => !(a.Stranger)).OrderBy(a => a.Name).ToArray();

            // Allows 32 pixels per contact plus 32 extra: 10 contacts give 352, and the 800 cap is
            // reached at 24 contacts (32 + 32 * 24).
            this.cSelectableContactList.Height = Math.Min(800, 32 + 32 * (contacts.Length));

            var tmp_selectableContacts = new List<SelectableContact>(contacts.Length);

            foreach (Contact contact in contacts)
            {
                tmp_selectableContacts.Add(SelectableContact.FromContact(contact));
            }

            this._source = tmp_selectableContacts;
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            this._host.Close();
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            this.Apply();
            // Apply runs first, so the callback fires while the window is still open.
            this.ButtonCancel_Click(null, null);
        }

        private void Apply()
        {
            if (this.Callback != null)
            {
                List<SelectableContact> selectedContacts = this._source.Where(x => x.IsSelected).ToList();
                // When nothing is ticked, the highlighted row counts as the only choice; with
                // neither, the callback gets an empty list.
                if (selectedContacts.Count == 0 && this.cSelectableContactList.SelectedItem != null)
                    selectedContacts.Add((SelectableContact)this.cSelectableContactList.SelectedItem);

                // 输出转换
                List<object> results = new List<object>(selectedContacts.Count);
                foreach (SelectableContact contact in selectedContacts)
                {
                    results.Add(contact.Tag);
                }

                // The callback receives a List<object> of tags typed as object; it is skipped
                // entirely when Callback is null.
                this.Callback(results);
            }
        }

        public static void Show(Action<object> callback, DependencyObject caller)
        {
            ContactSelector selector = new ContactSelector();
            selector.Callback = callback;
            selector.Caller = caller;

            // The selector is shown modal in its own themed window, owned by the caller's window;
            // Cancel and OK close it.
            ThemeWindow window = new ThemeWindow();
            window.Owner = Window.GetWindow(caller);
            selector._host = window;
            window.Content = selector;
            window.ShowDialog();
        }
    }
}
