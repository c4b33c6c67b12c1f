// Stand-in for Apple's CoreAnimation (iOS platform), written for LANDELIN from the app's calls; not Xamarin's code.
using System.Collections.Generic;
using CoreGraphics;
using Foundation;

namespace CoreAnimation
{
    /// <summary>A view's backing layer: it keeps the drawing properties the app sets; nothing is rendered.</summary>
    public partial class CALayer : NSObject
    {
        readonly List<CALayer> sublayers = new List<CALayer>();

        public nfloat CornerRadius { get; set; }
        public nfloat BorderWidth { get; set; }
        public CGColor BorderColor { get; set; }
        public bool MasksToBounds { get; set; }
        public CGColor ShadowColor { get; set; }
        public CGSize ShadowOffset { get; set; } = new CGSize(0, -3);
        public float ShadowOpacity { get; set; }
        public nfloat ShadowRadius { get; set; } = 3;
        public CGPath ShadowPath { get; set; }
        public CALayer SuperLayer { get; private set; }

        public void AddSublayer(CALayer layer)
        {
            if (layer == null)
            {
                return;
            }
            layer.RemoveFromSuperLayer();
            sublayers.Add(layer);
            layer.SuperLayer = this;
        }

        public void RemoveFromSuperLayer()
        {
            SuperLayer?.sublayers.Remove(this);
            SuperLayer = null;
        }
    }

    /// <summary>A display-synchronised timer; the stand-in never fires it.</summary>
    public class CADisplayLink : NSObject
    {
    }
}
