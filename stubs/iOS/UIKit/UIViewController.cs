// Stand-in for Apple's UIKit (iOS platform), written for LANDELIN from the app's calls; not Xamarin's code.
// View controllers: the view life cycle, containment, navigation, tabs, modal presentation and alerts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CoreGraphics;
using Foundation;

namespace UIKit
{
    public interface IUIViewControllerTransitioningDelegate
    {
    }

    public partial class UIPopoverPresentationController : NSObject
    {
        public UIView SourceView { get; set; }
    }

    public partial class UIViewController : UIResponder
    {
        internal readonly List<UIViewController> children = new List<UIViewController>();
        UIView view;
        UIViewController parent;
        UIViewController presented;
        UIViewController presenting;
        UINavigationItem navigationItem;
        UITabBarItem tabBarItem;
        UIPopoverPresentationController popover;
        string title;
        internal bool appeared;
        internal XElement sceneElement;
        internal bool movingFromParent;
        internal bool beingDismissed;

        public UIViewController()
        {
        }

        public UIViewController(string nibName, NSBundle bundle)
        {
            NibName = nibName;
            NibBundle = bundle;
        }

        public UIViewController(IntPtr handle) : base(handle)
        {
        }

        public string NibName { get; }
        public NSBundle NibBundle { get; }
        public UIStoryboard Storyboard { get; internal set; }

        /// <summary>The controller's view, loaded on first use (LoadView, then ViewDidLoad), as on the device.</summary>
        public UIView View
        {
            get
            {
                if (view == null)
                {
                    LoadView();
                    view ??= new UIView();
                    if (view.Frame.Width == 0 && view.Frame.Height == 0)
                    {
                        view.Frame = UIScreen.MainScreen.Bounds;
                    }
                    ViewDidLoad();
                }
                return view;
            }
            set => view = value;
        }

        public bool IsViewLoaded => view != null;

        /// <summary>True while the controller disappears because it is popped from its navigation controller.</summary>
        public bool IsMovingFromParentViewController => movingFromParent;

        /// <summary>True while the controller, or the presented controller it is in, disappears because it is dismissed.</summary>
        public bool IsBeingDismissed => beingDismissed || (parent?.IsBeingDismissed ?? false);
        public UIView ViewIfLoaded => view;

        /// <summary>
        /// Loads the nib named NibName (or, with no nib name, the class's [Register] name, else its class name) from the
        /// bundle if there is such a .xib; otherwise gives a plain view the size of the screen.
        /// </summary>
        public virtual void LoadView()
        {
            if (sceneElement != null)
            {
                NibLoader.LoadScene(this, sceneElement);
                return;
            }
            string name = NibName ?? NibLoader.RegisteredName(GetType());
            string path = Path.Combine((NibBundle ?? NSBundle.MainBundle).BundlePath, name + ".xib");
            if (File.Exists(path))
            {
                NibLoader.LoadNib(path, this);
                if (view == null)
                {
                    throw new InvalidOperationException($"{GetType().Name} loaded '{name}.xib', but the nib's view outlet was not set.");
                }
                return;
            }
            // On iOS a missing nib named by NibName raises an exception, but here a warning is
            // written and a plain screen-sized view is used.
            if (NibName != null)
            {
                Console.Error.WriteLine($"[stand-in] {GetType().Name}: no '{name}.xib' in the bundle; using a plain view.");
            }
            view = new UIView(UIScreen.MainScreen.Bounds);
        }

        public virtual void ViewDidLoad()
        {
        }

        public virtual void ViewWillAppear(bool animated)
        {
        }

        public virtual void ViewDidAppear(bool animated)
        {
        }

        public virtual void ViewWillDisappear(bool animated)
        {
        }

        public virtual void ViewDidDisappear(bool animated)
        {
        }

        public virtual void ViewWillLayoutSubviews()
        {
        }

        public virtual void ViewDidLayoutSubviews()
        {
        }

        public virtual void DidReceiveMemoryWarning()
        {
        }

        /// <summary>
        /// Empty body: nothing asks for the status bar style again, unlike UIKit, which refreshes
        /// the status bar's appearance.
        /// </summary>
        public void SetNeedsStatusBarAppearanceUpdate()
        {
        }

        public string Title
        {
            get => title;
            set
            {
                title = value;
                // Only the navigation item gets the new title. The tab bar item takes the title
                // only when it is first created, unlike UIKit, which also updates an existing tab
                // bar item.
                NavigationItem.Title = value;
            }
        }

        public UINavigationItem NavigationItem => navigationItem ??= new UINavigationItem { Title = title };

        public UITabBarItem TabBarItem
        {
            get => tabBarItem ??= new UITabBarItem { Title = title };
            set => tabBarItem = value;
        }

        /// <summary>
        /// Always gives Portrait, while the real property reports the current orientation of the
        /// interface.
        /// </summary>
        public UIInterfaceOrientation InterfaceOrientation => UIInterfaceOrientation.Portrait;
        public UIRectEdge EdgesForExtendedLayout { get; set; } = UIRectEdge.All;
        public UIModalPresentationStyle ModalPresentationStyle { get; set; } = UIModalPresentationStyle.Automatic;
        public UIModalTransitionStyle ModalTransitionStyle { get; set; }
        public bool ModalPresentationCapturesStatusBarAppearance { get; set; }
        public IUIViewControllerTransitioningDelegate TransitioningDelegate { get; set; }

        public UIPopoverPresentationController PopoverPresentationController =>
            ModalPresentationStyle == UIModalPresentationStyle.Popover ? popover ??= new UIPopoverPresentationController() : null;

        sealed class LayoutSupport : IUILayoutSupport
        {
            public nfloat Length { get; set; }
        }

        /// <summary>The status bar's height, plus the navigation bar's when it shows.</summary>
        public IUILayoutSupport TopLayoutGuide => new LayoutSupport
        {
            Length = UIApplication.SharedApplication.StatusBarFrame.Height
                + (NavigationController is UINavigationController n && !n.NavigationBarHidden ? n.NavigationBar.Frame.Height : 0),
        };

        // Containment

        public UIViewController ParentViewController => parent;
        public UIViewController[] ChildViewControllers => children.ToArray();
        public UINavigationController NavigationController => parent as UINavigationController ?? parent?.NavigationController;
        public UITabBarController TabBarController => parent as UITabBarController ?? parent?.TabBarController;

        public void AddChildViewController(UIViewController childController)
        {
            if (childController == null || childController.parent == this)
            {
                return;
            }
            childController.RemoveFromParentViewController();
            children.Add(childController);
            childController.parent = this;
        }

        public void RemoveFromParentViewController()
        {
            if (parent == null)
            {
                return;
            }
            parent.children.Remove(this);
            parent = null;
        }

        internal void AttachChild(UIViewController child, int index = -1)
        {
            child.RemoveFromParentViewController();
            children.Insert(index < 0 ? children.Count : index, child);
            child.parent = this;
        }

        // The view life cycle, run over the controllers that show

        /// <summary>The children that appear and disappear with this controller.</summary>
        internal virtual IEnumerable<UIViewController> ShownChildren =>
            children.Where(c => c.IsViewLoaded && view != null && c.view.IsDescendantOfView(view)).ToArray();

        internal virtual void PlaceChildViews()
        {
        }

        /// <summary>Runs the step on this controller, then on the children that show with it.</summary>
        void Cascade(Action<UIViewController> step)
        {
            step(this);
            foreach (var c in ShownChildren)
            {
                c.Cascade(step);
            }
        }

        internal void WillAppearTree(bool animated) => Cascade(c =>
        {
            _ = c.View;
            c.PlaceChildViews();
            c.ViewWillAppear(animated);
            c.ViewWillLayoutSubviews();
            c.view.LayoutSubviews();
            c.ViewDidLayoutSubviews();
        });

        internal void DidAppearTree(bool animated) => Cascade(c =>
        {
            c.appeared = true;
            c.ViewDidAppear(animated);
        });

        internal void WillDisappearTree(bool animated) => Cascade(c => c.ViewWillDisappear(animated));

        internal void DidDisappearTree(bool animated) => Cascade(c =>
        {
            c.appeared = false;
            c.ViewDidDisappear(animated);
        });

        internal void AppearNow(bool animated)
        {
            WillAppearTree(animated);
            DidAppearTree(animated);
        }

        UIViewController PresentationRoot()
        {
            var r = this;
            while (r.parent != null)
            {
                r = r.parent;
            }
            return r;
        }

        static bool Covers(UIViewController vc) =>
            vc.ModalPresentationStyle == UIModalPresentationStyle.FullScreen || vc.ModalPresentationStyle == UIModalPresentationStyle.CurrentContext;

        // Modal presentation

        public UIViewController PresentedViewController => presented;
        public UIViewController PresentingViewController => presenting ?? parent?.PresentingViewController;

        /// <summary>
        /// Presents the controller over this one and runs its view life cycle, then the completion. A full-screen
        /// presentation also makes the controllers underneath disappear (and reappear on dismissal); a sheet, a popover,
        /// a custom presentation or an alert leaves them as they are, as on iOS 13 and later.
        /// </summary>
        public virtual void PresentViewController(UIViewController viewControllerToPresent, bool animated, Action completionHandler)
        {
            var vc = viewControllerToPresent ?? throw new ArgumentNullException(nameof(viewControllerToPresent));
            if (presented != null)
            {
                Console.Error.WriteLine($"[stand-in] Attempt to present {vc.GetType().Name} on {GetType().Name} which is already presenting {presented.GetType().Name}.");
                return;
            }
            if (vc.presenting != null || vc.parent != null)
            {
                throw new InvalidOperationException($"Application tried to present modally a view controller ({vc.GetType().Name}) that is already presented or has a parent.");
            }
            presented = vc;
            vc.presenting = this;
            _ = vc.View;
            var under = PresentationRoot();
            bool covers = Covers(vc) && under.appeared;
            if (covers)
            {
                under.WillDisappearTree(animated);
            }
            (UIApplication.SharedApplication.KeyWindow ?? View.Window)?.AddSubview(vc.View);
            vc.WillAppearTree(animated);
            if (covers)
            {
                under.DidDisappearTree(animated);
            }
            vc.DidAppearTree(animated);
            // Every appearance callback and the completion run before this method returns, unlike
            // UIKit, where ViewDidAppear and the completion come after the transition finishes.
            completionHandler?.Invoke();
        }

        /// <summary>Dismisses the controller this one presented or, if it presented none, the presented controller it is in.</summary>
        public virtual void DismissViewController(bool animated, Action completionHandler)
        {
            UIViewController target = presented;
            if (target == null)
            {
                target = this;
                while (target != null && target.presenting == null)
                {
                    target = target.parent;
                }
            }
            if (target == null)
            {
                completionHandler?.Invoke();
                return;
            }
            target.presented?.DismissViewController(false, null);
            var presenter = target.presenting;
            var under = presenter.PresentationRoot();
            bool covers = Covers(target) && !under.appeared;
            target.beingDismissed = true;
            target.WillDisappearTree(animated);
            if (covers)
            {
                under.WillAppearTree(animated);
            }
            target.view?.RemoveFromSuperview();
            presenter.presented = null;
            target.presenting = null;
            target.DidDisappearTree(animated);
            target.beingDismissed = false;
            if (covers)
            {
                under.DidAppearTree(animated);
            }
            target.Dismissed();
            completionHandler?.Invoke();
        }

        public void DismissModalViewController(bool animated) => DismissViewController(animated, null);

        internal virtual void Dismissed()
        {
        }

        /// <summary>Extra lines the screen print shows for this controller (stand-in controllers such as the share sheet).</summary>
        internal virtual IEnumerable<string> ScreenLines() => Enumerable.Empty<string>();

        /// <summary>
        /// Always throws, so no segue ever runs, even one that the storyboard defines; UIKit
        /// performs segues that the storyboard defines.
        /// </summary>
        public virtual void PerformSegue(string identifier, NSObject sender) =>
            throw new InvalidOperationException($"Receiver ({GetType().Name}) has no segue with identifier '{identifier}'.");
    }

    public partial class UINavigationController : UIViewController
    {
        bool barHidden;

        public UINavigationController()
        {
        }

        public UINavigationController(UIViewController rootViewController)
        {
            if (rootViewController != null)
            {
                AttachChild(rootViewController);
            }
        }

        public UINavigationController(IntPtr handle) : base(handle)
        {
        }

        public override void LoadView() => View = new UIView(UIScreen.MainScreen.Bounds);

        /// <summary>
        /// The bar keeps this fixed frame, because nothing lays it out again when the view's size
        /// changes, unlike UIKit.
        /// </summary>
        public UINavigationBar NavigationBar { get; } = new UINavigationBar(new CGRect(0, 47, 390, 44));
        /// <summary>
        /// A plain recognizer that nothing triggers, so the swipe-back gesture never pops a
        /// controller here.
        /// </summary>
        public UIGestureRecognizer InteractivePopGestureRecognizer { get; } = new UIGestureRecognizer();

        public bool NavigationBarHidden
        {
            get => barHidden;
            set
            {
                barHidden = value;
                NavigationBar.Hidden = value;
            }
        }


        public UIViewController TopViewController => children.LastOrDefault();
        public UIViewController VisibleViewController => PresentedViewController ?? TopViewController;

        public UIViewController[] ViewControllers
        {
            get => children.ToArray();
            set => SetViewControllers(value, false);
        }

        internal override IEnumerable<UIViewController> ShownChildren => TopViewController == null ? Array.Empty<UIViewController>() : new[] { TopViewController };

        internal override void PlaceChildViews()
        {
            var top = TopViewController;
            foreach (var c in children)
            {
                if (c != top && c.IsViewLoaded && c.View.Superview == View)
                {
                    c.View.RemoveFromSuperview();
                }
            }
            if (top != null)
            {
                View.AddSubview(top.View);
            }
        }

        public void SetViewControllers(UIViewController[] controllers, bool animated)
        {
            var oldTop = TopViewController;
            foreach (var c in children.ToArray())
            {
                c.RemoveFromParentViewController();
            }
            foreach (var c in controllers ?? Array.Empty<UIViewController>())
            {
                AttachChild(c);
            }
            Switch(oldTop, TopViewController, animated);
        }

        void Switch(UIViewController from, UIViewController to, bool animated)
        {
            if (!appeared || from == to)
            {
                return;
            }
            if (to != null)
            {
                _ = to.View;
            }
            from?.WillDisappearTree(animated);
            if (to != null)
            {
                PlaceChildViews();
                to.WillAppearTree(animated);
            }
            if (from != null)
            {
                from.DidDisappearTree(animated);
                if (from.IsViewLoaded && from.View.Superview == View)
                {
                    from.View.RemoveFromSuperview();
                }
            }
            to?.DidAppearTree(animated);
        }

        /// <summary>Pushes the controller; if the navigation controller shows, the top one disappears and the new one appears.</summary>
        public virtual void PushViewController(UIViewController viewController, bool animated)
        {
            if (viewController == null)
            {
                throw new ArgumentNullException(nameof(viewController));
            }
            if (children.Contains(viewController))
            {
                throw new InvalidOperationException($"Pushing the same view controller instance ({viewController.GetType().Name}) more than once is not supported.");
            }
            var from = TopViewController;
            AttachChild(viewController);
            Switch(from, viewController, animated);
        }

        /// <summary>Pops the top controller and shows the one below; returns the popped one (null at the root).</summary>
        public virtual UIViewController PopViewController(bool animated)
        {
            if (children.Count < 2)
            {
                return null;
            }
            return PopToViewController(children[children.Count - 2], animated)[0];
        }

        public virtual UIViewController[] PopToViewController(UIViewController viewController, bool animated)
        {
            int at = children.IndexOf(viewController);
            if (at < 0)
            {
                throw new InvalidOperationException("Tried to pop to a view controller that doesn't exist.");
            }
            var popped = children.Skip(at + 1).ToArray();
            if (popped.Length == 0)
            {
                return popped;
            }
            var from = TopViewController;
            if (appeared)
            {
                _ = viewController.View;
                from.movingFromParent = true;
                from.WillDisappearTree(animated);
                View.AddSubview(viewController.View);
                viewController.WillAppearTree(animated);
                from.DidDisappearTree(animated);
                from.movingFromParent = false;
            }
            foreach (var c in popped)
            {
                c.RemoveFromParentViewController();
                if (c.IsViewLoaded && c.View.Superview == View)
                {
                    c.View.RemoveFromSuperview();
                }
            }
            if (appeared)
            {
                viewController.DidAppearTree(animated);
            }
            return popped;
        }

        public virtual UIViewController[] PopToRootViewController(bool animated) =>
            children.Count == 0 ? Array.Empty<UIViewController>() : PopToViewController(children[0], animated);
    }

    public partial class UITabBarController : UIViewController
    {
        nint selectedIndex;

        public UITabBarController()
        {
        }

        public UITabBarController(IntPtr handle) : base(handle)
        {
        }

        public override void LoadView() => View = new UIView(UIScreen.MainScreen.Bounds);

        /// <summary>
        /// A fixed frame, as with the navigation bar, so the tab bar does not follow the view's
        /// size.
        /// </summary>
        public UITabBar TabBar { get; } = new UITabBar(new CGRect(0, 761, 390, 83));

        public UIViewController[] ViewControllers
        {
            get => children.ToArray();
            set => SetViewControllers(value, false);
        }

        public void SetViewControllers(UIViewController[] viewControllers, bool animated)
        {
            var old = SelectedViewController;
            foreach (var c in children.ToArray())
            {
                c.RemoveFromParentViewController();
            }
            foreach (var c in viewControllers ?? Array.Empty<UIViewController>())
            {
                AttachChild(c);
            }
            TabBar.Items = children.Select(c => c.TabBarItem).ToArray();
            selectedIndex = children.Count == 0 ? 0 : Math.Min(selectedIndex, children.Count - 1);
            Switch(old, SelectedViewController);
        }

        public UIViewController SelectedViewController
        {
            get => selectedIndex >= 0 && selectedIndex < children.Count ? children[(int)selectedIndex] : null;
            set
            {
                int i = children.IndexOf(value);
                if (i >= 0)
                {
                    SelectedIndex = i;
                }
            }
        }

        public nint SelectedIndex
        {
            get => selectedIndex;
            set
            {
                var old = SelectedViewController;
                selectedIndex = value;
                TabBar.SelectedItem = SelectedViewController?.TabBarItem;
                Switch(old, SelectedViewController);
            }
        }

        internal override IEnumerable<UIViewController> ShownChildren => SelectedViewController == null ? Array.Empty<UIViewController>() : new[] { SelectedViewController };

        internal override void PlaceChildViews()
        {
            var sel = SelectedViewController;
            foreach (var c in children)
            {
                if (c != sel && c.IsViewLoaded && c.View.Superview == View)
                {
                    c.View.RemoveFromSuperview();
                }
            }
            if (sel != null)
            {
                View.AddSubview(sel.View);
            }
        }

        void Switch(UIViewController from, UIViewController to)
        {
            if (!appeared || from == to)
            {
                return;
            }
            from?.WillDisappearTree(false);
            PlaceChildViews();
            to?.WillAppearTree(false);
            from?.DidDisappearTree(false);
            to?.DidAppearTree(false);
        }
    }

    public partial class UIAlertAction : NSObject
    {
        /// <summary>
        /// The style argument is dropped, and the action has no Style here, while UIKit keeps the
        /// style and shows it.
        /// </summary>
        UIAlertAction(string title, UIAlertActionStyle style, Action<UIAlertAction> handler)
        {
            Title = title;
            Handler = handler;
        }

        public static UIAlertAction Create(string title, UIAlertActionStyle style, Action<UIAlertAction> handler) => new UIAlertAction(title, style, handler);

        public string Title { get; }
        public bool Enabled { get; set; } = true;
        internal Action<UIAlertAction> Handler { get; }
    }

    /// <summary>An alert or action sheet: it holds its actions; the driver's "alert TITLE" command chooses one.</summary>
    public partial class UIAlertController : UIViewController
    {
        readonly List<UIAlertAction> actions = new List<UIAlertAction>();
        readonly List<UITextField> textFields = new List<UITextField>();

        public UIAlertController()
        {
        }

        public static UIAlertController Create(string title, string message, UIAlertControllerStyle preferredStyle) =>
            new UIAlertController { Title = title, Message = message, PreferredStyle = preferredStyle };

        public override void LoadView() => View = new UIView(UIScreen.MainScreen.Bounds);

        public string Message { get; set; }
        public UIAlertControllerStyle PreferredStyle { get; private set; }
        public UIAlertAction[] Actions => actions.ToArray();
        public UIAlertAction PreferredAction { get; set; }
        public UITextField[] TextFields => textFields.ToArray();

        public void AddAction(UIAlertAction action)
        {
            if (action != null)
            {
                actions.Add(action);
            }
        }

        public void AddTextField(Action<UITextField> configurationHandler)
        {
            var field = new UITextField();
            textFields.Add(field);
            View.AddSubview(field);
            configurationHandler?.Invoke(field);
        }

        /// <summary>Dismisses the alert, then runs the action's handler (as the device does when the action is tapped).</summary>
        public void Choose(UIAlertAction action)
        {
            DismissViewController(true, null);
            action.Handler?.Invoke(action);
        }
    }

    public class UIButtonEventArgs : EventArgs
    {
        public UIButtonEventArgs(nint buttonIndex)
        {
            ButtonIndex = buttonIndex;
        }

        public nint ButtonIndex { get; }
    }

    /// <summary>The old-style alert view; Show() puts it up, the driver's "alert TITLE" command taps a button.</summary>
    public partial class UIAlertView : UIView
    {
        readonly List<string> buttons = new List<string>();
        internal static readonly List<UIAlertView> Showing = new List<UIAlertView>();

        /// <summary>
        /// The delegate argument is ignored, so only the Dismissed event reports a tapped button;
        /// UIAlertView also sends its delegate the clicked-button messages.
        /// </summary>
        public UIAlertView(string title, string message, NSObject del, string cancelButtonTitle, params string[] otherButtons)
        {
            Title = title;
            Message = message;
            if (cancelButtonTitle != null)
            {
                CancelButtonIndex = buttons.Count;
                buttons.Add(cancelButtonTitle);
            }
            buttons.AddRange(otherButtons ?? Array.Empty<string>());
        }

        public string Title { get; set; }
        public string Message { get; set; }
        public nint CancelButtonIndex { get; set; } = -1;
        public nint ButtonCount => buttons.Count;

        public string ButtonTitle(nint index) => index >= 0 && index < buttons.Count ? buttons[(int)index] : null;

        public event EventHandler<UIButtonEventArgs> Dismissed;

        /// <summary>
        /// Only records the alert as showing and draws nothing, unlike UIAlertView, which puts the
        /// alert on the screen.
        /// </summary>
        public void Show()
        {
            if (!Showing.Contains(this))
            {
                Showing.Add(this);
            }
        }

        public void DismissWithClickedButtonIndex(nint index, bool animated)
        {
            Showing.Remove(this);
            Dismissed?.Invoke(this, new UIButtonEventArgs(index));
        }
    }

    public delegate void UIActivityViewControllerCompletion(NSString activityType, bool completed);

    public partial class UIActivity : NSObject
    {
    }

    /// <summary>An item that supplies its content to the share sheet on demand.</summary>
    public partial class UIActivityItemSource : NSObject
    {
        public virtual NSObject GetPlaceholderData(UIActivityViewController activityViewController) => null;
        public virtual NSObject GetItemForActivity(UIActivityViewController activityViewController, NSString activityType) => null;
    }

    /// <summary>The share sheet: shown like any presented controller; going back cancels it (completion: not completed).</summary>
    public partial class UIActivityViewController : UIViewController
    {
        /// <summary>
        /// The application activities are dropped, so no custom activity is offered.
        /// </summary>
        public UIActivityViewController(NSObject[] activityItems, UIActivity[] applicationActivities)
        {
            ActivityItems = activityItems ?? Array.Empty<NSObject>();
        }

        public override void LoadView() => View = new UIView(UIScreen.MainScreen.Bounds);

        public NSObject[] ActivityItems { get; }
        public UIActivityViewControllerCompletion CompletionHandler { get; set; }

        /// <summary>
        /// Every dismissal reports a null activity type and not completed, so the app's completed
        /// branch never runs here.
        /// </summary>
        internal override void Dismissed() => CompletionHandler?.Invoke(null, false);

        internal override IEnumerable<string> ScreenLines()
        {
            foreach (var item in ActivityItems)
            {
                var shown = item is UIActivityItemSource s ? s.GetItemForActivity(this, null) ?? s.GetPlaceholderData(this) ?? item : item;
                yield return "SHARE: " + shown;
            }
        }
    }

    /// <summary>A storyboard file (Name.storyboard in the bundle), read with the nib loader.</summary>
    public partial class UIStoryboard : NSObject
    {
        UIStoryboard(string name, NSBundle bundle)
        {
            Name = name;
            Bundle = bundle ?? NSBundle.MainBundle;
        }

        /// <summary>
        /// No file is checked until InstantiateViewController runs, unlike UIKit, which throws here
        /// when the storyboard cannot be found in the bundle.
        /// </summary>
        public static UIStoryboard FromName(string name, NSBundle storyboardBundleOrNil) => new UIStoryboard(name, storyboardBundleOrNil);

        public string Name { get; }
        public NSBundle Bundle { get; }
        string FilePath => Path.Combine(Bundle.BundlePath, Name + ".storyboard");

        public UIViewController InstantiateViewController(string identifier)
        {
            if (!File.Exists(FilePath))
            {
                throw new InvalidOperationException($"Could not find a storyboard named '{Name}' in the bundle ({Bundle.BundlePath}).");
            }
            var scene = NibLoader.ReadXml(FilePath).Descendants().FirstOrDefault(e => (string)e.Attribute("storyboardIdentifier") == identifier)
                ?? throw new InvalidOperationException($"Storyboard '{Name}' doesn't contain a view controller with identifier '{identifier}'.");
            return NibLoader.CreateController(scene, this);
        }
    }
}
