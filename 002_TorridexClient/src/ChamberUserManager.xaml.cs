namespace Torridex.Client
{
	#region
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Documents;
	using System.Windows.Media;
	using System.Windows.Media.Animation;
	using Torridex.Chamber;
	using Torridex.Security;
	using Torridex.Service.Data;
	using Torridex.WebServiceClient;
	using Microsoft.Xna.Framework;
	using Color = Microsoft.Xna.Framework.Color;
	using Monitor = System.Threading.Monitor;
	#endregion

	public partial class ChamberUserManager : UserControl, IWindowContent
	{
		#region Members
		private int _chamberId;

		public int ChamberId
		{
			get 
			{ 
				return _chamberId; 
			}
			set { _chamberId = value; }
		}
		#endregion
		public static ChamberUserManager Instance;

		#region Constructor

		public ChamberUserManager()
		{
			InitializeComponent();
		}
		#endregion

		#region event

		private void ChamberUserManager_Loaded(object sender, RoutedEventArgs e)
		{
			this.Navigation.DataContext = new { Invitation = R.Instance.String("chamberUserManagerTabInvitation"), Blacklist = R.Instance.String("chamberUserManagerTabBlacklist") };
		}

		private void ButtonOk_Click(object sender, RoutedEventArgs e)
		{
			using (var chamber = new ChamberClient())
			{
				var selectedUsersBlacklist = ListBoxSelectableChamberBlacklist.Items.Cast<SelectableChamberBlacklist>().Where(a => a.IsSelected).ToList();
				var selectedUsersPetition = ListBoxSelectableChamberPetition.Items.Cast<SelectableChamberPetition>().Where(a => a.IsSelected).ToList();

				if (selectedUsersBlacklist.Count > 0)
				{
					chamber.ChamberBlacklist(new ChamberScene().ActiveChamberInformation.KeyId, true, selectedUsersBlacklist);
				}
				if (selectedUsersPetition.Count > 0)
				{
					chamber.ChamberBlacklist(new ChamberScene().ActiveChamberInformation.KeyId, false, selectedUsersPetition);
				}
			}
			Close();
		}

		private void ButtonCancel_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private static void Close()
		{
			var font = Fonts.SegoeUIBold;
			var text = "Exit Room...";
			var size = font.MeasureString(text);
			var position = new Vector2(Renderer.Current.Size.X / 2 - size.X / 2, Renderer.Current.Size.Y / 2 - size.Y);
			Renderer.Current.DrawableStringList.Clear();
			Renderer.Current.DrawableStringList.Add(new DrawableString(font, Color.White, text, position, 1));
			var ctrl = new ActionDelayed
			{
				Delay = 200,
				Action = () =>
				{
					Renderer.Current.Game.Exit();
				}
			};
		}
		#endregion

		#region Methods

		internal static void SetBlacklist(int chamberId, List<SelectableChamberBlacklist> result)
		{
			Renderer.Current.Game.TopLevelWindow.Dispatcher.BeginInvoke(new Action(() =>
			{
				Instance.ChamberId = chamberId;
				Instance.ListBoxSelectableChamberBlacklist.ItemsSource = result;
			}));
		}

		internal static void SetPetition(int chamberId, List<SelectableChamberPetition> result)
		{
			Renderer.Current.Game.TopLevelWindow.Dispatcher.BeginInvoke(new Action(() =>
			{
				Instance.ChamberId = chamberId;
				Instance.ListBoxSelectableChamberPetition.ItemsSource = result;
			}));
		}
		#endregion

		#region static methods

		public static void Show(int chamberId)
		{
			var window = (IMainWindow)Renderer.Current.Owner;
			window.DisplayContent(Instance, true);

			using (var chamber = new ChamberClient())
			{
				chamber.SelectBlackList(chamberId).ContinueWith((t) =>
					{
						if (t.IsFaulted == true)
						{
							Log.Error(t.Exception.ToString());
						}
					});
				chamber.SelectPetition(chamberId).ContinueWith((t) =>
					{
						if (t.IsFaulted == true)
						{
							Log.Error(t.Exception.ToString());
						}
					});
			}
		}
		#endregion

		#region Front Event Handle

		public void LoadContent()
		{
			Visibility = Visibility.Visible;
		}

		public void UnloadContent()
		{
			Visibility = Visibility.Hidden;
		}
		#endregion
	}
}
