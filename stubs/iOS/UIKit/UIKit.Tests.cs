// Stand-in for Apple's UIKit (iOS platform), written for LANDELIN from the app's calls; not Xamarin's code.
namespace UIKit
{
    public enum UITableViewCellAccessory
    {
        None,
        DisclosureIndicator,
        DetailDisclosureButton,
        Checkmark,
        DetailButton
    }

    public partial class UITableViewCell
    {
        /// <summary>The mark at the row's end (a checkmark for a chosen row)</summary>
        public UITableViewCellAccessory Accessory { get; set; }
    }
}
