/*
 * Shows a captured screenshot in a ThemeWindow and lets the user save it as a PNG or upload it as
 * a microblog image. Show creates the control, keeps it in the static Instance and sets Snapshot,
 * which also puts the bitmap into ImageSnapshot. SaveImage writes the PNG and records its path in
 * _snapshotFilename. OK reuses that path if the image was already saved; otherwise it first writes
 * a randomly named file into the microblog image cache. It then uploads the file and closes the
 * window. The static Apply runs the same OK path on Instance.
 */
namespace Torridex.Client {
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Imaging;
    using Torridex.Renderer;

    /// <summary>
    /// MicroblogShare.xaml 的交互逻辑
    /// </summary>
    public partial class MicroblogShare : UserControl, IWindowContent {
        /// <summary>
        /// 截图
        /// </summary>
        private BitmapSource _snapshot;
        /// <summary>
        /// 截图文件名
        /// </summary>
        private string _snapshotFilename;

        /// <summary>
        /// 获取或设置截图
        /// </summary>
        public BitmapSource Snapshot {
            get { return this._snapshot; }
            set {
                // The setter keeps the field and the displayed image in step.
                this._snapshot = value;
                this.ImageSnapshot.Source = this._snapshot;
            }
        }
        /// <summary>
        /// Set by Show and used by the static Close and Apply; a second Show replaces it.
        /// </summary>
        public static MicroblogShare Instance;

        /// <summary>
        /// 初始化
        /// </summary>
        public MicroblogShare() {
            this.InitializeComponent();
        }

        #region 函数和例程
        /// <summary>
        /// 更改内容
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBoxTargetPlatform_SelectionChanged(object sender, SelectionChangedEventArgs e) {
        }

        /// <summary>
        /// 确定按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonOk_Click(object sender, RoutedEventArgs e) {
            // 上传截图文件（未另存时先存入微博图片缓存目录）
            if (this._snapshotFilename == null) {
                // CreateDirectory does nothing when the folder already exists.
                Directory.CreateDirectory(Constants.CACHE_TEMP_MICROBLOG_MY_MEDIA_IMAGE);
                // The path is built by plain concatenation, so the cache folder constant must end
                // with a directory separator. The name is 20 random characters plus ".png", and
                // SaveImage sets _snapshotFilename before the upload below.
                this.SaveImage(Constants.CACHE_TEMP_MICROBLOG_MY_MEDIA_IMAGE + Util.RandomStringGenerator(20) + ".png");
            }
            // If the user has already used Save As, the file they chose is uploaded instead of a
            // cache copy.
            Net.Current.UploadMicroblogImage(this._snapshotFilename);
            Close();
        }

        /// <summary>
        /// 另存为图片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonSave_Click(object sender, RoutedEventArgs e) {
            // 从上次保存快照的目录开始
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.Filter = "PNG (*.png)|*.png";
            dialog.DefaultExt = ".png";
            // The dialog starts in the folder kept in the game settings, and a successful save
            // updates that folder to the saved file's directory.
            dialog.InitialDirectory = Core.GameBase.Settings.SaveFileDialogInitialDirectory;
            // ShowDialog returns a nullable bool, so comparing with true treats both cancel and
            // null as no save.
            if (dialog.ShowDialog() == true) {
                this.SaveImage(dialog.FileName);
                Core.GameBase.Settings.SaveFileDialogInitialDirectory = Path.GetDirectoryName(dialog.FileName);
            }
        }

        /// <summary>
        /// 另存为图片
        /// </summary>
        /// <param name="filename"></param>
        private void SaveImage(string filename) {
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(this._snapshot));
            // FileMode.Create overwrites any existing file with the same name.
            using (FileStream stream = new FileStream(filename, FileMode.Create)) {
                encoder.Save(stream);
            }
            // The path is recorded only after the write succeeds, so a failed save keeps the
            // previous path.
            this._snapshotFilename = filename;
        }

        /// <summary>
        /// 关闭
        /// </summary>
        private static void Close() {
            ((ThemeWindow)Instance.Parent).CloseWindow(Instance);
        }

        /// <summary>
        /// 应用布局
        /// </summary>
        /// <param name="token"></param>
        private void Apply(bool token) {
        }
        #endregion

        /// <summary>
        /// 静态接口
        /// </summary>
        public static void Apply() {
            // Works only after Show has set Instance; the handler ignores the null sender and
            // arguments it is given here.
            MicroblogShare.Instance.ButtonOk_Click(null, null);
        }

        #region 公共接口
        /// <summary>
        /// 显示此共享窗体
        /// </summary>
        /// <param name="bs"></param>
        /// <param name="chamberId"></param>
        public static void Show(BitmapSource bs, int chamberId) {
            Instance = new MicroblogShare();
            Instance.Snapshot = bs;

            ThemeWindow window = new ThemeWindow { Content = Instance };
            ThemeWindow.ChangeShape(Instance, window);
            window.SizeToContent = SizeToContent.WidthAndHeight;
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.ShowWindow(Instance);
            // Unlike the modal line editor, this returns immediately and leaves the window open.
            window.Show();
        }

        /// <summary>
        /// 接口
        /// </summary>
        public void LoadContent() {
        }

        /// <summary>
        /// 接口
        /// </summary>
        public void UnloadContent() {
        }
        #endregion
    }
}
