/*
 * A WPF user control that shows the signed-in user's own profile inside a theme window and lets
 * them choose a new portrait image. Show builds the window and shows the control through
 * ShowWindow once the control has loaded, after the gender list has been bound. LoadContent copies
 * the buffered contact entry for the logged-in id into the form fields. OK and Apply both check
 * the name, then send only the chosen portrait's bytes to the server.
 */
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
        /// <summary>
        /// Each constructor call overwrites this, so it refers to the most recently created profile
        /// control.
        /// </summary>
        public static ContactPersonalProfile Instance;

        /// <summary>
        /// 新选的头像文件；没有换头像时为 null。
        /// </summary>
        private string _portraitFile;

        /// <summary>
        /// 自己的资料（GET_CONTACT_PROFILE 的回复存入 BufferedData.Contacts）。
        /// </summary>
        private Contact PersonalData
        {
            // Evaluated on every access, so it reflects whatever the buffer currently holds for
            // the logged-in id.
            get { return Manager.m.BufferedData.Contacts[LoginAccount.Instance.Id]; }
        }

        public ContactPersonalProfile()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(this.ContactPersonalProfile_Loaded);
            // Apply stays disabled until a text or selection change handler enables it.
            this.ButtonApply.IsEnabled = false;
            ContactPersonalProfile.Instance = this;
        }
        #region Form Management

        private void ButtonPortrait_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Image Files (*.jpg;*.jpeg;*.jpe;*.jfif;*.png;*.png)|*.jpeg;*.jpg;*.jpe;*.jfif;*.png;*.png";
            if (openFileDialog.ShowDialog() == true)
            {
                // The image is only previewed here. The path is kept so that Submit reads the
                // file's bytes later.
                EditPortrait.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(openFileDialog.FileName));
                _portraitFile = openFileDialog.FileName;
            }
        }

        private bool NameVerified()
        {
            String name = EditName.Text.Trim();
            // For example, " Bob" trims to "Bob", so the lengths 4 and 3 differ. The user is
            // warned, the trimmed text is put back, and false is returned so they must confirm
            // again. An empty name passes this check.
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
                // OK closes the window after submitting, whereas Apply leaves it open.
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

        /// <summary>
        /// 服务器的个人资料只收头像：换了头像时送出它（回复存入 LoginAccount.Portrait）。
        /// </summary>
        private void Submit()
        {
            // _portraitFile is not cleared after sending, so pressing Apply again sends the same
            // file again.
            if (_portraitFile != null)
                Net.Current.SetPersonalProfile(System.IO.File.ReadAllBytes(_portraitFile));
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).Close();
        }

        private void ContactPersonalProfile_Loaded(object sender, RoutedEventArgs e)
        {
            // Each item pairs a GenderEnum member's integer value with its name.
            EditSex.ItemsSource = Enum.GetNames(typeof(Contact.GenderEnum)).Select(v => new KeyValuePair<int, string>((int)Enum.Parse(typeof(Contact.GenderEnum), v), v));
        }

        private void FormBasic_TextChanged(object sender, TextChangedEventArgs e)
        {
            ButtonApply.IsEnabled = true;
        }

        private void FormBasic_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ButtonApply.IsEnabled = true;
        }

        /// <summary>
        /// 在主题窗口中打开自己的资料。
        /// </summary>
        public static void Show()
        {
            ThemeWindow window = new ThemeWindow();
            ContactPersonalProfile profile = new ContactPersonalProfile();
            // 性别列表在载入时才建，资料在其后填入
            profile.Loaded += delegate { window.ShowWindow(profile); };
            window.Content = profile;
            window.Show();
        }

        #endregion
        #region IWindowContent

        public void LoadContent()
        {
            EditName.Text = PersonalData.Name;
            // A missing signature shows as empty text.
            EditSignature.Text = PersonalData.Signature == null ? "" : PersonalData.Signature;
            EditCountryRegion.GetCountryRegionData(PersonalData.CountryRegion, PersonalData.State, PersonalData.City);
            // The list index is taken as the offset from Male, so a Sex value equal to Male
            // selects index 0.
            EditSex.SelectedIndex = PersonalData.Sex - (int)Contact.GenderEnum.Male;
            // Filling the fields above fires the change handlers, which enable Apply, so it is
            // disabled again here.
            ButtonApply.IsEnabled = false;
        }

        public void UnloadContent()
        {

        }

        #endregion
    }
}
