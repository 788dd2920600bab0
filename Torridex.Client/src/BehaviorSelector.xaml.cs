/*
 * Lets the user pick a character action from a popup list and plays it in the chamber window the
 * popup was opened from. Open fills the list from Settings.Instance.ShowActions.TheList, builds
 * one reusable Popup around this control, and places it next to PlacementTarget; Loaded then
 * preselects the stored action. A later selection change writes the new action to
 * Settings.Instance.ShowActions.Value, plays it on the ChamberClearWindow that hosts
 * PlacementTarget unless it is Normal, and closes the popup. PlacementTarget should be set before
 * Open, because both the placement callback and the playback read it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using Torridex.Renderer;

namespace Torridex.Client
{
    public partial class BehaviorSelector : UserControl
    {
        /// <summary>
        /// Shared instance; _host and _behaviorList live on the instance, so they persist across
        /// openings of the same object.
        /// </summary>
        public static BehaviorSelector Instance = new BehaviorSelector();
        /// <summary>
        /// Created on the first Open and reused afterwards; while it is null, Close does nothing.
        /// </summary>
        private System.Windows.Controls.Primitives.Popup _host;
        /// <summary>
        /// Built once, while null, and bound as ItemsSource; later changes to the settings list are
        /// not picked up.
        /// </summary>
        private List<BehaviorItem> _behaviorList = null;
        private UIElement _placementTarget = null;


        /// <summary>
        /// The control the popup is placed against, also used to find the chamber window that plays
        /// the chosen action.
        /// </summary>
        public System.Windows.UIElement PlacementTarget
        {
            get
            {
                return _placementTarget;
            }
            set
            {
                _placementTarget = value;
            }
        }

        /// <summary>
        /// 已选中的行为
        /// </summary>
        public BehaviorItem SelectedBehavior
        {
            get
            {
                return this.BehaviorList.SelectedItem as BehaviorItem;
            }
            set
            {
                this.BehaviorList.SelectedItem = value;
            }
        }

        public BehaviorSelector()
        {
            InitializeComponent();

            this.BehaviorList.SelectionChanged += new SelectionChangedEventHandler(BehaviorList_SelectionChanged);
            this.Loaded += new RoutedEventHandler(BehaviorSelector_Loaded);
        }
        
        /// <summary>
        /// 选定的动作记入设置，在打开选择器的聊天室窗口中由自己的角色做出并发给服务器。
        /// </summary>
        void BehaviorList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // 打开时（Loaded）选中的是已记下的动作：不做，只有新选的才做
            if (SelectedBehavior == null || SelectedBehavior.Behavior == Settings.Instance.ShowActions.Value)
                return;
            // Storing first means a repeated selection event for the same action returns at the
            // check above.
            Settings.Instance.ShowActions.Value = SelectedBehavior.Behavior;
            // With no PlacementTarget the choice is still stored, but nothing plays.
            var window = PlacementTarget == null ? null : Window.GetWindow(PlacementTarget) as ChamberClearWindow;
            // Normal is stored but never played; playback also needs the window's renderer engine
            // to exist.
            if (window != null && window.Renderer.Engine != null && SelectedBehavior.Behavior != CharactarBehavior.Normal)
                window.Renderer.PlayActorBehavior(SelectedBehavior.Behavior, window.ChamberView.ID);
            Close();
        }
        public void Reset()
        {
            // With no selection, the change handler returns at its null check, so clearing stores
            // and plays nothing.
            this.BehaviorList.SelectedItem = null;
        }
        public void Open()
        {
            // Fills the list before the popup shows, so the Loaded preselection finds items; the
            // list is not rebuilt once it exists.
            InitializeBehaviorList();

            if (_host == null)
            {
                // 初始化弹出容器
                _host = new System.Windows.Controls.Primitives.Popup();
                // Custom placement hands positioning to the callback set below.
                _host.Placement = System.Windows.Controls.Primitives.PlacementMode.Custom;
                // Fade only takes effect when AllowsTransparency is true, which is set just after.
                _host.PopupAnimation = System.Windows.Controls.Primitives.PopupAnimation.Fade;

                _host.AllowsTransparency = true;
                // 点在别处时关上
                _host.StaysOpen = false;
                _host.Child = this;

                // The point from TipPoint.GetOutAtPoint is the single candidate position offered
                // to WPF, with Horizontal as its primary axis.
                _host.CustomPopupPlacementCallback = (size, targetSize, offset) =>
                {
                    Point point = TipPoint.GetOutAtPoint(PlacementTarget, size);
                    return new System.Windows.Controls.Primitives.CustomPopupPlacement[] { new System.Windows.Controls.Primitives.CustomPopupPlacement(point, System.Windows.Controls.Primitives.PopupPrimaryAxis.Horizontal) };
                };
            }

            // Skipping an open popup keeps a second Open from re-placing or re-binding it.
            if (_host.IsOpen == false)
            {
                // 位置相对于打开它的按钮（CustomPopupPlacementCallback）
                _host.PlacementTarget = PlacementTarget;
                // When this control sits in a window, IsOpen is bound one way to that window's
                // IsActive.
                if (Window.GetWindow(this) != null)
                {
                    Duilib.AvoidScaleHelper avoid = new Duilib.AvoidScaleHelper();
                    avoid.RegisterPopup(_host);
                    System.Windows.Data.Binding bind = new System.Windows.Data.Binding("IsActive");
                    bind.Source = Window.GetWindow(this);
                    bind.Mode = System.Windows.Data.BindingMode.OneWay;
                    _host.SetBinding(System.Windows.Controls.Primitives.Popup.IsOpenProperty, bind);
                }

                _host.IsOpen = true;
            }

            _host.Focus();
        }
        public void Close()
        {
            if (this._host != null)
            {
                this._host.IsOpen = false;
            }
        }
        /// <summary>
        /// Builds one BehaviorItem per settings entry, in list order, with GetBehaviorDescription
        /// as its text; it runs only while _behaviorList is null.
        /// </summary>
        private void InitializeBehaviorList()
        {
            if (_behaviorList == null)
            {
                _behaviorList = new List<BehaviorItem>();

                foreach (CharactarBehavior cb in Settings.Instance.ShowActions.TheList)
                {
                    _behaviorList.Add(new BehaviorItem
                    {
                        Text = GetBehaviorDescription(cb),
                        Behavior = cb
                    });
                }
                this.BehaviorList.ItemsSource = _behaviorList;
            }   
        }
        /// <summary>
        /// Maps each action to its display text; actions without a case, such as Normal, fall back
        /// to the enum name, so Normal shows as "Normal".
        /// </summary>
        internal string GetBehaviorDescription(CharactarBehavior cb)
        {
            switch (cb)
            {
                case CharactarBehavior.BusyWorking:
                    return "占线: 我正忙于工作,不是自动回复";
                case CharactarBehavior.DisapprovingLook:
                    return "不赞同: 做不赞同的手势";
                case CharactarBehavior.Drinking:
                    return "干杯: 身体表现出碰杯状态";
                case CharactarBehavior.Drowsiness:
                    return "犯困状态: 身体表现出昏昏欲睡的状态";
                case CharactarBehavior.Dumbfounded:
                    return "惊愕状态: 脸上表现出不可思议的样子";
                case CharactarBehavior.HandShake:
                    return "握手礼貌: 身体表现出礼貌的伸手与人打招呼";
                case CharactarBehavior.hello:
                    return "问候礼貌: 身体表现出彬彬有礼的问候";
                case CharactarBehavior.HiThere:
                    return "打招呼: 身体表现出不拘谨的打招呼";
                case CharactarBehavior.NoIdea:
                    return "无奈状态: 身体表现出一副无法可想的样子";
                case CharactarBehavior.Public:
                    return "公共状态: 上半身仍然走动,脸部表情可交流,如看展览,或接受面试时";
                case CharactarBehavior.Redface:
                    return "尴尬状态: 脸上挂着尴尬的精致的样子";
                case CharactarBehavior.Sadbye:
                    return "难过状态: 身体表现出一副伤心难过的模样";
                case CharactarBehavior.Sweat:
                    return "流汗状态: 脸上表现出流着一头汗水的表情";
                case CharactarBehavior.Victory:
                    return "胜利状态: 身体上表现出喜悦与胜利的状态";
                case CharactarBehavior.Pause:
                    return "暂停状态: 表示不在此处,但没有离开(自动回复)";
                case CharactarBehavior.Thinking:
                    return "思考状态: 身体表现出思考的样子";
                case CharactarBehavior.Celebration:
                    return "庆祝状态: 全身动画";
                default:
                    return cb.ToString();
            }
        }
        /// <summary>
        /// Preselects the stored action so the list opens on it; because that item equals the
        /// stored value, the change handler returns without replaying it.
        /// </summary>
        private void BehaviorSelector_Loaded(object sender, RoutedEventArgs e)
        {
            InitializeBehaviorList();

            if (Settings.Instance.ShowActions.Value != CharactarBehavior.Normal)
            {
                BehaviorItem bi = (from o in _behaviorList
                                   where o.Behavior == Settings.Instance.ShowActions.Value
                                   select o).FirstOrDefault();
                // A stored action missing from the list falls back to the first item.
                if (bi != null)
                    this.BehaviorList.SelectedItem = bi;
                else
                    this.BehaviorList.SelectedIndex = 0;
            }
            else
            {
                this.BehaviorList.SelectedIndex = 0; ;
            }
        }
    }
}
