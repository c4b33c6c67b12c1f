using System;
using System.Net;
using CourseEngine.Core;
using CourseEngine.Core.Messages;
using CoreGraphics;
using Foundation;
using TinyMessenger;
using UIKit;

namespace LANDELIN.iOS
{
	/// <summary>
	/// The home screen's views that its nib holds without declaring them, its menu frames and its message handlers.
	/// </summary>
	public partial class RootVC
	{
		TinyMessageSubscriptionToken _refreshToken;

		[Outlet]
		UIView SafeTop { get; set; }

		[Outlet]
		UIView SafeBottom { get; set; }

		[Outlet]
		UIView SafeLeft { get; set; }

		[Outlet]
		UIView SafeRight { get; set; }

		[Outlet]
		UIView bgView { get; set; }

		[Outlet]
		UIButton btnBgView { get; set; }

		[Outlet]
		UIView trainingNotificationView { get; set; }

		UINavigationController nav_popup { get; } = new UINavigationController();

		UpdateContentBundle Bundle { get; set; }

		/// <summary>
		/// The ad banner of the popup: no ad service runs here, so there is none.
		/// </summary>
		AdPopup AdPopup => null;

		// The open menu: the width of the screen below the status bar (iPad) or the screen's lower part (iPhone)
		CGRect LayPopupRegular => new CGRect(0, 20, View.Frame.Width, View.Frame.Height - 20);

		/// <summary>
		/// For example, a view 900 high gives a menu from y 300, 600 high.
		/// </summary>
		CGRect LayPopupCompact => new CGRect(0, View.Frame.Height / 3, View.Frame.Width, View.Frame.Height * 2 / 3);

		void HomeBar(bool hidden)
		{
			btnPopup.Hidden = hidden;
		}

		void SubscribeToMessages()
		{
			// ??= keeps repeated calls to a single subscription.
			_refreshToken ??= this.Subscribe<RefreshContentMessage>(OnRefreshContent);
		}

		void UnsubscribeToMessages()
		{
			_refreshToken?.Dispose();
			// Cleared so that a later SubscribeToMessages subscribes again.
			_refreshToken = null;
		}

		void OnRefreshContent(RefreshContentMessage message)
		{
			// The message may arrive on another thread, so the check runs on the main thread.
			InvokeOnMainThread(CheckNotifications);
		}

		void HandleNotification(NSNotification notification)
		{
			CheckNotifications();
		}

		void HandlePossibleStudyGuideNotification(NSNotification notification)
		{
			// The refresh returns through OnRefreshContent while this screen is subscribed.
			this.Publish(new RefreshContentMessage());
		}

		void HandleAppDidEnterBackground(NSNotification notification)
		{
			Settings.Default.Save();
		}

		void NSNotificationCenter_AppWillCometoForeground()
		{
			CheckNotifications();
		}

		void OnNewsDownloaded(object sender, DownloadStringCompletedEventArgs e)
		{
			// e.Result is read only when there is no error and no cancellation; reading it
			// otherwise throws. The file is overwritten each time.
			if (e.Error == null && !e.Cancelled)
			{
				System.IO.File.WriteAllText(Controller.SettingsPath + "/notifications.json", e.Result);
				InvokeOnMainThread(CheckNotifications);
			}
		}

		void OnLogDownloaded(object sender, DownloadStringCompletedEventArgs e)
		{
			// Only a failed log download unhides the newscast.
			if (e.Error != null)
				CourseEngine.Core.Utilities.IOUtility.UnhideNewscast(Controller.SettingsPath);
		}
	}

	/// <summary>
	/// Stand-in for an ad banner popup (ad services are not rebuilt here): what RootVC reads of one.
	/// </summary>
	public class AdPopup
	{
		public AdBannerView BannerView { get; } = new AdBannerView();
		public CGRect PopupFrame { get; set; }
		public UIButton dismissButton { get; } = new UIButton();
	}

	public class AdBannerView : UIView
	{
		public event EventHandler<bool> AdReceived;
	}
}
