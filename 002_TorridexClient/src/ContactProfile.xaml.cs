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
using Torridex.Renderer.Screen;
using System.Windows.Documents;
using Torridex.Renderer.Utility;

namespace Torridex.Client
{
    /// <summary>
    /// Interaction logic for ContactProfile.xaml
    /// </summary>
    public partial class ContactProfile : System.Windows.Controls.UserControl, IWindowContent
    {
        List<ChamberGroup> _chamberList;

        Service.Data.Contact _contact
        { get { return DataContext as Service.Data.Contact; } }

        public List<ChamberGroup> ChamberList
        { get { return _chamberList; } }

        public static Dictionary<int, ContactProfile> InstanceList = new Dictionary<int, ContactProfile>();

        public ContactProfile()
        {
            InitializeComponent();

            // FindName returns null when no StackPanelPreferredLanguage element exists, in which
            // case the radio buttons are built but never shown.
            StackPanel languagePanel = this.FindName("StackPanelPreferredLanguage") as StackPanel;
            foreach (Language lan in DataManager.LanList)
            {
                RadioButton rb = new RadioButton() { Content = lan.Title, Name = lan.Abbreviation, GroupName = "PreferredLanguage" };
                if (languagePanel != null)
                {
                    languagePanel.Children.Add(rb);
                }
                // The check is made against the global profile's contact, not _contact, and uses a
                // substring match, so an abbreviation contained in a longer stored value also
                // counts as preferred.
                if (_contact != null && !String.IsNullOrEmpty(Profile.GlobalProfile.Contact.PreferredLanguage) && Profile.GlobalProfile.Contact.PreferredLanguage.Contains(lan.Abbreviation))
                {
                    rb.IsChecked = true;
                }
            }

            if (_contact != null)
            {
                if (_contact.NavigationChamber == null && _contact.ChamberId > 0)
                {
                    _contact.NavigationChamber = DataManager.GetEntity<Chamber>(_contact.ChamberId);
                }
                // Keeps the contact's own chamber and its parent, so the tree can show two roots.
                // The StatusChanged handler later narrows this back to the session's chamber when
                // there is more than one.
                _chamberList = DataManager.Chambers.Where
                    (
                        x => x.ChamberId == DataManager.GetEntity<Chamber>(_contact.ChamberId).ChamberId || x.ChamberId == DataManager.GetEntity<Chamber>(_contact.ChamberId).ParentId
                    ).ToList<ChamberGroup>();
            }
            else
            {
                _chamberList = DataManager.Chambers.Where(n => n.ChamberId == Profile.GlobalProfile.Session.ChamberId).ToList<ChamberGroup>();
            }
            ChamberViewer.ItemsSource = _chamberList;

            ChamberViewer.ItemContainerGenerator.StatusChanged += new EventHandler(ChamberViewer_ItemContainerGenerator_StatusChanged);

            // Instances are keyed by the contact's index in DataManager.Users. A contact not in
            // that list gives index -1, so all such screens share a single entry and each new one
            // replaces the last.
            InstanceList[DataManager.Users.IndexOf(_contact)] = this;
            // This dereferences _contact and its NavigationChamber without a check, so the
            // DataContext has to be a Contact whose chamber is set before this runs.
            RefreshCountryRegion();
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
                // The offset is the difference between this control's screen X and the TextBox's X
                // inside the window, both rounded. Any nonzero result clears all three location
                // boxes before they are filled again; with no window it is 0 and nothing is
                // cleared.
                offset = (window != null) ?
                    (Math.Round(this.PointToScreen(TextBoxCountryRegion.TransformToAncestor(this).Transform(new Point(0, 0))).X) - Math.Round(TextBoxCountryRegion.TransformToAncestor(window).Transform(new Point(0, 0)).X)) : 0;
            }
            catch {
                // 999.0 marks that the offset could not be measured; the popup offsets below test
                // for this exact value and fall back to EnumHelper.GetPopupOffset instead of using
                // it as a real offset.
                offset = 999.0;
            }
            if (offset != 0)
            {
                TextBoxState.Text = string.Empty;
                TextBoxCity.Text = string.Empty;
                TextBoxCountryRegion.Text = string.Empty;
            }
            int division = (int)this._contact.ContactType;
            StateProvince country = null;
            StateProvince state = null;

            for (int i = 0; i <= division; i++)
            {
                // Selects the tab named after each ContactType from 0 up to the contact's level,
                // so a level-3 contact gets tabs 0 through 3 selected in turn. Every such name
                // must exist in Navigation, or FindName returns null and the GetType call throws.
                Navigation.FindName(((ContactType)i).ToString()).GetType().GetProperty("IsSelected").SetValue(
                    Navigation.FindName(((ContactType)i).ToString()), true, null);
            }

            #region If the contact doesn't belong to the chamber, then clear location and disable comboxes.
            // Only a contact whose chamber matches the session's chamber can be added or updated.
            // Any other contact gets both buttons disabled and all three location boxes emptied,
            // with Tag set to an empty string rather than null, and the method returns before
            // filling anything.
            if (Profile.GlobalProfile.Session.ChamberId != _contact.NavigationChamber.ChamberId)
            {
                this.ButtonAddContact.IsEnabled = false;
                this.ButtonUpdate.IsEnabled = false;
                TextBoxState.Clear();
                TextBoxState.Tag = string.Empty;
                TextBoxCity.Clear();
                TextBoxCity.Tag = string.Empty;
                TextBoxCountryRegion.Clear();
                TextBoxCountryRegion.Tag = string.Empty;
                return;
            }
            else
            {
                this.ButtonAddContact.IsEnabled = true;
                this.ButtonUpdate.IsEnabled = true;
                #endregion
                #region If the contact isn't Employee...
                // Level 0 (Employee) disables all three location boxes. Higher levels fill the
                // boxes progressively: level 2 and up gets a country, level 3 and up a state,
                // level 4 and up a city.
                if (division >= 1)
                {
                    //Get country list.
                    List<StateProvince> provinces = DataManager.StateProvinceList.Where(x => x.StateProvinceId == _contact.NavigationChamber.ParentId || x.StateProvinceId == _contact.NavigationChamber.StateProvinceId)
                        .OrderByDescending(x => x.StateProvinceId).ToList<StateProvince>();

                    //set text and tag in textbox for regions once location level of the contact is higher than 1.
                    if (division > 1 && provinces.Count() > 0)
                    {
                        // The list is sorted by descending StateProvinceId, so the country is the
                        // entry with the highest id and the state (taken below) is the one with
                        // the lowest. A state is only set when there are at least two entries, so
                        // with a single match the country and state are never the same record.
                        country = provinces.FirstOrDefault();
                        TextBoxCountryRegion.Text = country.Name;
                        TextBoxCountryRegion.Tag = country.StateProvinceId;
                    }
                    else
                    {
                        TextBoxCountryRegion.Tag = null;
                    }

                    //set text and tag in textbox for states once location level of the contact is higher than 2.
                    if (division > 2 && provinces.Count() > 1)
                    {
                        state = provinces.LastOrDefault();
                        TextBoxState.Text = state.Name;
                        TextBoxState.Tag = state.StateProvinceId;
                    }
                    else
                    {
                        TextBoxState.Tag = null;
                        TextBoxState.Clear();
                    }

                    //set text and tag in textbox for cities once location level of the contact is higher than 3.
                    if (division > 3)
                    {
                        // At level 4 and above, the city box shows the contact's own chamber, and
                        // its Tag holds the chamber id rather than a StateProvinceId.
                        TextBoxCity.Text = _contact.NavigationChamber.Name;
                        TextBoxCity.Tag = _contact.NavigationChamber.ChamberId;
                    }
                    else
                    {
                        TextBoxCity.Tag = null;
                        TextBoxCity.Clear();
                    }
                #endregion
                    #region Get the regions if division is larger than 0
                    switch (division)
                    {
                        case 1:
                            TextBoxCountryRegion.SetValue(Popup.HorizontalOffsetProperty, offset == 999.0 ? EnumHelper.GetPopupOffset("CountryRegion") : offset);
                            TextBoxState.SetValue(Popup.HorizontalOffsetProperty, (double)EnumHelper.GetPopupOffset("State"));
                            TextBoxCity.SetValue(Popup.HorizontalOffsetProperty, (double)EnumHelper.GetPopupOffset("City"));
                            // With a single root, the highlight brush is dimmed so the selection
                            // stays visible. The root is only auto-selected when the contact has
                            // no chamber yet (ChamberId 0).
                            if (_chamberList.Count == 1)
                            {
                                ChamberViewer.Resources[SystemColors.HighlightBrushKey] = new SolidColorBrush(Color.FromArgb(128, 0, 0, 0));
                                if (0 == _contact.ChamberId)
                                {
                                    _chamberList[0].TreeViewItem.IsSelected = true;
                                }
                            }
                            break;
                        case 2:
                            TextBoxCountryRegion.SetValue(Popup.HorizontalOffsetProperty, offset == 999.0 ? EnumHelper.GetPopupOffset("CountryRegion") : offset);
                            TextBoxState.SetValue(Popup.HorizontalOffsetProperty, offset == 999.0 ? EnumHelper.GetPopupOffset("State") : offset);
                            TextBoxCity.SetValue(Popup.HorizontalOffsetProperty, (double)EnumHelper.GetPopupOffset("City"));
                            if (_chamberList.Count == 1)
                            {
                                ChamberViewer.Resources[SystemColors.HighlightBrushKey] = new SolidColorBrush(Color.FromArgb(128, 0, 0, 0));
                                if (0 == _contact.ChamberId)
                                {
                                    _chamberList[0].TreeViewItem.IsSelected = true;
                                }
                            }
                            break;

                        default:
                            TextBoxCountryRegion.SetValue(Popup.HorizontalOffsetProperty, offset == 999.0 ? EnumHelper.GetPopupOffset("CountryRegion") : offset);
                            TextBoxState.SetValue(Popup.HorizontalOffsetProperty, offset == 999.0 ? EnumHelper.GetPopupOffset("State") : offset);
                            TextBoxCity.SetValue(Popup.HorizontalOffsetProperty, offset == 999.0 ? EnumHelper.GetPopupOffset("City") : offset);
                            break;
                    }
                    #endregion
                }
                else
                {
                    TextBoxState.IsEnabled = false;
                    TextBoxCity.IsEnabled = false;
                    TextBoxCountryRegion.IsEnabled = false;
                }
            }
        }

        void ChamberViewer_ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            //ChamberViewer initialization, find chamber in tree view for contact.
            if (ChamberViewer.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                // Employees can never be added or updated from this screen, whatever chamber they
                // are in.
                if (this._contact.ContactType == ContactType.Employee)
                {
                    this.ButtonAddContact.IsEnabled = false;
                    this.ButtonUpdate.IsEnabled = false;
                }
                else
                {
                    if (_chamberList.Count > 0)
                    {
                        if (_chamberList.Count > 1)
                        {
                            // Narrowing the source to the session's chamber regenerates the
                            // containers, which fires this handler again. On that second pass the
                            // single-item branch below runs.
                            _chamberList = _chamberList.Where(n => n.ChamberId == Profile.GlobalProfile.Session.ChamberId).ToList<ChamberGroup>();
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
                        if (_chamberList.Count == 1)
                        {
                            // This assumes ChamberGroup.TreeViewItem has already been set for the
                            // generated container, since the status is ContainersGenerated at this
                            // point.
                            _chamberList[0].TreeViewItem.IsSelected = true;
                            ChamberViewer.Resources[SystemColors.HighlightBrushKey] = new SolidColorBrush(Color.FromArgb(128, 0, 0, 0));
                            if (Profile.GlobalProfile.Session.ChamberId != _chamberList[0].ChamberId)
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

        private void ChamberViewer_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (ChamberViewer.SelectedItem != null)
            {
                this.Tag = UI.Language == "ENG" ? "The contact won't be saved in DB until the button Apply Changes" : "儲存之前，對聯系人線上的修改不會被真正地保存進數據庫";
            }
        }


        private void ChamberViewer_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (ChamberViewer.SelectedItem != null)
            {
                if (this._contact == null)
                {
                    this.DataContext = new Service.Data.Contact()
                    { NavigationChamber = (ChamberViewer.SelectedItem as ChamberCity).NavigationChamber as Chamber };
                    // A double-click on an empty screen creates a new contact in the chosen
                    // chamber and saves it immediately.
                    this.ButtonAddContact_Click(null, null);
                }
                else
                {
                    ChamberGroup cg = _chamberList.Where(n => n.ChamberId == Profile.GlobalProfile.Session.ChamberId).FirstOrDefault();
                    if (cg != null)
                    {
                        if (_chamberList.Count > 1)
                        {
                            _chamberList = _chamberList.Where(n => n.ChamberId == Profile.GlobalProfile.Session.ChamberId).ToList<ChamberGroup>();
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
        }

        private void ButtonAddContact_Click(object sender, RoutedEventArgs e)
        {
            if (this._contact != null)
            {
                if (ChamberViewer.SelectedItem != null)
                {
                    this._contact.NavigationChamber = ((ChamberCity)ChamberViewer.SelectedItem).NavigationChamber as Chamber;
                    this._contact.ChamberId = ((ChamberCity)ChamberViewer.SelectedItem).NavigationChamber.ChamberId;
                }
                // If the save returns null, the DataContext becomes null, so any later _contact
                // access in RefreshCountryRegion or the handlers would fail.
                Service.Data.Contact contact = DataManager.AddOrUpdateContact(this._contact);
                if (contact != null)
                {
                    ManageContacts.EntityCreated(ref contact);
                }
                this.DataContext = contact;
            }
        }

        private void ButtonUpdate_Click(object sender, RoutedEventArgs e)
        {
            // Update and Add share one path: AddOrUpdateContact decides whether to insert or
            // update.
            this.ButtonAddContact_Click(null, null);
        }

        void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            (Application.Current.MainWindow as WindowMain).ExitCurrentView();
        }

        #region IWindowContent Members

        public void LoadContent()
        {
        }

        public void UnloadContent()
        {
        }

        #endregion
    }
}
