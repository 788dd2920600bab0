/*
 * A drop-down that lists four presence texts and keeps the Status and Icon dependency properties
 * in step with the chosen item. The arrays _texts and _statuses share indexes with the icon array
 * built in OnSelectionChanged, so item i, status i and icon i always belong together. Choosing an
 * item writes Status and Icon, and setting Status from code moves SelectedIndex through the
 * property callback, which then runs OnSelectionChanged. Icons are loaded from application
 * resources on first use and cached in static fields shared by all instances.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Torridex.Service.Data;

namespace Torridex.Client
{
    /// <summary>
    /// 在线状态选择：在线、在线(手机在线)、忙碌、隐身。选择改变时 Status 与 Icon 随之改变。
    /// </summary>
    public class ContactStatusSelector : ComboBox
    {
        /// <summary>
        /// Display order of the items; it must match _statuses and the icon array in
        /// OnSelectionChanged, so reordering or adding an entry means changing all three together.
        /// </summary>
        private static readonly string[] _texts = { "在线", "在线(手机在线)", "忙碌", "隐身" };
        private static readonly ContactStatus[] _statuses = { ContactStatus.Online, ContactStatus.OnlineMobile, ContactStatus.Busy, ContactStatus.Hide };

        /// <summary>
        /// Lazily filled caches behind the static image properties; each stays null until its
        /// property is first read.
        /// </summary>
        private static ImageSource _onlineImage;
        private static ImageSource _onlineMobileImage;
        private static ImageSource _onlineBusyImage;
        private static ImageSource _onlineHideImage;

        /// <summary>
        /// The change callback maps the new status to its item index; a status missing from
        /// _statuses gives -1, which clears the selection and leaves Icon as it was because
        /// OnSelectionChanged ignores negative indexes.
        /// </summary>
        public static readonly DependencyProperty StatusProperty =
            DependencyProperty.Register("Status", typeof(ContactStatus), typeof(ContactStatusSelector),
                new PropertyMetadata(ContactStatus.Online, (d, e) => ((ContactStatusSelector)d).SelectedIndex = Array.IndexOf(_statuses, (ContactStatus)e.NewValue)));

        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(ImageSource), typeof(ContactStatusSelector));

        /// <summary>
        /// 状态旁显示的文字（心情）。
        /// </summary>
        public static readonly new DependencyProperty TextProperty =
            DependencyProperty.Register("StatusText", typeof(string), typeof(ContactStatusSelector));

        /// <summary>
        /// Each getter loads its image once and returns the cached instance afterwards; for
        /// example, the first read of OnlineImage loads Online.png.
        /// </summary>
        public static ImageSource OnlineImage { get { return _onlineImage ?? (_onlineImage = LoadImage("Online")); } }
        public static ImageSource OnlineMobileImage { get { return _onlineMobileImage ?? (_onlineMobileImage = LoadImage("OnlineMobile")); } }
        public static ImageSource OnlineBusyImage { get { return _onlineBusyImage ?? (_onlineBusyImage = LoadImage("OnlineBusy")); } }
        public static ImageSource OnlineHideImage { get { return _onlineHideImage ?? (_onlineHideImage = LoadImage("OnlineHide")); } }

        public ContactStatusSelector()
        {
            foreach (string text in _texts)
            {
                Items.Add(text);
            }
            // Selecting the first item runs OnSelectionChanged, so a new control starts with
            // Status Online and the Online icon instead of a null Icon.
            SelectedIndex = 0;
        }

        public ContactStatus Status
        {
            get { return (ContactStatus)GetValue(StatusProperty); }
            set { SetValue(StatusProperty, value); }
        }

        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            if (SelectedIndex >= 0)
            {
                // Setting Status here re-enters the Status callback, which at most assigns the
                // same index back.
                Status = _statuses[SelectedIndex];
                // Picks the icon by the same index; for example, index 2 gives Busy and
                // OnlineBusyImage.
                Icon = new[] { OnlineImage, OnlineMobileImage, OnlineBusyImage, OnlineHideImage }[SelectedIndex];
            }
            base.OnSelectionChanged(e);
        }

        private static ImageSource LoadImage(string name)
        {
            // Pack URI into this assembly's Resources/Status folder; name is the file name without
            // .png.
            return new BitmapImage(new Uri("pack://application:,,,/Torridex.Client;component/Resources/Status/" + name + ".png"));
        }
    }
}
