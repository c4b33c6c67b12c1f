// Stand-in for Apple's UIKit (iOS platform), written for LANDELIN from the app's calls; not Xamarin's code.
// Responders, views, their geometry and hierarchy, animations and layout constraints (kept, not solved).
using System;
using System.Collections.Generic;
using CoreAnimation;
using CoreGraphics;
using Foundation;

namespace UIKit
{
    public partial class UIResponder : NSObject
    {
        public UIResponder()
        {
        }

        public UIResponder(IntPtr handle) : base(handle)
        {
        }

        internal static UIResponder FirstResponder { get; set; }

        public bool IsFirstResponder => FirstResponder == this;

        /// <summary>
        /// Here any responder always takes first responder and gets true; in UIKit the call returns
        /// false unless CanBecomeFirstResponder is true, which a plain UIResponder or UIView does
        /// not report.
        /// </summary>
        public virtual bool BecomeFirstResponder()
        {
            FirstResponder = this;
            return true;
        }

        public virtual bool ResignFirstResponder()
        {
            if (FirstResponder == this)
            {
                FirstResponder = null;
            }
            return true;
        }
    }

    public partial class UIView : UIResponder
    {
        readonly List<UIView> subviews = new List<UIView>();
        readonly List<UIGestureRecognizer> recognizers = new List<UIGestureRecognizer>();
        readonly List<NSLayoutConstraint> constraints = new List<NSLayoutConstraint>();
        UILayoutGuide safeArea;

        public UIView()
        {
        }

        public UIView(CGRect frame)
        {
            Frame = frame;
        }

        public UIView(IntPtr handle) : base(handle)
        {
        }

        public CGRect Frame { get; set; }

        public CGRect Bounds
        {
            get => new CGRect(0, 0, Frame.Width, Frame.Height);
            // Setting Bounds here keeps the frame's X and Y and drops the given origin; UIKit
            // resizes the frame about its center and keeps the bounds origin.
            set => Frame = new CGRect(Frame.X, Frame.Y, value.Width, value.Height);
        }

        public bool Hidden { get; set; }
        public nfloat Alpha { get; set; } = 1;
        public UIColor BackgroundColor { get; set; }
        public UIColor TintColor { get; set; }
        public nint Tag { get; set; }
        public bool UserInteractionEnabled { get; set; } = true;
        public UIViewContentMode ContentMode { get; set; }
        public bool TranslatesAutoresizingMaskIntoConstraints { get; set; } = true;
        public CALayer Layer { get; } = new CALayer();

        public bool ClipsToBounds
        {
            get => Layer.MasksToBounds;
            set => Layer.MasksToBounds = value;
        }

        public UIView Superview { get; private set; }
        public UIView[] Subviews => subviews.ToArray();
        public UIGestureRecognizer[] GestureRecognizers => recognizers.ToArray();

        /// <summary>The window the view is in, found through its superviews.</summary>
        public UIWindow Window
        {
            get
            {
                for (var v = this; v != null; v = v.Superview)
                {
                    if (v is UIWindow w)
                    {
                        return w;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Any view inside a window here gets the window's full insets; UIKit gives each view only
        /// the part of the safe area its own frame overlaps.
        /// </summary>
        public virtual UIEdgeInsets SafeAreaInsets => Window is UIWindow w && w != this ? w.SafeAreaInsets : new UIEdgeInsets();

        public UILayoutGuide SafeAreaLayoutGuide => safeArea ??= new UILayoutGuide();

        public NSLayoutAnchor LeadingAnchor => new NSLayoutAnchor(this, NSLayoutAttribute.Leading);
        public NSLayoutAnchor TrailingAnchor => new NSLayoutAnchor(this, NSLayoutAttribute.Trailing);
        public NSLayoutAnchor RightAnchor => new NSLayoutAnchor(this, NSLayoutAttribute.Right);

        public void AddSubview(UIView view)
        {
            // Adding a view to itself is silently ignored here, whereas UIKit raises an exception.
            if (view == null || view == this)
            {
                return;
            }
            view.RemoveFromSuperview();
            subviews.Add(view);
            view.Superview = this;
        }

        public void RemoveFromSuperview()
        {
            Superview?.subviews.Remove(this);
            Superview = null;
        }

        public void BringSubviewToFront(UIView view)
        {
            if (view != null && subviews.Remove(view))
            {
                subviews.Add(view);
            }
        }

        public bool IsDescendantOfView(UIView view)
        {
            for (var v = this; v != null; v = v.Superview)
            {
                if (v == view)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>The view itself or the first descendant (depth first) with the tag.</summary>
        public UIView ViewWithTag(nint tag)
        {
            if (Tag == tag)
            {
                return this;
            }
            foreach (var v in subviews)
            {
                var found = v.ViewWithTag(tag);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// UIKit calls LayoutSubviews during a layout pass, and LayoutIfNeeded runs one at once;
        /// here these methods do nothing and nothing calls LayoutSubviews, so frames never follow
        /// the constraints.
        /// </summary>
        public virtual void LayoutSubviews()
        {
        }

        public void SetNeedsLayout()
        {
        }

        public void LayoutIfNeeded()
        {
        }

        public void SetNeedsDisplay()
        {
        }

        public void AddGestureRecognizer(UIGestureRecognizer gestureRecognizer)
        {
            if (gestureRecognizer != null && !recognizers.Contains(gestureRecognizer))
            {
                recognizers.Add(gestureRecognizer);
                gestureRecognizer.View = this;
            }
        }

        /// <summary>Makes the first responder inside this view resign.</summary>
        public bool EndEditing(bool force) => !(FirstResponder is UIView v && v.IsDescendantOfView(this)) || v.ResignFirstResponder();

        public void AddConstraints(NSLayoutConstraint[] constraints)
        {
            foreach (var c in constraints ?? Array.Empty<NSLayoutConstraint>())
            {
                if (c != null && !this.constraints.Contains(c))
                {
                    this.constraints.Add(c);
                    c.Active = true;
                }
            }
        }

        // Animations: the stand-in has no clock, so the changes are made at once and the completion follows.

        public static bool AnimationsEnabled { get; private set; } = true;

        /// <summary>
        /// Duration, delay and options are ignored here.
        /// </summary>
        public static void Animate(double duration, double delay, UIViewAnimationOptions options, Action animation, Action completion)
        {
            animation?.Invoke();
            completion?.Invoke();
        }

        public static void BeginAnimations(string animationID)
        {
        }

        public static void SetAnimationDuration(double duration)
        {
        }

        public static void CommitAnimations()
        {
        }

        public static void SetAnimationsEnabled(bool enabled) => AnimationsEnabled = enabled;
    }

    public struct UIEdgeInsets
    {
        public UIEdgeInsets(nfloat top, nfloat left, nfloat bottom, nfloat right)
        {
            Top = top;
            Left = left;
            Bottom = bottom;
            Right = right;
        }

        public nfloat Top { get; set; }
        public nfloat Left { get; set; }
        public nfloat Bottom { get; set; }
        public nfloat Right { get; set; }
    }

    public interface IUILayoutSupport
    {
        nfloat Length { get; }
    }

    public partial class UILayoutGuide : NSObject
    {
        public NSLayoutAnchor LeadingAnchor => new NSLayoutAnchor(this, NSLayoutAttribute.Leading);
        public NSLayoutAnchor TrailingAnchor => new NSLayoutAnchor(this, NSLayoutAttribute.Trailing);
        public NSLayoutAnchor RightAnchor => new NSLayoutAnchor(this, NSLayoutAttribute.Right);
    }

    public enum NSLayoutAttribute : long
    {
        NoAttribute,
        Left,
        Right,
        Top,
        Bottom,
        Leading,
        Trailing,
        Width,
        Height,
        CenterX,
        CenterY,
    }

    public enum NSLayoutRelation : long
    {
        LessThanOrEqual = -1,
        Equal,
        GreaterThanOrEqual,
    }

    /// <summary>A layout rule. The stand-in keeps the rule and its state; it solves nothing.</summary>
    public partial class NSLayoutConstraint : NSObject
    {
        public static NSLayoutConstraint Create(NSObject view1, NSLayoutAttribute attribute1, NSLayoutRelation relation,
            NSObject view2, NSLayoutAttribute attribute2, nfloat multiplier, nfloat constant) => new NSLayoutConstraint
            {
                FirstItem = view1,
                FirstAttribute = attribute1,
                Relation = relation,
                SecondItem = view2,
                SecondAttribute = attribute2,
                Multiplier = multiplier,
                Constant = constant,
            };

        public static NSLayoutConstraint Create(NSObject view1, NSLayoutAttribute attribute1, NSLayoutRelation relation, nfloat multiplier, nfloat constant) =>
            Create(view1, attribute1, relation, null, NSLayoutAttribute.NoAttribute, multiplier, constant);

        public NSObject FirstItem { get; private set; }
        public NSLayoutAttribute FirstAttribute { get; private set; }
        public NSLayoutRelation Relation { get; private set; }
        public NSObject SecondItem { get; private set; }
        public NSLayoutAttribute SecondAttribute { get; private set; }
        public nfloat Multiplier { get; private set; }
        public nfloat Constant { get; set; }
        public bool Active { get; set; }
    }

    /// <summary>An edge of a view or layout guide, to make constraints from.</summary>
    public partial class NSLayoutAnchor : NSObject
    {
        readonly NSObject item;
        readonly NSLayoutAttribute attribute;

        internal NSLayoutAnchor(NSObject item, NSLayoutAttribute attribute)
        {
            this.item = item;
            this.attribute = attribute;
        }

        NSLayoutConstraint Make(NSLayoutRelation relation, NSLayoutAnchor anchor, nfloat constant) =>
            NSLayoutConstraint.Create(item, attribute, relation, anchor?.item, anchor?.attribute ?? NSLayoutAttribute.NoAttribute, 1, constant);

        public NSLayoutConstraint ConstraintEqualTo(NSLayoutAnchor anchor, nfloat constant) => Make(NSLayoutRelation.Equal, anchor, constant);
        public NSLayoutConstraint ConstraintGreaterThanOrEqualTo(NSLayoutAnchor anchor) => Make(NSLayoutRelation.GreaterThanOrEqual, anchor, 0);
        public NSLayoutConstraint ConstraintLessThanOrEqualTo(NSLayoutAnchor anchor) => Make(NSLayoutRelation.LessThanOrEqual, anchor, 0);
    }
}
