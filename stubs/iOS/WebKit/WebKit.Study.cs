// Stand-in for Apple's WebKit (iOS platform), written for LANDELIN from the app's calls; not Xamarin's code.
namespace WebKit
{
    public partial class WKWebView
    {
        /// <summary>Xamarin's older name of IsLoading</summary>
        public bool Loading => IsLoading;
    }
}
