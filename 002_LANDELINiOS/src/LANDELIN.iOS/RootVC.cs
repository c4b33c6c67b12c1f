using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using CourseEngine.Core;
using CourseEngine.Core.Messages;
using CourseEngine.Core.Models;
using CourseEngine.Core.Utilities;
using CourseEngine.Services;
using CoreGraphics;
using Foundation;
using Microsoft.AppCenter.Analytics;
using pdgdev.iOS;
using UIKit;
using Xamarin.Essentials;

namespace LANDELIN.iOS
{

	[Register("RootVC")]
	public partial class RootVC : UIViewController
	{
		private static RootVC instance;

		public static RootVC Instance
		{
			get { return instance; }
		}

		int _currentOffset;
		bool _home;
		List<UINavigationController> _controllers;
		UINavigationController _activeNav;
		public List<NewsItem> News;

		private static bool UserInterfaceIdiomIsPhone
		{
			get { return UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.Phone; }
		}

		#region UIViewController

		public RootVC()
		{
			instance = this;
		}

		public override void DidReceiveMemoryWarning()
		{
            bool isVisible = (Controller.V2 && IsViewLoaded && View.Window != null);

            if (isVisible)
            {
				CourseEngine.Core.Controller.Instance.V2CourseMessage.Publish(new CourseEngine.Core.Messages.TempMessage { Value = "close" });
			}
			else
			{
				Controller.Wipe();
			}

			base.DidReceiveMemoryWarning();
		}

		bool configured = false;
		bool _firstStart;

		public CGRect BtnPopupFrame
		{
			get { return btnPopup.Frame; }
		}

		nfloat _lastPopupWidth;
		string _activeApplet;

		public override void ViewDidLoad()
		{
			base.ViewDidLoad();

			// Create settings folder
			IOUtility.Mkdirp(Controller.SettingsPath);

			// Create tracking file
			string trackingPath = $"{Controller.SettingsPath}/_v2/session_tracking.json";
			if (!IOUtility.Exists(trackingPath))
			{
				bool init = Task.Run(async () => await IOUtility.RunCommand<string>(() => IOUtility.Create(trackingPath, "[]"))).Result;
			}

			// Check for version 2
			if (File.Exists(Controller.ContentPath + "/profile.json"))
				Controller.V2 = false;
			if (Controller.V2)
			{
				InitPadUI();
				return;
			}

			if (configured)
			{
				LoadProfile(null);
				return;
			}

			#region Configure Controller

			CGRect bounds = UIScreen.MainScreen.Bounds;
			Controller.DisplayWidth = (int)bounds.Width;
			Controller.DisplayHeight = (int)bounds.Height;
			Controller.PlatformName = Controller.PlatformNames.Ios;
			Controller.PlatformCode = Controller.PlatformCodes.Ios;
			Controller.Controllers.Clear();

			#endregion

			// Set handlers
			EssentialsController.Instance.OnAudioCompleted += (s, e) => Controller.Instance.AudioPlayerMessage.Publish(new TempMessage { Value = "eof" });

			DateTime runDate = DateTime.Now;
			if (JsonUtility.ParseDateIso8601(Settings.Default.LastRun, out _))
				runDate = DateTime.Parse(Settings.Default.LastRun);

			// Initialize models
			var copyContent = Task.Run(async () => await IOUtility.RunCommand(() => FileUtility.CopyDirectory(NSBundle.MainBundle.BundlePath + $"/{CourseEngine.Core.Enums.DirectoryType.Content}", Controller.ContentPath, overwrite: false)));

			_firstStart = !File.Exists(Controller.SettingsPath + "/settings.json");
			var initSettings = Task.Run(async () => await new SettingsData().InitDataAsync(snippetDate: runDate)).Result;

			Controller.Instance.TrackingData.SetContext(initSettings.Data);

			var initTracking = Task.Run(async () => await Controller.Instance.TrackingData.InitDataAsync()).Result;

			JsonUtility.JsonPath = Controller.ContentPath;
			var t4 = Task.Run(async () => await Credential.InitDataAsync());

			// Startup
			Task.Run(async () => await Controller.SetupMenuController(new MenuController(), Settings.Default.ShowSGT)).Wait();

			// Check notification setting
			var status = Task.Run(async () => await Notifications.CheckAuthorization()).Result;
			if (status != UserNotification.AuthorizationStatus.Authorized)
			{
				var defaults = new NSUserDefaults("group.com.landelin.daemon", NSUserDefaultsType.SuiteName);
				defaults.RemoveObject("notifications");
				defaults.RemoveObject("notifyTitle");
				defaults.RemoveObject("notifyMessage");
				defaults.RemoveObject("notifyDate");
				defaults.Synchronize();
			}

			// Init controller
			copyContent.Wait();
			var filters = Settings.Default.Filter.Split(',');
			var folder = DataSources.Categories[DataSources.Category];
			Controller.Instance.InitData(snippetDate: Settings.Default.LastRun, type: Controller.GetMasterFileType(), profile: folder, filters: filters);

			Task.Run(() => ActivationWrangler.Upgrade(DateTime.Now));

			LoadProfile(null);
		}

		public override void ViewWillAppear(bool animated)
		{
			base.ViewWillAppear(animated);
			NavigationController.NavigationBarHidden = true;

			SubscribeToMessages();
		}

		public override void ViewDidAppear(bool animated)
		{
			// Re-configure
			if (configured)
			{
				base.ViewDidAppear(animated);
				LoadProfile(null);
				return;
			}

			configured = true;

			LayoutSafe();
			View.BringSubviewToFront(bgView);
			View.BringSubviewToFront(layPopup);
			btnPopup.Layer.CornerRadius = 23;

			// Set content
			lblVersion.Text = $"Version {Credential.Instance.Data.Version.String}";

			#region Observers

			NSNotificationCenter.DefaultCenter.AddObserver(UIApplication.DidEnterBackgroundNotification, HandleAppDidEnterBackground);
			NSNotificationCenter.DefaultCenter.AddObserver(UIApplication.WillEnterForegroundNotification, HandleAppWillEnterForeground);
			NSNotificationCenter.DefaultCenter.AddObserver("notifyrefresh", HandlePossibleStudyGuideNotification);
			NSNotificationCenter.DefaultCenter.AddObserver("notifytest", HandleNotification);
			NSNotificationCenter.DefaultCenter.AddObserver("notifyupgrade", HandleNotification);
			NSNotificationCenter.DefaultCenter.AddObserver("notifyadmin", HandleNotification);
			NSNotificationCenter.DefaultCenter.AddObserver("notifynews", HandleNotification);

			#endregion

			btnBgView.TouchDown += (sender, e) => CloseMenu(SafeBottom.ActualSafeAreaInsets.Bottom);
			btnBgView.TouchCancel += (sender, e) => CloseMenu(SafeBottom.ActualSafeAreaInsets.Bottom);
			btnBgView.TouchUpInside += (sender, e) => CloseMenu(SafeBottom.ActualSafeAreaInsets.Bottom);
			btnBgView.TouchDownRepeat += (sender, e) => CloseMenu(SafeBottom.ActualSafeAreaInsets.Bottom);
			btnBgView.TouchDragEnter += (sender, e) => CloseMenu(SafeBottom.ActualSafeAreaInsets.Bottom);
			btnBgView.TouchDragInside += (sender, e) => CloseMenu(SafeBottom.ActualSafeAreaInsets.Bottom);
			btnBgView.TouchDragOutside += (sender, e) => CloseMenu(SafeBottom.ActualSafeAreaInsets.Bottom);
			btnBgView.TouchUpOutside += (sender, e) => CloseMenu(SafeBottom.ActualSafeAreaInsets.Bottom);

			btnBgView.TouchDown += (sender, e) => CloseMenu(SafeBottom.ActualSafeAreaInsets.Bottom);
			btnPopup.TouchUpInside += (sender, e) => OnTap();
			btnFaq.TouchUpInside += (sender, e) => NavigationController.PushViewController(new FaqVC(), true);
			btnNews.TouchUpInside += (sender, e) => NavigationController.PushViewController(new NewsVC(), true);
			btnSettings.TouchUpInside += (sender, e) => NavigationController.PushViewController(new SettingsVC(), true);
			AddApplets();
			btnAudio.TouchUpInside += (sender, e) => AppDelegate.Instance.ShowTab<AudioVC> ();
			btnStudy.TouchUpInside += (sender, e) => AppDelegate.Instance.ShowTab<StudyVC> ();
			btnTest.TouchUpInside += (sender, e) => AppDelegate.Instance.ShowTab<TestVC>();

			layPopup.Hidden = false;
			layPopup.Frame = BtnPopupFrame;
			layPopup.Layer.CornerRadius = 23;

			CheckNotifications();

			// First start: the disclaimer, over the read-me that shows once it is accepted
			if (_firstStart)
			{
				var readMe = new ReadMeVC();
				PresentViewController(readMe, false, () => readMe.PresentViewController(new DisclaimerVC(), true, null));
			}
		}

		public override void ViewDidLayoutSubviews()
		{
			if (configured)
			{
				LayoutSafe();
			}
		}

		public override void ViewWillDisappear(bool animated)
		{
			UnsubscribeToMessages();
			base.ViewWillDisappear(animated);
		}

		#endregion

		// Layout stuff
		private void LayoutSafe()
		{
			var safeArea = SafeLeft.ActualSafeArea;
			CGRect frame = new CGRect(0, 0, safeArea.Width, safeArea.Height);

			SafeTop.Frame = frame;
			SafeBottom.Frame = frame;
			SafeLeft.Frame = frame;
			SafeRight.Frame = frame;
			bgView.Frame = frame;
			laySafe.Frame = frame;
		}

		// Whenever a notification comes
		public void CheckNotifications()
		{
			// Check notifications on disk
			var fln = Controller.SettingsPath + "/notifications.json";
			if (!File.Exists(fln))
			{
				DeleteNews();
				return;
			}

			var json = File.ReadAllText(fln);
			News = JsonUtility.FromJson<List<NewsItem>>(json);
			News.Sort((x, y) => DateTime.Parse(y.CreateDate).CompareTo(DateTime.Parse(x.CreateDate)));

			// Save for later
			SaveNews(News);

			// Handle
			if (AppDelegate.Notifications?.ItemsToDelete?.Count > 0)
			{
				var filtered = News.FindAll(x => AppDelegate.Notifications.ItemsToDelete.Contains(x.CreateDate));
				foreach (var item in filtered)
				{
					News.Remove(item);
				}
			}

			if (AppDelegate.Notifications?.NewsToDelete > 0)
			{
				News.RemoveAt(AppDelegate.Notifications.NewsToDelete - 1);
			}

			if (News.Count < 1)
			{
				DeleteNews();
			}
			else
			{
				if (AppDelegate.Notifications != null) // Not a new entry
				{
					var newsRead = AppDelegate.Notifications.NewsRead;
					if (newsRead > 0) // Tapping on a notification
					{
						NewsItem item = News[News.Count - newsRead];
						item.IsRead = true;
						lblBadge.Text = (Int32.Parse(lblBadge.Text) - 1).ToString();
						lblBadge.Hidden = Int32.Parse(lblBadge.Text) < 1;
					}
					else // Receiving new notification
					{
						lblBadge.Text = News.ToList().FindAll(x => !x.IsRead).Count.ToString();
					}
				}
				else
				{
					lblBadge.Text = News.ToList().FindAll(x => !x.IsRead).Count.ToString();
				}
				lblBadge.Hidden = Int32.Parse(lblBadge.Text) < 1;
			}

			SaveNews(News);

			// Prune demo notifications
			if (Controller.ResetDate.HasValue)
			{
				News.RemoveAll(x => DateTime.Parse(x.CreateDate).CompareTo(Controller.ResetDate.Value) <= 0);
				if (News.Count == 0)
				{
					DeleteNews();
					Controller.ResetDate = null;
				}
			}
		}

		// Load selected applet
		private void LoadProfile(string profile)
		{
			_activeApplet = profile;
		}

		// Calls the DaemonWebService and retrieves the News articles.
		private void GetNews()
		{
			try
			{
				Task.Run(() =>
				{
					WebClient webClient = new WebClient();
					webClient.DownloadStringCompleted += OnNewsDownloaded;
					webClient.DownloadStringAsync(new Uri(DataService.NEWSRELEASEURL));
					return true;
				});
			}
			catch (Exception)
			{
				return;
			}
		}

		// Saves the downloaded News articles to the disk 
		public void SaveNews(List<NewsItem> news)
		{
			var json = JsonUtility.ToJson(news);
			File.WriteAllText(Controller.SettingsPath + "/notifications.json", json);
		}

		// Deletes the downloaded News articles from the disk 
		private void DeleteNews()
		{
			IOUtility.Delete(Controller.SettingsPath + "/notifications.json");
		}

		private void HandleAppWillEnterForeground(NSNotification notification)
		{
			NSNotificationCenter_AppWillCometoForeground();
		}

		// Init the core control
		private void InitPadUI()
		{
			View.BackgroundColor = UIColor.FromRGBA(0.14f, 0.28f, 0.51f, 1);
			laySafe.BackgroundColor = UIColor.Clear;
			bgView.BackgroundColor = Ui.Black;
			btnPopup.BackgroundColor = Ui.Blue;
			btnPopup.SetTitleColor(Ui.White, UIControlState.Normal);
			layPopup.Frame = btnPopup.Frame;
			_lastPopupWidth = btnPopup.Frame.Width;
			btnPopup.Layer.CornerRadius = 23;

			layControllers.Hidden = false;
			_controllers = new List<UINavigationController>();
			_activeNav = nav_popup;
			_controllers.Add(nav_popup);

			_home = true;
			bgView.Alpha = 0;
			bgView.Hidden = true;
			laySafe.Hidden = false;
			HomeBar(false);

			// Set content
#if DARK
			layDark.Hidden = false;
#endif
			trainingNotificationView.Hidden = true;
			Controller.BadgeButton = btnPopup;
			Controller.Instance.IsPadDevice = true;
			Controller.Instance.IsPhoneDevice = false;
			Bundle = new UpdateContentBundle { PanelView = layPopup };

			this.Publish(new RootEventMessages.NavigationRootMessage { Value = "splash" });

			// Subscribe
			SubscribeToMessages();

			this.Subscribe<RefreshContentMessage>(OnRefreshContent);

			if (AdPopup != null)
			{
				AdPopup.BannerView.AdReceived += (sender, e) =>
				{
					if (e)
					{
						layPopup.Hidden = true;

						layControllers.Frame = AdPopup.PopupFrame;

						// Dismiss button
						CGRect dismissFrame = AdPopup.dismissButton.Frame;
						dismissFrame.Y = AdPopup.BannerView.Frame.Y - (dismissFrame.Height / 2);
						AdPopup.dismissButton.Frame = dismissFrame;

						// Container
						layControllers.Hidden = true;

						string url = $"https://{DataService.DOMAIN}/Content/{Controller.Instance.CurrentDataSource}/{Settings.Default.Compass}/mobile/log.json";
						try
						{
							Task.Run(() =>
							{
								WebClient client = new WebClient();
								client.DownloadStringCompleted += OnLogDownloaded;
								client.DownloadStringAsync(new Uri(url));
							});
						}
						catch
						{
							IOUtility.UnhideNewscast(Controller.SettingsPath);
							return;
						};
					}
				};
			}
		}

		private void ConfigureViewShadow(UIView view)
		{
			//Config shadow
			view.Layer.ShadowColor = UIColor.Black.CGColor;
			view.Layer.ShadowOffset = new CGSize(5f, 0f);
			view.Layer.ShadowOpacity = 0.5f;
			view.Layer.ShadowRadius = 4f;
		}

		// Open the core menu
		public void OpenMenu(int footerHeight = 0)
		{
			if (_home) return;

			View.BringSubviewToFront(layPopup);
			var frame = Ui.Dual(LayPopupRegular, LayPopupCompact);
			layPopup.Hidden = false;
			_home = true;

			bgView.Frame = View.Frame;
			bgView.Hidden = false;
			UIView.Animate(Ui.AnimationDuration, 0.2f, UIViewAnimationOptions.CurveEaseOut,
				() =>
				{
					layPopup.Frame = frame;
					bgView.Alpha = 0.5f;
				}, null);
		}

		// Close the core menu
		public void CloseMenu(int footerHeight = 0, bool goingHome = false)
		{
			if (!_home) return;
			_home = false;

			var frame = Ui.Dual(BtnPopupFrame,
				new CGRect(-btnPopup.Frame.Width - 5, View.Frame.Height - footerHeight - _currentOffset,
					btnPopup.Frame.Width, btnPopup.Frame.Height));

			UIView.Animate(Ui.AnimationDuration, 0.2f, UIViewAnimationOptions.CurveEaseOut,
				() =>
				{
					layPopup.Frame = frame;
					bgView.Alpha = 0;
				}, () =>
				{
					bgView.Hidden = true;
					layPopup.Hidden = false;
				});
		}

		private void OnTap()
		{
			if (_home) CloseMenu(SafeBottom.ActualSafeAreaInsets.Bottom);
			else OpenMenu(SafeBottom.ActualSafeAreaInsets.Bottom);
		}

		/// <summary>
		/// Temp method to show the main menu
		/// </summary>
		public void ShowMenu(int footerHeight)
		{
			var nav = _controllers.First() as UINavigationController;

			nav.PushViewController(Controller.Controllers.First(), false);
			nav_popup.PopViewController(false);

			Controller.Instance.CurrentDataSource = DataSources.UPDATE;
			Controller.Instance.CurrentAppFilename = "";

			OpenMenu(footerHeight);
		}

		public void ShowApplet(string applet, int footerHeight = 0)
		{
			if (nav_popup.ViewControllers.Length > 1)
				return;

			var control = Controller.Controllers.First(x => x.App == applet);
			var nav = _controllers.First() as UINavigationController;
			nav.PushViewController(control, false);

			var old_nav = nav_popup;
			nav.View.Hidden = false;
			old_nav.RemoveFromParentViewController();
			old_nav.View.RemoveFromSuperview();

			UINavigationController uin = new UINavigationController();
			AddController(uin);

			UIViewController root = control.ChildViewControllers != null &&
									control.ChildViewControllers.Length > 0 ? control.ChildViewControllers[0] : control;
			uin.PushViewController(root, false);

			root.ChildViewControllers.FirstOrDefault()?.RemoveFromParentViewController();
			control.RemoveFromParentViewController();

			Controller.Instance.CurrentAppFilename = "";
			Controller.Instance.CurrentDataSource = DataSources.UPDATE;
			nav_popup.View.RemoveFromSuperview();

			_activeApplet = applet;
			_activeNav = uin;
			layPopup.BringSubviewToFront(root.View);
			CloseMenu(footerHeight);
		}

		// Go home
		public void GoHome(int footerHeight)
		{
			var control = Controller.Controllers.First();
			UIViewController vc = _controllers.First();
			var nav = vc as UINavigationController;

			nav.View.Hidden = false;
			var oldNav = _controllers.Last();
			oldNav.RemoveFromParentViewController();
			oldNav.View.RemoveFromSuperview();

			UINavigationController uin = new UINavigationController();
			AddController(uin);

			UIViewController root = control;
			uin.PushViewController(root, false);

			control.RemoveFromParentViewController();

			Controller.Instance.CurrentAppFilename = "";
			Controller.Instance.CurrentDataSource = DataSources.UPDATE;

			_activeNav = uin;
			layPopup.BringSubviewToFront(root.View);
			CloseMenu(footerHeight, true);
		}

		// This method is here in case we keep multiple applets open in the background
		private void AddController(UIViewController controller)
		{
			_controllers.Add((UINavigationController)controller);
		}

		// Stop the playback of audio and movies
		private void StopApplet(UIViewController vc)
		{
			if (vc.IsViewLoaded && vc.View.Window != null)
			{
				// The view controller's view is currently on screen

				switch (vc)
				{
					default:
						break;
				}
			}
		}

		#region Outlets

		[Outlet]
		UIButton btnAudio { get; set; }

		[Outlet]
		UIButton btnChange { get; set; }

		[Outlet]
		UIButton btnEmail { get; set; }

		[Outlet]
		UIButton btnFaq { get; set; }

		[Outlet]
		UIButton btnNews { get; set; }

		[Outlet]
		UIButton btnPc { get; set; }

		[Outlet]
		UIButton btnPopup { get; set; }

		[Outlet]
		UIButton btnSettings { get; set; }

		[Outlet]
		UIButton btnSSgt { get; set; }

		[Outlet]
		UIButton btnStudy { get; set; }

		[Outlet]
		UIButton btnTest { get; set; }

		[Outlet]
		UIButton btnTSgt { get; set; }

		[Outlet]
		UIButton btnVerify { get; set; }

		[Outlet]
		UIActivityIndicatorView indLoading { get; set; }

		[Outlet]
		UIView layControllers { get; set; }

		[Outlet]
		UIView layDark { get; set; }

		[Outlet]
		UIView layPopup { get; set; }

		[Outlet]
		UIView layPopupContent { get; set; }

		[Outlet]
		UIView layPopupHeader { get; set; }

		[Outlet]
		UIView layProfile { get; set; }

		[Outlet]
		UIView laySafe { get; set; }

		[Outlet]
		UILabel lblBadge { get; set; }

		[Outlet]
		UILabel lblLoading { get; set; }

		[Outlet]
		UILabel lblStudyGuide { get; set; }

		[Outlet]
		UILabel lblVersion { get; set; }

		void ReleaseDesignerOutlets()
		{
			if (btnAudio != null)
			{
				btnAudio.Dispose();
				btnAudio = null;
			}

			if (btnChange != null)
			{
				btnChange.Dispose();
				btnChange = null;
			}

			if (btnEmail != null)
			{
				btnEmail.Dispose();
				btnEmail = null;
			}

			if (btnFaq != null)
			{
				btnFaq.Dispose();
				btnFaq = null;
			}

			if (btnNews != null)
			{
				btnNews.Dispose();
				btnNews = null;
			}

			if (btnPc != null)
			{
				btnPc.Dispose();
				btnPc = null;
			}

			if (btnPopup != null)
			{
				btnPopup.Dispose();
				btnPopup = null;
			}

			if (btnSettings != null)
			{
				btnSettings.Dispose();
				btnSettings = null;
			}

			if (btnSSgt != null)
			{
				btnSSgt.Dispose();
				btnSSgt = null;
			}

			if (btnStudy != null)
			{
				btnStudy.Dispose();
				btnStudy = null;
			}

			if (btnTest != null)
			{
				btnTest.Dispose();
				btnTest = null;
			}

			if (btnTSgt != null)
			{
				btnTSgt.Dispose();
				btnTSgt = null;
			}

			if (btnVerify != null)
			{
				btnVerify.Dispose();
				btnVerify = null;
			}

			if (indLoading != null)
			{
				indLoading.Dispose();
				indLoading = null;
			}

			if (layControllers != null)
			{
				layControllers.Dispose();
				layControllers = null;
			}

			if (layDark != null)
			{
				layDark.Dispose();
				layDark = null;
			}

			if (layPopup != null)
			{
				layPopup.Dispose();
				layPopup = null;
			}

			if (layPopupContent != null)
			{
				layPopupContent.Dispose();
				layPopupContent = null;
			}

			if (layPopupHeader != null)
			{
				layPopupHeader.Dispose();
				layPopupHeader = null;
			}

			if (layProfile != null)
			{
				layProfile.Dispose();
				layProfile = null;
			}

			if (laySafe != null)
			{
				laySafe.Dispose();
				laySafe = null;
			}

			if (lblBadge != null)
			{
				lblBadge.Dispose();
				lblBadge = null;
			}

			if (lblLoading != null)
			{
				lblLoading.Dispose();
				lblLoading = null;
			}

			if (lblStudyGuide != null)
			{
				lblStudyGuide.Dispose();
				lblStudyGuide = null;
			}

			if (lblVersion != null)
			{
				lblVersion.Dispose();
				lblVersion = null;
			}
		}

		#endregion
	}
}
