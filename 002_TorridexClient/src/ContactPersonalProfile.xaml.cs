namespace Torridex.Client
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Microsoft.Win32;
    using Torridex.Service.Data;

    /// <summary>
    /// ContactPersonalProfile.xaml 的交互逻辑
    /// </summary>
    public partial class ContactPersonalProfile : UserControl, IWindowContent
    {
        public static ContactPersonalProfile Instance;

        public ContactPersonalProfile()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(this.ContactPersonalProfile_Loaded);
            this.ButtonApply.IsEnabled = false;
            // Each new instance replaces the one held in the static field.
            ContactPersonalProfile.Instance = this;
        }
        #region Form Management

        private void ButtonPortrait_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Image Files (*.jpg;*.jpeg;*.jpe;*.jfif;*.png;*.png)|*.jpeg;*.jpg;*.jpe;*.jfif;*.png;*.png";
            if (openFileDialog.ShowDialog() == true)
            {
                EditPortrait.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(openFileDialog.FileName));
            }
        }

        private bool NameVerified()
        {
            String name = EditName.Text.Trim();
            // The lengths differ only when the nickname has leading or trailing whitespace. The
            // field gets the trimmed text, which also enables Apply, and nothing is submitted.
            if (name.Length != EditName.Text.Length)
            {
                MessageBox.Show("昵称前后不应当有空白字符.");
                EditName.Text = name;
                return false;
            }
            return true;
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            if (NameVerified())
            {
                Submit();
                // OK submits and then closes. Apply submits and stays open.
                Window.GetWindow(this).Close();
            }
        }

        private void ButtonApply_Click(object sender, RoutedEventArgs e)
        {
            if (NameVerified())
            {
                Submit();
            }
        }

        private void Submit()
        {

        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).Close();
        }

        private void ContactPersonalProfile_Loaded(object sender, RoutedEventArgs e)
        {
            // Each item pairs the gender's numeric value with its name. Enum.GetNames orders the
            // names by value.
            EditSex.ItemsSource = Enum.GetNames(typeof(Contact.GenderEnum)).Select(v => new KeyValuePair<int, string>((int)Enum.Parse(typeof(Contact.GenderEnum), v), v));
        }

        private void FormBasic_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Text and selection events from any field in the grid bubble up here.
            ButtonApply.IsEnabled = true;
        }

        private void FormBasic_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ButtonApply.IsEnabled = true;
        }

        #endregion
        #region IWindowContent

        public void LoadContent()
        {
            EditName.Text = AppData.PersonalData.Name;
            // A missing signature shows as empty text.
            EditSignature.Text = AppData.PersonalData.Signature == null ? "" : AppData.PersonalData.Signature;
            EditCountryRegion.GetCountryRegionData(AppData.PersonalData.CountryRegion, AppData.PersonalData.State, AppData.PersonalData.City);
            // The index is the gender's offset from Male in the value-ordered list.
            EditSex.SelectedIndex = AppData.PersonalData.Sex - (int)Contact.GenderEnum.Male;
            // Filling the fields above enables Apply, so it is disabled again afterwards.
            ButtonApply.IsEnabled = false;
        }

        public void UnloadContent()
        {

        }

        #endregion
    }
}
