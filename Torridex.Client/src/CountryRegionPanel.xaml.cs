/*
 * Drives three cascading combo boxes for country or region, state and city from the hierarchy in
 * AppData.Location. Each entry's name and code are kept in a ComboBoxItemData stored in the item's
 * Tag. Picking a country rebuilds the state list, and picking a state rebuilds the city list,
 * through the SelectionChanged handlers; at each level, an item whose text equals a fixed default
 * name is preselected while the list is filled. The public GetCountryRegionData overloads fill all
 * three levels in one pass with _disableSelectionChangedEvent raised, so their own selections
 * don't set off those rebuilds. The Get...Code methods read codes back from the current selection,
 * and the static GetText maps codes to names.
 */
namespace Torridex.Client {
	using System.Linq;
	using System.Windows.Controls;
	using XmlData;

	/// <summary>
	/// CountryRegionPanel.xaml 的交互逻辑
	/// </summary>
    public partial class CountryRegionPanel : UserControl {
		/// <summary>
		/// LoadData is called only while AppData.Location is still null; once it is set,
		/// constructing another panel does no loading.
		/// </summary>
		public CountryRegionPanel() {
			this.InitializeComponent();

			if (AppData.Location == null) {
				LoadData();
			}
		}

		/// <summary>
		/// 频道状态（注册页由资源 ReceiveOnly 设置）。
		/// </summary>
		public static readonly System.Windows.DependencyProperty ChannelStatusProperty =
			System.Windows.DependencyProperty.Register("ChannelStatus", typeof(string), typeof(CountryRegionPanel));

		public string ChannelStatus {
			get { return (string)GetValue(ChannelStatusProperty); }
			set { SetValue(ChannelStatusProperty, value); }
		}

		/// <summary>
		/// Payload placed in each ComboBoxItem's Tag. Name is also shown as the item's Content,
		/// while Code is what the lookups and the Get...Code methods match on.
		/// </summary>
		private class ComboBoxItemData {
			public string Name { get; set; }
			public string Code { get; set; }
		}
		/// <summary>
		/// Set true while a GetCountryRegionData overload fills the boxes. Both SelectionChanged
		/// handlers return at once while it is set, so programmatic selections and Clear calls
		/// don't trigger a nested rebuild of the lower lists.
		/// </summary>
		private bool _disableSelectionChangedEvent = false;

		/// <summary>
		/// Each Get...Code method needs an item selected in its box: with none, SelectedItem is
		/// null and reading Tag throws NullReferenceException.
		/// </summary>
		public string GetCityCode() {
			ComboBoxItem item = (ComboBoxItem)this.EditCity.SelectedItem;
			ComboBoxItemData data = (ComboBoxItemData)item.Tag;

			return data.Code;
		}
		public string GetStateCode() {

			ComboBoxItem item = (ComboBoxItem)this.EditState.SelectedItem;
			ComboBoxItemData data = (ComboBoxItemData)item.Tag;

			return data.Code;
		}

		public string GetCountryRegionCode() {

			ComboBoxItem item = (ComboBoxItem)this.EditCountryRegion.SelectedItem;
			ComboBoxItemData data = (ComboBoxItemData)item.Tag;

			return data.Code;
		}

		/// <summary>
		/// Walks the country, then the state within that country, then the city within that state,
		/// matching codes at each level. First throws InvalidOperationException if any code has no
		/// match, including a state code that exists only under another country.
		/// </summary>
		public static void GetText(string countryRegionCode, string stateCode, string cityCode,
								   out string countryRegion, out string state, out string city) {

			LocationCountryRegion dbpCountryRegion = (from c in AppData.Location.CountryRegion
											   where c.Code == countryRegionCode
											   select c).First();

			countryRegion = dbpCountryRegion.Name;
			LocationCountryRegionState dbpCoutnryRegionState = (from d in dbpCountryRegion.State
													 where d.Code == stateCode
													 select d).First();

			state = dbpCoutnryRegionState.Name;
			LocationCountryRegionStateCity dbpCity = (from g in dbpCoutnryRegionState.City
												where g.Code == cityCode
												select g).First();

			city = dbpCity.Name;
		}

		/// <summary>
		/// Clearing EditState sets its selection to null and raises this event, so the null check
		/// stops a rebuild from starting off a box that is being refilled.
		/// </summary>
		private void EditState_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			if (this._disableSelectionChangedEvent
				|| this.EditState.SelectedItem == null) {

				return;
			}

			ComboBoxItemData countryRegionItem = (ComboBoxItemData)((ComboBoxItem)this.EditCountryRegion.SelectedItem).Tag;
			ComboBoxItemData stateItem = (ComboBoxItemData)((ComboBoxItem)this.EditState.SelectedItem).Tag;

			if (countryRegionItem != null && stateItem != null) {
				GetCityData(countryRegionItem, stateItem);
			}
		}
		/// <summary>
		/// Replaces the city list with the cities of the given state, looked up afresh by code in
		/// AppData.Location. The item whose text equals the fixed default city name is selected; if
		/// none matches, the city box is left with no selection.
		/// </summary>
		private void GetCityData(ComboBoxItemData countryRegionItem, ComboBoxItemData stateItem) {

			this.EditCity.Items.Clear();
			LocationCountryRegion dbpCountryRegion = (from c in AppData.Location.CountryRegion
											   where c.Code == countryRegionItem.Code
											   select c).First();

			LocationCountryRegionState dbpCountryRegionState = (from d in dbpCountryRegion.State
													 where d.Code == stateItem.Code
													 select d).First();

			foreach (LocationCountryRegionStateCity item in dbpCountryRegionState.City) {
				ComboBoxItem comboBoxItemCity = new ComboBoxItem();
				ComboBoxItemData comboBoxItemDataCity = new ComboBoxItemData();

				comboBoxItemDataCity.Name = item.Name;
				comboBoxItemDataCity.Code = item.Code;

				comboBoxItemCity.Tag = comboBoxItemDataCity;
				comboBoxItemCity.Content = item.Name;

				this.EditCity.Items.Add(comboBoxItemCity);
				if (comboBoxItemCity.Content.Equals("广州市")) {
					this.EditCity.SelectedItem = comboBoxItemCity;
				}
			}
		}

		/// <summary>
		/// Handles a new country choice: only the state list is rebuilt here, and GetStateData goes
		/// on to fill the cities.
		/// </summary>
		private void EditCountryRegion_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			if (this._disableSelectionChangedEvent
				|| this.EditCountryRegion.SelectedItem == null) {

				return;
			}

			ComboBoxItemData countryRegionItem = (ComboBoxItemData)((ComboBoxItem)this.EditCountryRegion.SelectedItem).Tag;
			if (countryRegionItem != null) {
				GetStateData(countryRegionItem);
			}
		}
		/// <summary>
		/// Clears both lower boxes, then lists the chosen country's states. Selecting the default
		/// state inside the loop raises EditState_SelectionChanged, which already fills the cities;
		/// the call after the loop fills them again from whichever state ended up selected.
		/// </summary>
		private void GetStateData(ComboBoxItemData countryRegionItem) {

			this.EditState.Items.Clear();
			this.EditCity.Items.Clear();

			LocationCountryRegion dbpCountryRegion = (from c in AppData.Location.CountryRegion
											   where c.Code == countryRegionItem.Code
											   select c).First();

			foreach (LocationCountryRegionState item in dbpCountryRegion.State) {
				ComboBoxItem comboBoxItemState = new ComboBoxItem();
				ComboBoxItemData comboBoxItemDataState = new ComboBoxItemData();

				comboBoxItemDataState.Name = item.Name;
				comboBoxItemDataState.Code = item.Code;

				comboBoxItemState.Tag = comboBoxItemDataState;
				comboBoxItemState.Content = item.Name;

				this.EditState.Items.Add(comboBoxItemState);

				if (comboBoxItemState.Content.Equals("广东")) {
					this.EditState.SelectedItem = comboBoxItemState;
				}
			}

			// If no state carries the default name, nothing is selected and the city box stays
			// empty after the Clear above.
			ComboBoxItem stateItem = (ComboBoxItem)this.EditState.SelectedItem;
			if (stateItem != null) {
				ComboBoxItemData stateData = (ComboBoxItemData)stateItem.Tag;
				if (stateData != null) {
					this.GetCityData(countryRegionItem, stateData);
				}
			}
		}

		/// <summary>
		/// Fills all three boxes for the given codes. Each level is first filled with its default
		/// preselected, then the item whose code matches is selected instead. For example, if the
		/// country code is found but the state code matches nothing, the default state stays
		/// selected, and the city box is neither cleared nor refilled.
		/// </summary>
		public void GetCountryRegionData(string countryRegionCode, string stateCode, string cityCode) {

			// Raised for the whole fill so that the SelectedItem changes below don't run the
			// SelectionChanged handlers.
			this._disableSelectionChangedEvent = true;

			this.EditCountryRegion.Items.Clear();

			foreach (LocationCountryRegion item in AppData.Location.CountryRegion) {
				ComboBoxItem comboBoxItemCountryRegion = new ComboBoxItem();
				ComboBoxItemData comboBoxItemDataCountryRegion = new ComboBoxItemData();

				comboBoxItemDataCountryRegion.Name = item.Name;
				comboBoxItemDataCountryRegion.Code = item.Code;

				comboBoxItemCountryRegion.Tag = comboBoxItemDataCountryRegion;
				comboBoxItemCountryRegion.Content = item.Name;

				this.EditCountryRegion.Items.Add(comboBoxItemCountryRegion);

				if (comboBoxItemCountryRegion.Content.Equals("中国")) {
					this.EditCountryRegion.SelectedItem = comboBoxItemCountryRegion;
				}
			}

			// When countryRegionCode matches no item, the default country stays selected, but the
			// state and city boxes are not touched.
			ComboBoxItem countryRegionItem = (from ComboBoxItem item in this.EditCountryRegion.Items
											  where ((ComboBoxItemData)item.Tag).Code.Equals(countryRegionCode)
											  select item).FirstOrDefault();

			if (countryRegionItem != null) {
				this.EditCountryRegion.SelectedItem = countryRegionItem;

				this.EditState.Items.Clear();

				LocationCountryRegion dbpCountryRegion = (from c in AppData.Location.CountryRegion
												   where c.Code == this.GetCountryRegionCode()
												   select c).First();

				foreach (LocationCountryRegionState item in dbpCountryRegion.State) {
					ComboBoxItem comboBoxItemState = new ComboBoxItem();
					ComboBoxItemData comboBoxItemDataState = new ComboBoxItemData();

					comboBoxItemDataState.Name = item.Name;
					comboBoxItemDataState.Code = item.Code;

					comboBoxItemState.Tag = comboBoxItemDataState;
					comboBoxItemState.Content = item.Name;

					this.EditState.Items.Add(comboBoxItemState);

					if (comboBoxItemState.Content.Equals("广东")) {
						this.EditState.SelectedItem = comboBoxItemState;
					}
				}

				ComboBoxItem stateItem = (from ComboBoxItem item in this.EditState.Items
										  where ((ComboBoxItemData)item.Tag).Code.Equals(stateCode)
										  select item).FirstOrDefault();

				if (stateItem != null) {
					this.EditState.SelectedItem = stateItem;

					this.EditCity.Items.Clear();

					LocationCountryRegionState dbpState = (from d in dbpCountryRegion.State
												where d.Code == this.GetStateCode()
												select d).First();

					foreach (LocationCountryRegionStateCity item in dbpState.City) {
						ComboBoxItem comboBoxItemCity = new ComboBoxItem();
						ComboBoxItemData comboBoxItemDataCity = new ComboBoxItemData();

						comboBoxItemDataCity.Name = item.Name;
						comboBoxItemDataCity.Code = item.Code;

						comboBoxItemCity.Tag = comboBoxItemDataCity;
						comboBoxItemCity.Content = item.Name;

						this.EditCity.Items.Add(comboBoxItemCity);
						if (comboBoxItemCity.Content.Equals("广州市")) {
							this.EditCity.SelectedItem = comboBoxItemCity;
						}
					}

					// An unmatched cityCode keeps the default city selected, or leaves no
					// selection if the default city is absent.
					ComboBoxItem cityItem = (from ComboBoxItem item in this.EditCity.Items
											 where ((ComboBoxItemData)item.Tag).Code.Equals(cityCode)
											 select item).FirstOrDefault();

					if (cityItem != null) {
						this.EditCity.SelectedItem = cityItem;
					}
				}
			}

			this._disableSelectionChangedEvent = false;
		}
		/// <summary>
		/// Does the same fill as the overload that takes codes, but with no codes to match: each
		/// level keeps its default selection. A level is filled only when the level above it ended
		/// up with a selection.
		/// </summary>
		public void GetCountryRegionData() {

			this._disableSelectionChangedEvent = true;

			this.EditCountryRegion.Items.Clear();

			foreach (LocationCountryRegion item in AppData.Location.CountryRegion) {
				ComboBoxItem comboBoxItemCountryRegion = new ComboBoxItem();
				ComboBoxItemData comboBoxItemDataCountryRegion = new ComboBoxItemData();

				comboBoxItemDataCountryRegion.Name = item.Name;
				comboBoxItemDataCountryRegion.Code = item.Code;

				comboBoxItemCountryRegion.Tag = comboBoxItemDataCountryRegion;
				comboBoxItemCountryRegion.Content = item.Name;

				this.EditCountryRegion.Items.Add(comboBoxItemCountryRegion);

				if (comboBoxItemCountryRegion.Content.Equals("中国")) {
					this.EditCountryRegion.SelectedItem = comboBoxItemCountryRegion;
				}
			}

			ComboBoxItem countryRegionItem = (ComboBoxItem)this.EditCountryRegion.SelectedItem;
			if (countryRegionItem != null) {

				this.EditState.Items.Clear();

				LocationCountryRegion dbpCountryRegion = (from c in AppData.Location.CountryRegion
												   where c.Code == this.GetCountryRegionCode()
												   select c).First();

				foreach (LocationCountryRegionState item in dbpCountryRegion.State) {
					ComboBoxItem comboBoxItemState = new ComboBoxItem();
					ComboBoxItemData comboBoxItemDataState = new ComboBoxItemData();

					comboBoxItemDataState.Name = item.Name;
					comboBoxItemDataState.Code = item.Code;

					comboBoxItemState.Tag = comboBoxItemDataState;
					comboBoxItemState.Content = item.Name;

					this.EditState.Items.Add(comboBoxItemState);

					if (comboBoxItemState.Content.Equals("广东")) {
						this.EditState.SelectedItem = comboBoxItemState;
					}
				}

				// If the default state is missing, nothing is selected and the city box keeps its
				// previous contents.
				ComboBoxItem stateItem = (ComboBoxItem)this.EditState.SelectedItem;
				if (stateItem != null) {

					this.EditCity.Items.Clear();

					LocationCountryRegionState dbpState = (from d in dbpCountryRegion.State
												where d.Code == this.GetStateCode()
												select d).First();

					foreach (LocationCountryRegionStateCity item in dbpState.City) {
						ComboBoxItem comboBoxItemCity = new ComboBoxItem();
						ComboBoxItemData comboBoxItemDataCity = new ComboBoxItemData();

						comboBoxItemDataCity.Name = item.Name;
						comboBoxItemDataCity.Code = item.Code;

						comboBoxItemCity.Tag = comboBoxItemDataCity;
						comboBoxItemCity.Content = item.Name;

						this.EditCity.Items.Add(comboBoxItemCity);
						if (comboBoxItemCity.Content.Equals("广州市")) {
							this.EditCity.SelectedItem = comboBoxItemCity;
						}
					}
				}
			}
			this._disableSelectionChangedEvent = false;
		}

		#region 数据加载
		/// <summary>
		/// 加载总数据
		/// </summary>
		private static void LoadData() {
			VResourceManager.LoadLocationData();
		}
		#endregion
	}
}
