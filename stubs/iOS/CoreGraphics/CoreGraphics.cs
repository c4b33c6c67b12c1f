// Stand-in for Apple's CoreGraphics (iOS platform), written for LANDELIN from the app's calls; not Xamarin's code.
using System;
using System.Drawing;
using System.Globalization;

namespace CoreGraphics
{
    public struct CGPoint : IEquatable<CGPoint>
    {
        public static readonly CGPoint Empty = new CGPoint();

        public CGPoint(nfloat x, nfloat y)
        {
            X = x;
            Y = y;
        }

        public CGPoint(double x, double y) : this((nfloat)x, (nfloat)y)
        {
        }

        public nfloat X { get; set; }
        public nfloat Y { get; set; }

        public bool Equals(CGPoint other) => X == other.X && Y == other.Y;
        public override bool Equals(object obj) => obj is CGPoint p && Equals(p);
        public override int GetHashCode() => HashCode.Combine(X, Y);
        public static bool operator ==(CGPoint a, CGPoint b) => a.Equals(b);
        public static bool operator !=(CGPoint a, CGPoint b) => !a.Equals(b);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{{X={0}, Y={1}}}", (double)X, (double)Y);
    }

    public struct CGSize : IEquatable<CGSize>
    {
        public static readonly CGSize Empty = new CGSize();

        public CGSize(nfloat width, nfloat height)
        {
            Width = width;
            Height = height;
        }

        public nfloat Width { get; set; }
        public nfloat Height { get; set; }

        public bool Equals(CGSize other) => Width == other.Width && Height == other.Height;
        public override bool Equals(object obj) => obj is CGSize s && Equals(s);
        public override int GetHashCode() => HashCode.Combine(Width, Height);
        public static bool operator ==(CGSize a, CGSize b) => a.Equals(b);
        public static bool operator !=(CGSize a, CGSize b) => !a.Equals(b);
        public static implicit operator CGSize(SizeF s) => new CGSize(s.Width, s.Height);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{{Width={0}, Height={1}}}", (double)Width, (double)Height);
    }

    public struct CGRect : IEquatable<CGRect>
    {
        public static readonly CGRect Empty = new CGRect();

        public CGRect(nfloat x, nfloat y, nfloat width, nfloat height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public CGRect(double x, double y, double width, double height) : this((nfloat)x, (nfloat)y, (nfloat)width, (nfloat)height)
        {
        }

        public nfloat X { get; set; }
        public nfloat Y { get; set; }
        public nfloat Width { get; set; }
        public nfloat Height { get; set; }

        public CGPoint Location
        {
            get => new CGPoint(X, Y);
            set { X = value.X; Y = value.Y; }
        }

        public CGSize Size
        {
            get => new CGSize(Width, Height);
            set { Width = value.Width; Height = value.Height; }
        }

        public nfloat Right => X + Width;
        public nfloat Bottom => Y + Height;

        public bool Equals(CGRect other) => X == other.X && Y == other.Y && Width == other.Width && Height == other.Height;
        public override bool Equals(object obj) => obj is CGRect r && Equals(r);
        public override int GetHashCode() => HashCode.Combine(X, Y, Width, Height);
        public static bool operator ==(CGRect a, CGRect b) => a.Equals(b);
        public static bool operator !=(CGRect a, CGRect b) => !a.Equals(b);
        public static implicit operator CGRect(RectangleF r) => new CGRect(r.X, r.Y, r.Width, r.Height);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{{X={0}, Y={1}, Width={2}, Height={3}}}",
            (double)X, (double)Y, (double)Width, (double)Height);
    }

    /// <summary>A colour as red, green, blue and alpha components (0..1).</summary>
    public class CGColor
    {
        /// <summary>
        /// All four components are discarded, so a CGColor here holds no colour, whereas
        /// CoreGraphics keeps the components and reports them through Components.
        /// </summary>
        public CGColor(nfloat red, nfloat green, nfloat blue, nfloat alpha)
        {
        }
    }

    /// <summary>A path; the stand-in keeps only its bounding box.</summary>
    public class CGPath
    {
        public CGPath(CGRect rect)
        {
            BoundingBox = rect;
        }

        public CGRect BoundingBox { get; private set; }
    }
}
