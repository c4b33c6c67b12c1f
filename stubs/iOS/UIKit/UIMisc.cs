// Stand-in for Apple's UIKit (iOS platform), written for LANDELIN from the app's calls; not Xamarin's code.
// Colours, fonts, images, paths, text attributes and the enumerations the app names.
using System;
using System.Globalization;
using CoreGraphics;
using Foundation;

namespace UIKit
{
    public partial class UIColor : NSObject
    {
        public UIColor(nfloat red, nfloat green, nfloat blue, nfloat alpha)
        {
            R = red;
            G = green;
            B = blue;
            A = alpha;
        }

        public nfloat R { get; }
        public nfloat G { get; }
        public nfloat B { get; }
        public nfloat A { get; }

        public static UIColor FromRGB(int red, int green, int blue) => FromRGBA(red, green, blue, 255);
        public static UIColor FromRGBA(nfloat red, nfloat green, nfloat blue, nfloat alpha) => new UIColor(red, green, blue, alpha);
        public static UIColor FromRGBA(int red, int green, int blue, int alpha) => new UIColor(red / 255f, green / 255f, blue / 255f, alpha / 255f);
        public static UIColor FromWhiteAlpha(nfloat white, nfloat alpha) => new UIColor(white, white, white, alpha);

        public static UIColor Clear => new UIColor(0, 0, 0, 0);
        public static UIColor Black => new UIColor(0, 0, 0, 1);
        public static UIColor White => new UIColor(1, 1, 1, 1);
        public static UIColor Gray => new UIColor(0.5f, 0.5f, 0.5f, 1);
        public static UIColor Red => new UIColor(1, 0, 0, 1);
        public static UIColor Blue => new UIColor(0, 0, 1, 1);
        public static UIColor Yellow => new UIColor(1, 1, 0, 1);

        public CGColor CGColor => new CGColor(R, G, B, A);

        public UIColor ColorWithAlpha(nfloat alpha) => new UIColor(R, G, B, alpha);

        public override bool Equals(object obj) => obj is UIColor c && c.R == R && c.G == G && c.B == B && c.A == A;

        public override int GetHashCode() => HashCode.Combine(R, G, B, A);

        public override string Description => string.Format(CultureInfo.InvariantCulture, "UIColor({0:0.###}, {1:0.###}, {2:0.###}, {3:0.###})",
            (double)R, (double)G, (double)B, (double)A);
    }

    public partial class UIFont : NSObject
    {
        UIFont(string name, nfloat size)
        {
            Name = name;
            PointSize = size;
        }

        public string Name { get; }
        public nfloat PointSize { get; }

        public static UIFont SystemFontOfSize(nfloat size) => new UIFont(".SFUI-Regular", size);
        public static UIFont BoldSystemFontOfSize(nfloat size) => new UIFont(".SFUI-Semibold", size);
        /// <summary>
        /// This is always the system font at 15 points in this stub; UIKit's preferred subheadline
        /// font follows the user's text-size setting.
        /// </summary>
        public static UIFont PreferredSubheadline => SystemFontOfSize(15);

        public UIFont WithSize(nfloat size) => new UIFont(Name, size);

        public override string Description => $"{Name} {PointSize}pt";
    }

    /// <summary>An image. No art ships with the stand-in: every image is a blank placeholder that remembers its name.</summary>
    public partial class UIImage : NSObject
    {
        public UIImage()
        {
        }

        public UIImage(string filename)
        {
            Name = filename;
        }

        public string Name { get; }
        /// <summary>
        /// Every image reports a 1 by 1 size in this stub, whatever its name, while UIKit gives the
        /// loaded image's real size in points.
        /// </summary>
        public CGSize Size => new CGSize(1, 1);

        /// <summary>
        /// Any name gives a new placeholder here, so this never returns null, while UIKit returns
        /// null when the bundle holds no image of that name.
        /// </summary>
        public static UIImage FromBundle(string name) => new UIImage(name);
        /// <summary>
        /// No file is read, and a missing file still gives a placeholder, while UIKit returns null
        /// when the file can't be loaded.
        /// </summary>
        public static UIImage FromFile(string filename) => new UIImage(filename);

        public override string Description => $"<UIImage: {Name ?? "(blank)"}>";
    }

    public partial class UIBezierPath : NSObject
    {
        public CGRect Bounds { get; private set; }
        public CGPath CGPath => new CGPath(Bounds);

        public static UIBezierPath FromRect(CGRect rect) => new UIBezierPath { Bounds = rect };
    }

    public partial class UIStringAttributes
    {
        public UIColor ForegroundColor { get; set; }
    }

    public static class UIInterfaceOrientationExtensions
    {
        public static bool IsPortrait(this UIInterfaceOrientation orientation) =>
            orientation == UIInterfaceOrientation.Portrait || orientation == UIInterfaceOrientation.PortraitUpsideDown;
    }

    [Flags]
    public enum UIControlState : ulong
    {
        Normal = 0,
        Highlighted = 1,
        Disabled = 2,
        Selected = 4,
    }

    [Flags]
    public enum UIControlEvent : ulong
    {
        TouchDown = 1 << 0,
        TouchDownRepeat = 1 << 1,
        TouchDragInside = 1 << 2,
        TouchDragOutside = 1 << 3,
        TouchDragEnter = 1 << 4,
        TouchUpInside = 1 << 6,
        TouchUpOutside = 1 << 7,
        TouchCancel = 1 << 8,
        ValueChanged = 1 << 12,
        EditingDidBegin = 1 << 16,
        EditingChanged = 1 << 17,
        EditingDidEnd = 1 << 18,
    }

    public enum UIButtonType : long
    {
        Custom,
        System,
        RoundedRect = System,
    }

    public enum UIViewContentMode : long
    {
        ScaleToFill,
        ScaleAspectFit,
        ScaleAspectFill,
        Redraw,
        Center,
    }

    [Flags]
    public enum UIViewAnimationOptions : ulong
    {
        CurveEaseInOut = 0,
        CurveEaseIn = 1 << 16,
        CurveEaseOut = 2 << 16,
        CurveLinear = 3 << 16,
    }

    public enum UITextAlignment : long
    {
        Left,
        Center,
        Right,
        Justified,
        Natural,
    }

    public enum UIKeyboardType : long
    {
        Default,
        ASCIICapable,
        NumbersAndPunctuation,
        Url,
        NumberPad,
        PhonePad,
        NamePhonePad,
        EmailAddress,
        DecimalPad,
    }

    [Flags]
    public enum UIRectEdge : ulong
    {
        None = 0,
        Top = 1,
        Left = 2,
        Bottom = 4,
        Right = 8,
        All = 15,
    }

    public enum UIBarMetrics : long
    {
        Default,
        Compact,
    }

    public enum UIBarButtonItemStyle : long
    {
        Plain,
        Bordered,
        Done,
    }

    public enum UIBarButtonSystemItem : long
    {
        Done,
        Cancel,
        Edit,
        Save,
        Add,
        FlexibleSpace,
        FixedSpace,
    }

    [Flags]
    public enum UISwipeGestureRecognizerDirection : ulong
    {
        Right = 1,
        Left = 2,
        Up = 4,
        Down = 8,
    }

    public enum UIUserInterfaceIdiom : long
    {
        Unspecified = -1,
        Phone,
        Pad,
    }

    public enum UIInterfaceOrientation : long
    {
        Unknown,
        Portrait,
        PortraitUpsideDown,
        LandscapeRight,
        LandscapeLeft,
    }

    [Flags]
    public enum UIInterfaceOrientationMask : ulong
    {
        Portrait = 1 << 1,
        PortraitUpsideDown = 1 << 2,
        LandscapeRight = 1 << 3,
        LandscapeLeft = 1 << 4,
        Landscape = LandscapeLeft | LandscapeRight,
        AllButUpsideDown = Portrait | Landscape,
        All = AllButUpsideDown | PortraitUpsideDown,
    }

    public enum UIModalPresentationStyle : long
    {
        Automatic = -2,
        None = -1,
        FullScreen = 0,
        PageSheet,
        FormSheet,
        CurrentContext,
        Custom,
        OverFullScreen,
        OverCurrentContext,
        Popover,
    }

    public enum UIModalTransitionStyle : long
    {
        CoverVertical,
        FlipHorizontal,
        CrossDissolve,
        PartialCurl,
    }

    public enum UIAlertActionStyle : long
    {
        Default,
        Cancel,
        Destructive,
    }

    public enum UIAlertControllerStyle : long
    {
        ActionSheet,
        Alert,
    }

    public enum UITableViewCellStyle : long
    {
        Default,
        Value1,
        Value2,
        Subtitle,
    }

    public enum UITableViewCellSelectionStyle : long
    {
        None,
        Blue,
        Gray,
        Default,
    }

    public enum UITableViewScrollPosition : long
    {
        None,
        Top,
        Middle,
        Bottom,
    }
}
