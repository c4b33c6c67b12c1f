// Stand-in for Apple's UIKit (iOS platform), written for LANDELIN from the app's calls; not Xamarin's code.
// Controls and simple views: they keep their state and raise their events when the driver (or the app) acts.
using System;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace UIKit
{
    public partial class UIControl : UIView
    {
        readonly Dictionary<UIControlEvent, EventHandler> handlers = new Dictionary<UIControlEvent, EventHandler>();
        bool enabled = true;
        bool selected;

        public UIControl()
        {
        }

        public UIControl(CGRect frame) : base(frame)
        {
        }

        public virtual bool Enabled
        {
            get => enabled;
            set { enabled = value; StateChanged(); }
        }

        public virtual bool Selected
        {
            get => selected;
            set { selected = value; StateChanged(); }
        }

        /// <summary>
        /// Highlighted is never part of the state here, unlike UIKit, which adds it while a touch
        /// is down on the control.
        /// </summary>
        public UIControlState State =>
            (enabled ? 0 : UIControlState.Disabled) | (selected ? UIControlState.Selected : 0);

        internal virtual void StateChanged()
        {
        }

        public void AddTarget(EventHandler notification, UIControlEvent events)
        {
            foreach (var e in Split(events))
            {
                handlers.TryGetValue(e, out var h);
                handlers[e] = h + notification;
            }
        }

        public void RemoveTarget(EventHandler notification, UIControlEvent events)
        {
            foreach (var e in Split(events))
            {
                if (handlers.TryGetValue(e, out var h))
                {
                    handlers[e] = h - notification;
                }
            }
        }

        /// <summary>Raises the handlers of each event in the mask, lowest event first.</summary>
        public void SendActionForControlEvents(UIControlEvent events)
        {
            foreach (var e in Split(events))
            {
                if (handlers.TryGetValue(e, out var h))
                {
                    h?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        static IEnumerable<UIControlEvent> Split(UIControlEvent events)
        {
            for (int bit = 0; bit < 32; bit++)
            {
                if (((ulong)events & (1UL << bit)) != 0)
                {
                    yield return (UIControlEvent)(1UL << bit);
                }
            }
        }

        public event EventHandler TouchDown { add => AddTarget(value, UIControlEvent.TouchDown); remove => RemoveTarget(value, UIControlEvent.TouchDown); }
        public event EventHandler TouchDownRepeat { add => AddTarget(value, UIControlEvent.TouchDownRepeat); remove => RemoveTarget(value, UIControlEvent.TouchDownRepeat); }
        public event EventHandler TouchDragInside { add => AddTarget(value, UIControlEvent.TouchDragInside); remove => RemoveTarget(value, UIControlEvent.TouchDragInside); }
        public event EventHandler TouchDragOutside { add => AddTarget(value, UIControlEvent.TouchDragOutside); remove => RemoveTarget(value, UIControlEvent.TouchDragOutside); }
        public event EventHandler TouchDragEnter { add => AddTarget(value, UIControlEvent.TouchDragEnter); remove => RemoveTarget(value, UIControlEvent.TouchDragEnter); }
        public event EventHandler TouchUpInside { add => AddTarget(value, UIControlEvent.TouchUpInside); remove => RemoveTarget(value, UIControlEvent.TouchUpInside); }
        public event EventHandler TouchUpOutside { add => AddTarget(value, UIControlEvent.TouchUpOutside); remove => RemoveTarget(value, UIControlEvent.TouchUpOutside); }
        public event EventHandler TouchCancel { add => AddTarget(value, UIControlEvent.TouchCancel); remove => RemoveTarget(value, UIControlEvent.TouchCancel); }
        public event EventHandler ValueChanged { add => AddTarget(value, UIControlEvent.ValueChanged); remove => RemoveTarget(value, UIControlEvent.ValueChanged); }
    }

    public partial class UILabel : UIView
    {
        public UILabel()
        {
            UserInteractionEnabled = false;
        }

        public string Text { get; set; }
        public UIColor TextColor { get; set; } = UIColor.Black;
        public UIFont Font { get; set; } = UIFont.SystemFontOfSize(17);
        public nint Lines { get; set; } = 1;
        public UITextAlignment TextAlignment { get; set; } = UITextAlignment.Natural;
        public bool AdjustsFontSizeToFitWidth { get; set; }
    }

    /// <summary>A button: titles, colours and images per state; the current ones follow Enabled, Selected and Highlighted.</summary>
    public partial class UIButton : UIControl
    {
        readonly Dictionary<UIControlState, string> titles = new Dictionary<UIControlState, string>();
        readonly Dictionary<UIControlState, UIColor> titleColors = new Dictionary<UIControlState, UIColor>();
        readonly Dictionary<UIControlState, UIImage> images = new Dictionary<UIControlState, UIImage>();
        readonly Dictionary<UIControlState, UIImage> backgroundImages = new Dictionary<UIControlState, UIImage>();
        UILabel titleLabel;
        UIImageView imageView;

        public UIButton()
        {
        }

        /// <summary>
        /// The button type is ignored and the button is the same as one made with no arguments,
        /// unlike UIKit, where the type sets its look, such as the tinted titles of a system
        /// button.
        /// </summary>
        public UIButton(UIButtonType type)
        {
        }

        public UIButton(CGRect frame) : base(frame)
        {
        }

        public UILabel TitleLabel => titleLabel ??= Add(new UILabel { Text = CurrentTitle });
        public UIImageView ImageView => imageView ??= Add(new UIImageView { Image = CurrentImage });
        public UIEdgeInsets ImageEdgeInsets { get; set; }

        public UIFont Font
        {
            get => TitleLabel.Font;
            set => TitleLabel.Font = value;
        }

        T Add<T>(T view) where T : UIView
        {
            AddSubview(view);
            return view;
        }

        static T ForState<T>(Dictionary<UIControlState, T> map, UIControlState state)
        {
            if (map.TryGetValue(state, out var v) && v != null)
            {
                return v;
            }
            foreach (var s in new[] { UIControlState.Disabled, UIControlState.Selected, UIControlState.Highlighted })
            {
                if ((state & s) != 0 && map.TryGetValue(s, out v) && v != null)
                {
                    return v;
                }
            }
            map.TryGetValue(UIControlState.Normal, out v);
            return v;
        }

        public void SetTitle(string title, UIControlState forState)
        {
            titles[forState] = title;
            StateChanged();
        }

        public string CurrentTitle => ForState(titles, State);

        public void SetTitleColor(UIColor color, UIControlState forState)
        {
            titleColors[forState] = color;
            StateChanged();
        }

        public UIColor CurrentTitleColor => ForState(titleColors, State);

        public void SetImage(UIImage image, UIControlState forState)
        {
            images[forState] = image;
            StateChanged();
        }

        public UIImage CurrentImage => ForState(images, State);

        public void SetBackgroundImage(UIImage image, UIControlState forState) => backgroundImages[forState] = image;

        internal override void StateChanged()
        {
            if (titleLabel != null)
            {
                titleLabel.Text = CurrentTitle;
                titleLabel.TextColor = CurrentTitleColor ?? titleLabel.TextColor;
            }
            if (imageView != null)
            {
                imageView.Image = CurrentImage;
            }
        }
    }

    public partial class UISwitch : UIControl
    {
        public bool On { get; set; }
    }

    public partial class UISegmentedControl : UIControl
    {
        readonly List<string> segments = new List<string>();

        public nint SelectedSegment { get; set; } = -1;
        public nint NumberOfSegments => segments.Count;

        public string TitleAt(nint segment) => segment >= 0 && segment < segments.Count ? segments[(int)segment] : null;

        public void SetTitle(string title, nint segment)
        {
            while (segments.Count <= segment)
            {
                segments.Add(null);
            }
            segments[(int)segment] = title;
        }

        public void RemoveSegmentAtIndex(nint segment, bool animated)
        {
            if (segment < 0 || segment >= segments.Count)
            {
                return;
            }
            segments.RemoveAt((int)segment);
            SelectedSegment = SelectedSegment == segment ? -1 : SelectedSegment > segment ? SelectedSegment - 1 : SelectedSegment;
        }
    }

    public delegate bool UITextFieldCondition(UITextField textField);

    public partial class UITextField : UIControl
    {
        public string Text { get; set; } = string.Empty;
        public string Placeholder { get; set; }
        public UIColor TextColor { get; set; } = UIColor.Black;
        public UIKeyboardType KeyboardType { get; set; }
        public UIView InputAccessoryView { get; set; }
        public UITextFieldCondition ShouldReturn { get; set; }
    }

    public partial class UIScrollView : UIView
    {
        CGPoint contentOffset;

        public CGSize ContentSize { get; set; }
        public UIEdgeInsets ContentInset { get; set; }
        public UIEdgeInsets ScrollIndicatorInsets { get; set; }
        public bool Bounces { get; set; } = true;
        public bool PagingEnabled { get; set; }
        public bool ScrollEnabled { get; set; } = true;
        public nfloat ZoomScale { get; set; } = 1;

        /// <summary>Setting the offset raises Scrolled, as scrolling by code does on the device.</summary>
        public CGPoint ContentOffset
        {
            get => contentOffset;
            set
            {
                if (contentOffset != value)
                {
                    contentOffset = value;
                    Scrolled?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler Scrolled;

        /// <summary>Nobody drags here, so this never fires.</summary>
        public event EventHandler DraggingStarted
        {
            add { }
            remove { }
        }

        public void SetContentOffset(CGPoint contentOffset, bool animated) => ContentOffset = contentOffset;

        public void ScrollRectToVisible(CGRect rect, bool animated)
        {
            var o = contentOffset;
            nfloat x = rect.X < o.X ? rect.X : rect.Right > o.X + Frame.Width ? rect.Right - Frame.Width : o.X;
            nfloat y = rect.Y < o.Y ? rect.Y : rect.Bottom > o.Y + Frame.Height ? rect.Bottom - Frame.Height : o.Y;
            ContentOffset = new CGPoint(x, y);
        }

        /// <summary>
        /// The scale is stored as given, unlike UIKit, which keeps the zoom scale between the
        /// scroll view's minimum and maximum zoom scales.
        /// </summary>
        public void SetZoomScale(nfloat scale, bool animated) => ZoomScale = scale;

        public void FlashScrollIndicators()
        {
        }
    }

    public partial class UITextView : UIScrollView
    {
        public string Text { get; set; } = string.Empty;
        public bool Editable { get; set; } = true;
        public UIKeyboardType KeyboardType { get; set; }
        public UIEdgeInsets TextContainerInset { get; set; } = new UIEdgeInsets(8, 0, 8, 0);
        public UIView InputAccessoryView { get; set; }
    }

    public class UISearchBarTextChangedEventArgs : EventArgs
    {
        public UISearchBarTextChangedEventArgs(string searchText)
        {
            SearchText = searchText;
        }

        public string SearchText { get; }
    }

    public partial class UISearchBar : UIView
    {
        public string Text { get; set; } = string.Empty;
        public string Placeholder { get; set; }

        public event EventHandler<UISearchBarTextChangedEventArgs> TextChanged;
        public event EventHandler CancelButtonClicked;

        internal void RaiseTextChanged() => TextChanged?.Invoke(this, new UISearchBarTextChangedEventArgs(Text));
        internal void RaiseCancelButtonClicked() => CancelButtonClicked?.Invoke(this, EventArgs.Empty);
    }

    public partial class UITabBarItem : NSObject
    {
        public UITabBarItem()
        {
        }

        public string Title { get; set; }
        public nint Tag { get; set; }
    }

    public class UITabBarItemEventArgs : EventArgs
    {
        public UITabBarItemEventArgs(UITabBarItem item)
        {
            Item = item;
        }

        public UITabBarItem Item { get; }
    }

    public partial class UITabBar : UIView
    {
        public UITabBar()
        {
        }

        public UITabBar(CGRect frame) : base(frame)
        {
        }

        public UITabBarItem[] Items { get; set; } = Array.Empty<UITabBarItem>();
        public UITabBarItem SelectedItem { get; set; }

        public event EventHandler<UITabBarItemEventArgs> ItemSelected;

        internal void RaiseItemSelected(UITabBarItem item) => ItemSelected?.Invoke(this, new UITabBarItemEventArgs(item));
    }

    public partial class UIImageView : UIView
    {
        public UIImageView()
        {
            UserInteractionEnabled = false;
        }

        public UIImageView(CGRect frame) : base(frame)
        {
            UserInteractionEnabled = false;
        }

        public UIImage Image { get; set; }
    }

    public partial class UIProgressView : UIView
    {
        /// <summary>
        /// Setting Progress directly stores the value unclamped; only SetProgress pins it to 0 to
        /// 1, whereas UIKit pins values set through the property too.
        /// </summary>
        public float Progress { get; set; }

        public void SetProgress(float progress, bool animated) => Progress = Math.Clamp(progress, 0f, 1f);
    }

    public partial class UIActivityIndicatorView : UIView
    {
        public bool IsAnimating { get; private set; }
        public bool HidesWhenStopped { get; set; } = true;

        public void StartAnimating()
        {
            IsAnimating = true;
            Hidden = Hidden && !HidesWhenStopped;
        }
    }

    /// <summary>A bar item; made with a handler, its Target and Action send to that handler (UIApplication.SendAction).</summary>
    public partial class UIBarButtonItem : NSObject
    {
        public UIBarButtonItem()
        {
        }

        public UIBarButtonItem(string title, UIBarButtonItemStyle style, EventHandler handler)
        {
            Title = title;
            Style = style;
            Listen(handler);
        }

        /// <summary>
        /// The system item is ignored, so the item keeps a null title and no system look, unlike
        /// UIKit, where it gives the item its standard title or icon.
        /// </summary>
        public UIBarButtonItem(UIBarButtonSystemItem systemItem, EventHandler handler)
        {
            Listen(handler);
        }

        void Listen(EventHandler handler)
        {
            if (handler != null)
            {
                Clicked += handler;
                Target = this;
                Action = new Selector("InvokeAction:");
            }
        }

        public string Title { get; set; }
        public UIBarButtonItemStyle Style { get; set; }
        public NSObject Target { get; set; }
        public Selector Action { get; set; }

        public event EventHandler Clicked;

        [Export("InvokeAction:")]
        void InvokeAction(NSObject sender) => Clicked?.Invoke(sender ?? this, EventArgs.Empty);
    }

    public partial class UIToolbar : UIView
    {
        public UIToolbar()
        {
        }

        public UIToolbar(CGRect frame) : base(frame)
        {
        }

        public UIBarButtonItem[] Items { get; set; } = Array.Empty<UIBarButtonItem>();
    }

    public partial class UINavigationItem : NSObject
    {
        public string Title { get; set; }
        public bool HidesBackButton { get; set; }
    }

    public partial class UINavigationBar : UIView
    {
        public UINavigationBar(CGRect frame) : base(frame)
        {
        }

        public bool Translucent { get; set; } = true;
        public UIColor BarTintColor { get; set; }
        public UIImage ShadowImage { get; set; }
        public UIImage BackgroundImage { get; private set; }
        public UIStringAttributes TitleTextAttributes { get; set; }

        /// <summary>
        /// The bar metrics are ignored, so one image serves every metrics, unlike UIKit, which
        /// keeps a separate background image for each metrics.
        /// </summary>
        public void SetBackgroundImage(UIImage backgroundImage, UIBarMetrics barMetrics) => BackgroundImage = backgroundImage;
    }

    /// <summary>A gesture recogniser; the driver's commands fire it (there are no touches).</summary>
    public partial class UIGestureRecognizer : NSObject
    {
        readonly List<Action> targets = new List<Action>();

        public UIGestureRecognizer()
        {
        }

        public UIGestureRecognizer(Action action)
        {
            AddTarget(action);
        }

        public UIView View { get; internal set; }
        public bool Enabled { get; set; } = true;
        public bool CancelsTouchesInView { get; set; } = true;
        public bool DelaysTouchesBegan { get; set; }
        public bool DelaysTouchesEnded { get; set; } = true;

        public void AddTarget(Action target)
        {
            if (target != null)
            {
                targets.Add(target);
            }
        }

        /// <summary>Runs the recogniser's actions, as when it recognises its gesture.</summary>
        public void Fire()
        {
            if (Enabled)
            {
                foreach (var t in targets.ToArray())
                {
                    t();
                }
            }
        }
    }

    public partial class UITapGestureRecognizer : UIGestureRecognizer
    {
        public UITapGestureRecognizer(Action action) : base(action)
        {
        }

        public UITapGestureRecognizer(Action<UITapGestureRecognizer> action)
        {
            AddTarget(() => action?.Invoke(this));
        }
    }

    public partial class UISwipeGestureRecognizer : UIGestureRecognizer
    {
        public UISwipeGestureRecognizer()
        {
        }

        public UISwipeGestureRecognizer(Action action) : base(action)
        {
        }

        public UISwipeGestureRecognizerDirection Direction { get; set; } = UISwipeGestureRecognizerDirection.Right;
        public nuint NumberOfTouchesRequired { get; set; } = 1;
    }
}
