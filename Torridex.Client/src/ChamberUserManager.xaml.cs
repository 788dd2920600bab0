/*
 * Shows a dialog for one chamber's blacklist and pending petitions, lets the user tick entries,
 * and sends the ticked IDs to the server. Show reuses a single static Instance and places it in a
 * ThemeWindow owned by MainWindow. It then requests both lists, and SetBlacklist and SetPetition
 * later fill the list boxes on MainWindow's dispatcher. ButtonOk_Click reads the ticks, sends at
 * most two requests and closes. Every static member works on Instance, so Show must have run
 * first.
 */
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
		/// <summary>
		/// Chamber that the lists belong to and that OK sends its requests for. Show sets it, and
		/// each reply sets it again.
		/// </summary>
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
		/// <summary>
		/// Single shared dialog, created by the first Show and reused afterwards. Close,
		/// SetBlacklist and SetPetition all act on it.
		/// </summary>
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
			// Binds the two tab headers to localized text through an anonymous object, so the XAML
			// reads Invitation and Blacklist from it.
			this.Navigation.DataContext = new { Invitation = Torridex.Service.StringResources.Instance.Find("chamberUserManagerTabInvitation"), Blacklist = Torridex.Service.StringResources.Instance.Find("chamberUserManagerTabBlacklist") };
		}

		private void ButtonOk_Click(object sender, RoutedEventArgs e)
		{
			{
				// Cast throws InvalidCastException if an item is of another type. Only items with
				// IsSelected true are kept, so with nothing ticked both lists are empty and no
				// request is sent.
				var selectedUsersBlacklist = ListBoxSelectableChamberBlacklist.Items.Cast<SelectableChamberBlacklist>().Where(a => a.IsSelected).ToList();
				var selectedUsersPetition = ListBoxSelectableChamberPetition.Items.Cast<SelectableChamberPetition>().Where(a => a.IsSelected).ToList();

				// The users ticked in the blacklist are freed; the petitions ticked are allowed.
				if (selectedUsersBlacklist.Count > 0)
				{
					Net.Current.RemoveChamberBlacklist(ChamberId, selectedUsersBlacklist.Select(a => a.Id).ToList());
				}
				if (selectedUsersPetition.Count > 0)
				{
					Net.Current.AllowChamberPetition(ChamberId, selectedUsersPetition.Select(a => a.Id).ToList());
				}
			}
			// The window closes whether or not anything was sent.
			Close();
		}

		private void ButtonCancel_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private static void Close()
		{
			// Finds the window that hosts Instance and asks it to close that content.
			ThemeWindow.GetCurrentAccessWindow(Instance).CloseWindow(Instance);
		}
		#endregion

		#region Methods

		internal static void SetBlacklist(int chamberId, List<SelectableChamberBlacklist> result)
		{
			// The update is queued on MainWindow's dispatcher, so the list box is touched on the
			// UI thread. BeginInvoke returns without waiting for the update to run.
			MainWindow.Instance.Dispatcher.BeginInvoke(new Action(() =>
			{
				Instance.ChamberId = chamberId;
				Instance.ListBoxSelectableChamberBlacklist.ItemsSource = result;
			}));
		}

		internal static void SetPetition(int chamberId, List<SelectableChamberPetition> result)
		{
			MainWindow.Instance.Dispatcher.BeginInvoke(new Action(() =>
			{
				Instance.ChamberId = chamberId;
				Instance.ListBoxSelectableChamberPetition.ItemsSource = result;
			}));
		}
		#endregion

		#region static methods

		public static void Show(int chamberId)
		{
			// The first call creates the control. Later calls reuse it, and its old lists stay
			// bound until the replies replace them.
			Instance = Instance ?? new ChamberUserManager();
			Instance.ChamberId = chamberId;
			// A new ThemeWindow is made on every call, though the content inside is always the
			// same Instance.
			var window = new ThemeWindow { Owner = MainWindow.Instance };
			window.ShowWindow(Instance);
			window.Show();

			// The replies (GetChamberBlacklist, GetChamberPetition) fill the two lists through
			// SetBlacklist and SetPetition.
			Net.Current.GetChamberBlacklist(chamberId);
			Net.Current.GetChamberPetition(chamberId);
		}
		#endregion

		#region Front Event Handle

		public void LoadContent()
		{
			Visibility = Visibility.Visible;
		}

		public void UnloadContent()
		{
			// Hidden keeps the control's layout space, unlike Collapsed.
			Visibility = Visibility.Hidden;
		}
		#endregion
	}
}
