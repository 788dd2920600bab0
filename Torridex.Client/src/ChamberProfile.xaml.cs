/*
 * Shows a dialog for editing a chamber's profile or creating a chamber. Show fills the fields from
 * a ChamberView, picks an icon index and opens the dialog in edit mode. On Loaded the icon combo
 * box gets one item per Workspace tool icon, and a second Loaded handler then selects the stored
 * icon. OK sends either an update of the held ChamberView or a create request to Net.Current, and
 * OK or Cancel closes through the static Instance, which the constructor sets.
 */
using System.Windows;
using System.Windows.Controls;
using System.IO;
using Torridex.Service.Data;

namespace Torridex.Client
{
    public partial class ChamberProfile : UserControl, IWindowContent
    {
        /// <summary>
        /// The chamber being edited, assigned only by Show, which also turns on edit mode.
        /// </summary>
        private ChamberView _chamberView;
        private bool _isEditMode;

        public static ChamberProfile Instance;

        /// <summary>
        /// tChamberId receives the id as text, and bOk_Click parses it back when creating.
        /// </summary>
        internal void SetCreator(int id, string name)
        {
            tChamberId.Text = id.ToString();
            tCreator.Text = name;
        }

        public bool IsEditMode
        {
            get
            {
                return _isEditMode;
            }
            set
            {
                _isEditMode = value;
            }
        }

        public ChamberProfile()
        {
            InitializeComponent();
            // Each new dialog replaces Instance, so Close acts on the most recently constructed
            // one.
            Instance = this;
            Loaded += ChamberProfile_Loaded;
        }

        void ChamberProfile_Loaded(object sender, RoutedEventArgs e)
        {
            // Item i carries index i, so the combo box SelectedIndex equals a tool icon index, and
            // that number's text is what gets stored as the chamber's Icon.
            for (int i = 0; i < Workspace.ToolIcons.Length; i++)
            {
                var ms = new MemoryStream(Workspace.ToolIcons[i].Data);
                var item = new IconItem(ms);
                item.IconIndex = i;
                cIconSelector.Items.Add(item);
            }
        }

        private void bOk_Click(object sender, RoutedEventArgs e)
        {
            if (IsEditMode)
            {
                // A selection of -1, meaning nothing chosen, keeps the stored icon.
                if (cIconSelector.SelectedIndex >= 0) _chamberView.Icon = cIconSelector.SelectedIndex.ToString();
                _chamberView.Name = tChamberName.Text;
                _chamberView.Comment = tChamberComment.Text;

                // Null categories are sent as 0; the Icon sent is either the new selection or the
                // value the chamber already had.
                Net.Current.UpdateChamberProfile(_chamberView.ID, _chamberView.Name, _chamberView.Comment,
                    _chamberView.Category0 ?? 0, _chamberView.Category1 ?? 0, _chamberView.Category2 ?? 0, _chamberView.Icon);

                Close();
            }
            else
            {
                var cv = new ChamberView();

                cv.Icon = cIconSelector.SelectedIndex.ToString();
                cv.Name = tChamberName.Text;
                cv.Comment = tChamberComment.Text;
                // SetCreator 把创建者的号码放在 tChamberId，名字放在 tCreator
                cv.AccountID = int.Parse(tChamberId.Text);

                // 创建者即登录的帐户；回复（CreateChamber）之后重新取聊天室列表
                Net.Current.CreateChamber(new Chamber() { Name = cv.Name, Comment = cv.Comment });

                Close();
            }

        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private static void Close()
        {
            var content = ChamberProfile.Instance;
            // The dialog is read into a local and Instance is cleared first; the local is then
            // used to find and close the host window.
            ChamberProfile.Instance = null;
            ThemeWindow.GetCurrentAccessWindow(content).CloseWindow(content);
        }

        public static void Show(ChamberView cv)
        {
            var window = new ChamberProfile();
            window._chamberView = cv;
            int iconIndex;
            // Icon holds the index as text; text that does not parse, or an index outside
            // ToolIcons, falls back to 8. For example, "12" with 10 icons becomes 8.
            if (!int.TryParse(cv.Icon, out iconIndex))
                iconIndex = -1;
            if (iconIndex < 0 || iconIndex >= Workspace.ToolIcons.Length)
            {
                iconIndex = 8;
            }

            window.tChamberId.Text = cv.ID.ToString();
            // Selected once Loaded has filled the combo box (this handler is added after that one).
            window.Loaded += (sender, e) => window.cIconSelector.SelectedIndex = iconIndex;
            window.tCreator.Text = cv.AccountID.ToString();
            // 创建者的名字随回复（GetChamberCreator）换上
            Net.Current.GetChamberCreator(cv.ID);
            window.tChamberName.Text = cv.Name;
            window.tChamberComment.Text = cv.Comment;

            // Edit mode makes OK update this chamber instead of creating one.
            window.IsEditMode = true;

            ThemeWindow host = new ThemeWindow();
            host.ShowWindow(window);
            host.Show();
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
