/*
 * A WPF user control that shows one contact's profile in a ThemeWindow: the country/region, state
 * and city names, the chambers linked to the contact, and buttons to add or update the contact and
 * to close. Show creates the window with the contact as DataContext. LoadContent picks the chamber
 * list, hooks the tree's container-generation event, registers the instance in a static table
 * keyed by contact ID and fills the location boxes. UnloadContent drops the table entry. The add
 * and update buttons stay enabled only while the single shown chamber is the current chamber;
 * otherwise they are disabled and the location boxes are cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torridex.Service.Data;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;

namespace Torridex.Client
{
    /// <summary>
    /// Interaction logic for ContactProfile.xaml
    /// </summary>
    public partial class ContactProfile : System.Windows.Controls.UserControl, IWindowContent
    {
        /// <summary>
        /// Chambers bound to ChamberViewer. It is null until LoadContent runs, and it is replaced
        /// by a narrowed copy whenever it holds more than one entry.
        /// </summary>
        List<ChamberView> _chamberList;

        /// <summary>
        /// Null when DataContext is unset or holds anything other than a Contact. Each use reads
        /// DataContext again rather than a cached value.
        /// </summary>
        Service.Data.Contact _contact
        { get { return DataContext as Service.Data.Contact; } }

        public List<ChamberView> ChamberList
        { get { return _chamberList; } }

        /// <summary>
        /// One profile per contact ID. LoadContent writes the entry and UnloadContent removes it,
        /// so a second profile for the same ID replaces the first in this table.
        /// </summary>
        public static Dictionary<int, ContactProfile> InstanceList = new Dictionary<int, ContactProfile>();

        public ContactProfile()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The popup doesn't follow the TextBox when window moves, here's my solution.
        /// Provide the country list when role is not employee.
        /// </summary>
        internal void RefreshCountryRegion()
        {
            //test if the window is moved
            Window window = Window.GetWindow(this);
            double offset;
            try 
            { 
                // The first term converts the text box's origin within this control to a screen X;
                // the second is its X within the window. Each is rounded to whole pixels before
                // subtracting. Without a window the offset is 0 and the boxes keep their text,
                // while any nonzero value, including the catch value, clears all three.
                offset = (window != null) ?
                    (Math.Round(this.PointToScreen(TextBoxCountryRegion.TransformToAncestor(this).Transform(new Point(0, 0))).X) - Math.Round(TextBoxCountryRegion.TransformToAncestor(window).Transform(new Point(0, 0)).X)) : 0;
            }
            catch {
                // 999.0 marks that the offset could not be measured (e.g. before the window is
                // shown), which also clears the boxes before they are filled.
                offset = 999.0;
            }
            if (offset != 0)
            {
                TextBoxState.Text = string.Empty;
                TextBoxCity.Text = string.Empty;
                TextBoxCountryRegion.Text = string.Empty;
            }
            string country, state, city;
            // Both buttons are enabled on every call; the StatusChanged handler can disable them
            // again once the tree's containers exist.
            this.ButtonAddContact.IsEnabled = true;
            this.ButtonUpdate.IsEnabled = true;
            // The names come from the location list (AppData.Location); a code missing from it
            // leaves the boxes empty.
            try
            {
                // On success each box shows the name and keeps the contact's raw code in Tag. On
                // InvalidOperationException the tags become null and state and city are cleared,
                // while the country box keeps whatever text it held before the call.
                CountryRegionPanel.GetText(_contact.CountryRegion, _contact.State, _contact.City, out country, out state, out city);
                TextBoxCountryRegion.Text = country;
                TextBoxCountryRegion.Tag = _contact.CountryRegion;
                TextBoxState.Text = state;
                TextBoxState.Tag = _contact.State;
                TextBoxCity.Text = city;
                TextBoxCity.Tag = _contact.City;
            }
            catch (InvalidOperationException)
            {
                TextBoxCountryRegion.Tag = null;
                TextBoxState.Tag = null;
                TextBoxState.Clear();
                TextBoxCity.Tag = null;
                TextBoxCity.Clear();
            }
        }

        /// <summary>
        /// Acts only when the generator reaches ContainersGenerated. Assigning ItemsSource inside
        /// it regenerates the containers, so it runs again on the narrowed list.
        /// </summary>
        void ChamberViewer_ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            //ChamberViewer initialization, find chamber in tree view for contact.
            if (ChamberViewer.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                if (_chamberList.Count > 0)
                {
                    if (_chamberList.Count > 1)
                    {
                        // Example: three chambers, one with the current chamber's ID, narrow to
                        // one. The next pass then takes the Count == 1 branch, selects that
                        // chamber and re-enables the buttons, but the boxes stay cleared. If none
                        // match, the list becomes empty and the next pass takes the else branch.
                        _chamberList = _chamberList.Where(n => n.ID == GlobalDataSingleton.GetInstance().CurrentChamber.Id).ToList<ChamberView>();
                        ChamberViewer.ItemsSource = _chamberList;
                        this.ButtonAddContact.IsEnabled = false;
                        this.ButtonUpdate.IsEnabled = false;
                        TextBoxState.Clear();
                        TextBoxState.Tag = string.Empty;
                        TextBoxCity.Clear();
                        TextBoxCity.Tag = string.Empty;
                        TextBoxCountryRegion.Clear();
                        TextBoxCountryRegion.Tag = string.Empty;
                    }
                    else if (_chamberList.Count == 1)
                    {
                        // The container exists, since the status is ContainersGenerated at this
                        // point.
                        ((TreeViewItem)ChamberViewer.ItemContainerGenerator.ContainerFromItem(_chamberList[0])).IsSelected = true;
                        // An alpha of 128 out of 255 makes the selection highlight
                        // half-transparent black, and only within this tree's resources.
                        ChamberViewer.Resources[SystemColors.HighlightBrushKey] = new SolidColorBrush(Color.FromArgb(128, 0, 0, 0));
                        // Here the tags become empty strings, not null as in
                        // RefreshCountryRegion's catch.
                        if (GlobalDataSingleton.GetInstance().CurrentChamber.Id != _chamberList[0].ID)
                        {
                            this.ButtonAddContact.IsEnabled = false;
                            this.ButtonUpdate.IsEnabled = false;
                            TextBoxState.Clear();
                            TextBoxState.Tag = string.Empty;
                            TextBoxCity.Clear();
                            TextBoxCity.Tag = string.Empty;
                            TextBoxCountryRegion.Clear();
                            TextBoxCountryRegion.Tag = string.Empty;
                        }
                        else
                        {
                            this.ButtonAddContact.IsEnabled = true;
                            this.ButtonUpdate.IsEnabled = true;
                        }
                    }
                }
                else
                {
                    // With no chambers at all, the contact cannot be added or updated from this
                    // screen.
                    this.ButtonAddContact.IsEnabled = false;
                    this.ButtonUpdate.IsEnabled = false;
                    TextBoxState.Clear();
                    TextBoxState.Tag = string.Empty;
                    TextBoxCity.Clear();
                    TextBoxCity.Tag = string.Empty;
                    TextBoxCountryRegion.Clear();
                    TextBoxCountryRegion.Tag = string.Empty;
                }
            }
        }

        private void ChamberViewer_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (ChamberViewer.SelectedItem != null)
            {
                // A double-click enters the chosen chamber, as ContactChamberItem's menu does.
                Net.Current.EnterChamber(((ChamberView)ChamberViewer.SelectedItem).ID);
                // The lookup uses whatever CurrentChamber holds right after EnterChamber returns.
                // If no shown chamber matches it, or only one is shown, the view is left as it is.
                ChamberView currentChamber = _chamberList.Where(n => n.ID == GlobalDataSingleton.GetInstance().CurrentChamber.Id).FirstOrDefault();
                if (currentChamber != null)
                {
                    if (_chamberList.Count > 1)
                    {
                        _chamberList = _chamberList.Where(n => n.ID == GlobalDataSingleton.GetInstance().CurrentChamber.Id).ToList<ChamberView>();
                        ChamberViewer.ItemsSource = _chamberList;
                        this.ButtonAddContact.IsEnabled = false;
                        this.ButtonUpdate.IsEnabled = false;
                        TextBoxState.Clear();
                        TextBoxState.Tag = string.Empty;
                        TextBoxCity.Clear();
                        TextBoxCity.Tag = string.Empty;
                        TextBoxCountryRegion.Clear();
                        TextBoxCountryRegion.Tag = string.Empty;
                    }
                }
            }
        }

        private void ButtonAddContact_Click(object sender, RoutedEventArgs e)
        {
            // Without a contact the button does nothing. Only the ID, name and email address are
            // passed on to the request.
            if (this._contact != null)
            {
                // The request is written and sent by AddContactRequest (→ Net.AddContact).
                AddContactRequest.Show(new ContactSearchResponse() { Id = _contact.ID, Name = _contact.Name, EmailAddress = _contact.EmailAddress });
            }
        }

        /// <summary>
        /// The null sender and args are never read by the add handler.
        /// </summary>
        private void ButtonUpdate_Click(object sender, RoutedEventArgs e)
        {
            // Update and Add share one path: AddContactRequest checks whether the contact is
            // already in the list.
            this.ButtonAddContact_Click(null, null);
        }

        void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            // Closes this control through the ThemeWindow that currently holds it.
            ThemeWindow.GetCurrentAccessWindow(this).CloseWindow(this);
        }

        #region IWindowContent Members

        /// <summary>
        /// Runs when the window shows the screen, after the caller has set DataContext to the
        /// contact (the GET_CONTACT_PROFILE reply keeps the contact and its shown chambers in
        /// BufferedData).
        /// </summary>
        public void LoadContent()
        {
            if (_contact != null)
            {
                // The buffered list is bound as it stands. The narrowing elsewhere builds new
                // lists with ToList, so the buffered list itself is not changed.
                _chamberList = Manager.m.BufferedData.ContactChambers[_contact.ID];
            }
            else
            {
                // Without a contact, only chambers whose ID matches the current chamber are
                // listed.
                _chamberList = Manager.m.BufferedData.ChamberViews.Values.Where(n => n.ID == GlobalDataSingleton.GetInstance().CurrentChamber.Id).ToList<ChamberView>();
            }
            ChamberViewer.ItemsSource = _chamberList;

            // The handler is hooked before RefreshCountryRegion enables the buttons, so its
            // chamber checks can turn them off again once containers are generated.
            ChamberViewer.ItemContainerGenerator.StatusChanged += new EventHandler(ChamberViewer_ItemContainerGenerator_StatusChanged);

            InstanceList[_contact.ID] = this;
            RefreshCountryRegion();
        }

        public void UnloadContent()
        {
            // The key is read again from DataContext, so it must still hold the same contact as at
            // load time for the right entry to go.
            InstanceList.Remove(_contact.ID);
        }

        /// <summary>
        /// 在主题窗口中显示联系人的资料（GET_CONTACT_PROFILE 的回复）。
        /// </summary>
        public static void Show(Service.Data.Contact contact)
        {
            ThemeWindow window = new ThemeWindow();
            // DataContext is set in the initializer, so the contact is in place before ShowWindow
            // receives the control, and the window is shown only after that.
            window.ShowWindow(new ContactProfile() { DataContext = contact });
            window.Show();
        }

        #endregion
    }
}
