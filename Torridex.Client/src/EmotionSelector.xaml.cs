/*
 * Offers the image files found in the emotion directory as a pickable list, records the picked one
 * and closes the popup hosting the control. The host popup is found at Loaded when the parent is a
 * Popup, or in Open through a Grid inside one. Instance always points at the most recently
 * constructed selector.
 */
namespace Torridex.Client {
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Media.Animation;
	using System.Collections.Generic;

	public partial class EmotionSelector : UserControl {
		private Emotion _selectedEmotion = Emotion.Normal;

		public static EmotionSelector Instance;

		private Popup _host;					//是否被用在Popup中
		private List<Emotion>	_emotionList;	//待选表情

		private UIElement	_placementTarget;	//放置参考
		public UIElement PlacementTarget {
			get { return this._placementTarget; }
			set {
				// Needs _host already set by Loaded or Open, otherwise this line throws.
				_host.PlacementTarget	= value;
				_host.HorizontalOffset	= -2;					//根据UI要求定制的偏移值
				_host.VerticalOffset	= 4;
				_host.Placement			= PlacementMode.Bottom;	//根据UI设计，必须放置在矩形控件的下方

				_placementTarget		= value;
			}
		}

		public Emotion SelectedEmotion {
			get {
				return _selectedEmotion;
			}

			set {
				_selectedEmotion = value;
			}
		}
		public EmotionSelector() {
			InitializeComponent();

			Instance = this;
			// 表情目录中的图片
			_emotionList = new List<Emotion>();
			// A null or missing directory leaves the list empty instead of failing.
			if (AppPath.Emotion != null && System.IO.Directory.Exists(AppPath.Emotion))
				foreach (var file in System.IO.Directory.GetFiles(AppPath.Emotion))
					_emotionList.Add(new Emotion { Path = file });
			EmotionList.ItemsSource = _emotionList;
		}
		
		private void EmotionList_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			this.SelectedEmotion = EmotionList.SelectedItem as Emotion;
			this.Close();
		}
		public void Reset() {
			// Clearing the selection raises SelectionChanged with no item, so SelectedEmotion
			// becomes null and the popup closes; the same emotion can then be picked again.
			EmotionList.SelectedIndex = -1;
		}
		public void Open() {
			_host = (Popup)((Grid)this.Parent).Parent;

				Storyboard storyboard = (Storyboard)FindResource("FadeIn");
				storyboard.Begin(this);
		}
		public void Close() {
			// 放在表情面板（EmotionRadioButton）里时没有自己的 Popup，由面板关闭
			if (_host != null)
				_host.IsOpen = false;
		}

		private void EmotionSelector_Loaded(object sender, RoutedEventArgs e) {
			//在加载时(设计器视图问题)
            _host = this.Parent as Popup ?? _host;
		}
	}
}
