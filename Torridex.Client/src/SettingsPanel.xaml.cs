/*
 * A settings dialog that reads and writes graphics, sound and language options on the GameBase
 * singleton and its Settings object. Show opens at most one panel through GameBase's window
 * tracking. LoadContent queues an action that fills the controls from the stored values. The
 * detail slider writes the factor back as soon as it moves. Ok applies sound, render level and
 * multisampling and offers a restart when the device's sample count no longer matches, while Close
 * applies antialiasing, filtering and creature options and then closes the hosting ThemeWindow.
 * Two converters turn render levels into localized labels and theme names into background brushes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Microsoft.Xna.Framework.Graphics;

using Torridex.Service.Data;

using Torridex.Client.Core;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using Microsoft.Xna.Framework;

namespace Torridex.Client
{
    public partial class SettingsPanel : UserControl, IWindowContent
    {
        #region SutVariablen

        private string _selectedLanguage;
        private int? _chamberId;
        /// <summary>
        /// Every constructed panel overwrites this field, so it refers to the most recently created
        /// panel, not necessarily an open one.
        /// </summary>
        public static SettingsPanel Instance;

        #endregion SutVariablen

        #region SutProperties

        public int? ChamberId
        {
            get { return _chamberId; }
            set { _chamberId = value; }
        }

        #endregion SutProperties

        #region SutInitialisierung

        public SettingsPanel()
        {
            // Set before InitializeComponent, so Instance is already assigned while the XAML is
            // being loaded.
            Instance = this;
            InitializeComponent();
        }

        private void ComboBoxLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ComboBoxLanguage.SelectedItem != null)
            {
                _selectedLanguage = ComboBoxLanguage.SelectedItem as string;
            }
        }

        private void SettingsPanel_Loaded(object sender, RoutedEventArgs e)
        {
            // Setting Value raises ValueChanged, which writes the value back to GraphicsManager.
            // If the stored factor is outside the slider's range, WPF coerces it and the coerced
            // value is what gets written back.
            SliderGraphicMastercontrolLevel.Value = GameBase.Instance.GraphicsManager.MasterDetailFactor;
        }
        
        private void SliderGraphicMastercontrolLevel_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            GameBase.Instance.GraphicsManager.MasterDetailFactor = e.NewValue;
        }



#endregion SutInitialisierung

#region SutEvents

        private void ButtonGraphicsSettingsPanel_Click(object sender, RoutedEventArgs e)
        {
            // Only Hidden switches to Visible. Visible, or Collapsed if set elsewhere, switches to
            // Hidden.
            if(GraphicsSettingsPanel.Visibility == System.Windows.Visibility.Hidden)
            {
                GraphicsSettingsPanel.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                GraphicsSettingsPanel.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            bool needRestart = false;
            // needRestart gathers the restart triggers; with the single check below it ends up
            // equal to restartRequired.
            bool restartRequired;

            // Antialiasing on expects exactly 2 samples and off expects 0, so any other current
            // count is treated as a change. For example, a device at 4 samples with the box
            // checked gives 4 != 2 and asks for a restart.
            // Without a running scene the setting is taken up when the scene's device is created.
            restartRequired = GameBase.Instance.GraphicsDevice != null && (GameBase.Instance.GraphicsDevice.PresentationParameters.MultiSampleCount != (CheckBoxAllowAntialiasing.IsChecked??false ? 2 : 0));
            GameBase.Instance.MultiSampling = (CheckBoxAllowAntialiasing.IsChecked ?? false);
            needRestart = needRestart || restartRequired;

            // 声音开关、画质
            GameBase.Settings.CloseSound = CheckBoxCloseSound.IsChecked == true;
            GameBase.Settings.CloseContactMessageSound = CheckBoxCloseContactMessageSound.IsChecked == true;
            GameBase.Settings.CloseChamberMessageSound = CheckBoxCloseChamberMessageSound.IsChecked == true;
            // The render level is written only when an item is selected, so an empty combo box
            // leaves the current level in place.
            if (ComboBoxRenderLevel.SelectedItem != null)
                GameBase.Instance.RenderLevel = (RenderLevel)ComboBoxRenderLevel.SelectedItem;


            // Changes are applied before the restart question, so they take effect whichever
            // answer is given.
            GameBase.Instance.ApplyChanges();
            if (needRestart)
            {
                if (MessageBox.Show(
                    GameBase.Instance.GetLanguageString(Torridex.Client.Lang.Restart.RESTART_SETTINGSAPPLY), 
                    GameBase.Instance.GetLanguageString(Torridex.Client.Lang.Restart.RESTART_SETTINGSAPPLY_CAPTION), 
                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    GameBase.Instance.RestartGame();
                }
            }
        }
        
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            // The explicit bool casts need IsChecked to be non-null; an indeterminate (null) state
            // would throw InvalidOperationException here.
            GameBase.Instance.GraphicsManager.PreferMultiSampling =(bool)CheckBoxAllowAntialiasing.IsChecked;
            GameBase.Instance.GraphicsManager.FullSceneAntialiasing = (bool)CheckBoxAllowAntialiasing.IsChecked;
            GameBase.Instance.GraphicsManager.FullSceneAntialiasingQuality = FullSceneAntialiasingQuality.Low;

            GameBase.Settings.AllowAnisotropicFiltering = CheckBoxAllowAnisotropicFiltering.IsChecked == true;
            // AllowAnisotropicFiltering is saved first, so it is kept even when no device exists
            // to receive it.
            if (GameBase.Instance.GraphicsDevice == null)
            {
                // No running scene: the filter is set when the scene creates its device.
            }
            else if (CheckBoxAllowAnisotropicFiltering.IsChecked == true)
            {
                // Sampler slot 0 is replaced with wrap addressing on both axes. Only the filter
                // differs between the two branches: anisotropic here, linear below.
                GameBase.Instance.GraphicsDevice.SamplerStates[0] = new SamplerState()
                {
                    AddressU = TextureAddressMode.Wrap,
                    AddressV = TextureAddressMode.Wrap,
                    Filter = TextureFilter.Anisotropic
                };
            }
            else
            {
                GameBase.Instance.GraphicsDevice.SamplerStates[0] = new SamplerState()
                {
                    AddressU = TextureAddressMode.Wrap,
                    AddressV = TextureAddressMode.Wrap,
                    Filter = TextureFilter.Linear
                };
            }


            GameBase.Instance.SimplyCreature = (bool)CheckBoxSimplyCreature.IsChecked;

            // ApplyChanges runs before CloseWindow, so the settings are applied while the panel is
            // still hosted. The cast assumes the panel sits inside a ThemeWindow.
            GameBase.Instance.ApplyChanges();

            ((ThemeWindow)Window.GetWindow(this)).CloseWindow(this);
        }

#endregion SutEvents

#region SutMethoden

        public static void Show()
        {
            Show(null);
        }

        public static void Show(int? chamberId)
        {

            // When a settings window is already open, nothing happens and the given chamberId is
            // ignored.
            if (!GameBase.Instance.IsWindowOpen(WindowID.SettingsPanel))
            {
      
                GameBase.Instance.OpenWindow(new SettingsPanel()
                {
                    ChamberId = chamberId
                });
            }
        }

        public void LoadContent()
        {
            try
            {
                // The two-letter code of the current culture, for example "en" for an English
                // culture, becomes both the only item and the selection.
                _selectedLanguage = GameBase.Instance.CurrentLanguage.TwoLetterISOLanguageName;
                // 语言串只有当前这一种
                ComboBoxLanguage.Items.Add(_selectedLanguage);
                ComboBoxLanguage.SelectedItem = _selectedLanguage;
                // The lambda does not run here; it is handed to QueueForDispatch, so the controls
                // are filled later and outside this try block.
                DispatchedAction da = new DispatchedAction((object state) =>
                {
                    if (GameBase.Settings.CloseSound)
                        CheckBoxCloseSound.IsChecked = true;
                    else CheckBoxCloseSound.IsChecked = false;

                    if (GameBase.Settings.CloseContactMessageSound)
                        CheckBoxCloseContactMessageSound.IsChecked = true;
                    else CheckBoxCloseContactMessageSound.IsChecked = false;

                    if (GameBase.Settings.CloseChamberMessageSound)
                    {
                        CheckBoxCloseChamberMessageSound.IsChecked = true;
                    }
                    else CheckBoxCloseChamberMessageSound.IsChecked = false;

                    // The items are the raw enum values; the displayed text comes from
                    // RenderLevelConverter.
                    ComboBoxRenderLevel.ItemsSource = Enum.GetValues(typeof(RenderLevel));
                    ComboBoxRenderLevel.SelectedItem = GameBase.Instance.RenderLevel;

                    TextBoxRenderFps.Text = GameBase.Instance.MaxAllowedRenderFps.ToString();
                    // A window size of 1280 by 720 is shown as "1280 x 720".
                    TextBoxMaxRenderWindow.Text = GameBase.Instance.WindowSize.X.ToString() + " x " + GameBase.Instance.WindowSize.Y.ToString();
                    // The boxes show the kept settings; Close applies them to a running scene.
                    CheckBoxAllowAntialiasing.IsChecked = GameBase.Instance.MultiSampling;
                    CheckBoxAllowAnisotropicFiltering.IsChecked = GameBase.Settings.AllowAnisotropicFiltering;


                    CheckBoxSimplyCreature.IsChecked = GameBase.Instance.SimplyCreature;
                });
                GameBase.Instance.QueueForDispatch(da);

            }
            catch
            {
            }
        }

        public void UnloadContent()
        {
        }



        #endregion SutMethoden
    }

    [ValueConversion(typeof(RenderLevel), typeof(int))]
    public class RenderLevelConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The resource key is the constant's value, then "_" and the enum member's name. The
            // member name is produced by ToString, so renaming a member changes the key it looks
            // up.
            return GameBase.Instance.GetLanguageString(Torridex.Client.Lang.SettingsPanel.SETTINGSPANEL_GRAPHICS_RENDERLEVEL + "_" + ((RenderLevel)value).ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Each level's label is looked up again and compared with the incoming text as a plain
            // string. The first match is returned, and null is returned when nothing matches or
            // the value is not a string.
            foreach (RenderLevel level in Enum.GetValues(typeof(RenderLevel)))
            {
                if (GameBase.Instance.GetLanguageString(Torridex.Client.Lang.SettingsPanel.SETTINGSPANEL_GRAPHICS_RENDERLEVEL + "_" + level.ToString()) == value as string)
                {
                    return level;
                }
            }
            return null;
        }
    }

}
namespace Torridex.Client.Converter
{
    [ValueConversion(typeof(string), typeof(System.Windows.Media.Brush))]
    public class ThemeBackgroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Names matching neither case return this brush with its default color. A null value
            // throws at ToString.
            SolidColorBrush sc = new SolidColorBrush();

            switch (value.ToString())
            {
                case "User Defined":
                    sc.Color = System.Windows.Media.Colors.Aquamarine;
                    break;

                case "Blue Crystal":
                    sc.Color = System.Windows.Media.Colors.LightSkyBlue;
                    break;
            }

            return sc;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Maps the color names back to their theme names and returns any other value
            // unchanged.
            switch (value.ToString())
            {
                case "Aquamarine":
                    return "User Defined";

                case "LightSkyBlue":
                    return "Blue Crystal";

                default:
                    return value;
            }
        }
    }
}
