/*
 * Hosts a web page inside the main window as a reusable panel. Instances are cached by name in the
 * static InstanceList, created by Show and navigated through Navigate. Show sizes the panel,
 * centres it horizontally with a top offset of 5% of the window height, and adds it to the main
 * window's Grid once. It then navigates through ActionDelayedForSkip, while UnloadContent fades
 * the panel out, collapses it and blanks the page. After each page load, the WebBrowser inside
 * HtmlFrame is found once and given a new ScriptingHelper as the page's script object.
 */
namespace Torridex.Client
{
	using System;
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;
	using System.Windows.Media.Animation;
	using Torridex.Service;
	using Torridex.Service.Data;
	using Torridex.WebServiceClient;

	public partial class WebContent : UserControl, IWindowContent
	{
		#region Members

		/// <summary>
		/// Found on the first load and kept; every later load reuses it.
		/// </summary>
		private WebBrowser _browser;
		private string _instanceName;

		public string InstanceName
		{
			get { return _instanceName; }
			set { _instanceName = value; }
		}

		private string _url;

		public string Url
		{
			get { return _url; }
			set { _url = value; }
		}

		/// <summary>
		/// Replaced on every completed load.
		/// </summary>
		private ScriptingHelper _scriptingHelper;

		public ScriptingHelper ScriptingHelper
		{
			get { return _scriptingHelper; }
		}
		#endregion

		#region Constructor

		public WebContent(string instanceName, string url)
		{
			InitializeComponent();
			this.InstanceName = instanceName;
			this.Url = url;
		}

		public WebContent(WebInstanceName win, string url)
		{
			InitializeComponent();
			this.Url = url;
			// Only ChamberUserManager sets a name; other values leave InstanceName null.
			switch (win)
			{
				case WebInstanceName.ChamberUserManager:
					this.InstanceName = "ChamberUserManager";
					break;
				default:
					break;
			}
		}
		#endregion

		#region Methods
		private void ButtonClose_Click(object sender, RoutedEventArgs e)
		{
			UnloadContent();
		}

		internal void Navigate(string url)
		{
			// Always left-to-right here, while LoadContent copies this control's FlowDirection
			// instead.
			HtmlFrame.FlowDirection = System.Windows.FlowDirection.LeftToRight;
			// RelativeOrAbsolute accepts both relative paths and full URLs. A malformed string
			// throws UriFormatException.
			HtmlFrame.Navigate(new Uri(url, UriKind.RelativeOrAbsolute), null);
		}

		private void HtmlFrame_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
		{
			if (_browser == null)
			{
				_browser = GetInternetExplorerWebBrowser(HtmlFrame);
			}
			
			{
				_scriptingHelper = new ScriptingHelper(this);
				// Scripts in each newly loaded page see a fresh helper bound to this control.
				_browser.ObjectForScripting = _scriptingHelper;
			}
		}

		/// <summary>
		/// Frame 显示网页时在其中建立的 IE WebBrowser。
		/// </summary>
		private static WebBrowser GetInternetExplorerWebBrowser(DependencyObject parent)
		{
			// Depth-first over the visual tree: each child is tested, then its subtree, and the
			// first WebBrowser found is returned. It returns null if there is none.
			for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
			{
				DependencyObject child = VisualTreeHelper.GetChild(parent, i);
				WebBrowser browser = child as WebBrowser ?? GetInternetExplorerWebBrowser(child);
				if (browser != null)
					return browser;
			}
			return null;
		}
		#endregion

		#region Public static

		public static string GetTitle(WebInstanceName win)
		{
			// Values other than Help and ChamberUserManager return null.
			string result = null;
			switch (win)
			{
				case WebInstanceName.Help:
					result = StringResources.Instance.Find("commonHelpTitle");
					break;
				case WebInstanceName.ChamberUserManager:
					result = StringResources.Instance.Find("chamberUserManagerTitle");
					break;
			}
			return result;
		}

		/// <summary>
		/// One WebContent per name, created on the first Show and never removed here.
		/// </summary>
		public static Dictionary<string, WebContent> InstanceList = new Dictionary<string, WebContent>();

		public static void Navigate(string instanceName, string url)
		{
			var window = MainWindow.Instance;
			// Runs synchronously on the UI thread. The name must already be in InstanceList, or
			// the indexer throws KeyNotFoundException.
			window.Dispatcher.Invoke(new Action(() =>
			{
				// Navigating to the same URL again would not reload the page, so about:blank is
				// loaded in between.
				if (InstanceList[instanceName].Url == url)
				{
					// refresh is needed

					InstanceList[instanceName].Navigate("about:blank");
				}

				InstanceList[instanceName].Url = url;
				InstanceList[instanceName].Navigate(url);
			}));
		}

		internal static void Show(string instanceName, string title, string url, int width, int height)
		{
			var window = MainWindow.Instance;
			// Example: a window 800 high gives a top margin of 40.
			var scrollHeight = (window.Height / 100) * 5;
			// A new instance is made only for an unknown name. A known one keeps its control and
			// gets the new URL below.
			if (InstanceList.ContainsKey(instanceName) == false)
			{
				InstanceList.Add(instanceName, new WebContent(instanceName, url));
			}
			window.Dispatcher.Invoke(new Action(() =>
			{
				var content = InstanceList[instanceName];
				content.Url = url;

				content.Height = height;
				content.Width = width;


				// Example: a window 1280 wide with a content width of 800 gives a left margin of
				// 240.
				var margin = new Thickness(((window.ActualWidth - content.Width) / 2), scrollHeight, 0, 0);
				// Added to the Grid only once; a panel already there is just shown again.
				if (content.Parent == null)
					((Grid)window.Content).Children.Add(content);
				content.Margin = margin;
				content.Visibility = Visibility.Visible;
				// 上次关闭时淡出留下的不透明度
				content.BeginAnimation(OpacityProperty, null);
				content.Opacity = 1;
			}));
			// The navigation goes through ActionDelayedForSkip with the main window, after
			// Dispatcher.Invoke has applied the layout above.
			var ctrl = new ActionDelayedForSkip
			{
				Window = window,
				Action = () =>
				{
					InstanceList[instanceName].Navigate(url);
				}
			};
			ctrl.Start();
		}

		public static void Show(WebInstanceName win, string url, int width, int height)
		{
			// Only Help is handled, under the fixed instance name Help.
			switch (win)
			{
				case WebInstanceName.Help:
					Show("Help", StringResources.Instance.Find("commonHelpTitle"), url, width, height);
					break;
				default:
					break;
			}
		}
		#endregion

		#region Front Event Handle

		public void LoadContent()
		{
			var scrollHeight = (MainWindow.Instance.Height / 100) * 5;

			// Same centring as Show, but here the control is added to the Grid without checking
			// Parent.
			var margin = new Thickness((MainWindow.Instance.ActualWidth - Width) / 2, scrollHeight, 0, 0);
			((Grid)MainWindow.Instance.Content).Children.Add(this);
			Visibility = Visibility.Visible;
			Margin = margin;

			var sb = new Storyboard();
			// The slide direction follows the control's FlowDirection, and the page later gets the
			// same direction.
			if (FlowDirection == FlowDirection.LeftToRight)
			{
				Animation.Transform(sb, this, TorridexBaseClient.Instance.UseCompositionTargetRendering, MfTransitionType.SlideInFromRight, TimeSpan.FromMilliseconds(500));
			}
			else
			{
				Animation.Transform(sb, this, TorridexBaseClient.Instance.UseCompositionTargetRendering, MfTransitionType.SlideInFromLeft, TimeSpan.FromMilliseconds(500));
			}
			var ctrl = new ActionDelayedForSkip
			{
				Window = MainWindow.Instance,
				Action = () =>
				{
					HtmlFrame.FlowDirection = FlowDirection;
					HtmlFrame.Navigate(new Uri(Url, UriKind.RelativeOrAbsolute), null);
				}
			};
			ctrl.Start();
		}

		public void UnloadContent()
		{
			MainWindow.Instance.InvalidateVisual();
			var sb = new Storyboard();
			Animation.Transform(sb, this, TorridexBaseClient.Instance.UseCompositionTargetRendering, MfTransitionType.FadeOut, TimeSpan.FromMilliseconds(500));
			var ctrl = new ActionDelayedForSkip
			{
				Window = MainWindow.Instance,
				Action = () =>
				{
					// After the fade, the control is collapsed and the page replaced with
					// about:blank, so a later Show starts from an empty frame. Show also clears
					// the opacity the fade leaves behind.
					Visibility = Visibility.Collapsed;
					if (HtmlFrame != null)
					{
						HtmlFrame.Navigate(new Uri("about:blank", UriKind.Absolute));
					}
				}
			};
			ctrl.Start();
		}
		#endregion
	}
}
