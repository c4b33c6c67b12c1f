/*
 * Runs a five-page introduction inside a scroll view and closes itself after the last page.
 * ViewDidLoad styles the controls, wires the Next button and collects lay1 to lay5 into _views; it
 * must run before NextView, which depends on that list. Each tap on Next moves every page to a new
 * horizontal offset inside an animation block and updates the "n of 5" label. On the last page the
 * button reads Close, and a further tap dismisses the controller. ViewDidLayoutSubviews keeps the
 * scroll content size matched to the content view.
 */
using System;
using System.Collections.Generic;
using Foundation;
using UIKit;
using CoreGraphics;
using LANDELIN.Core.Manager;
using CourseEngine.iOS.UI;

namespace LANDELIN.iOS
{
	[Register("ReadMeVC")]
	public partial class ReadMeVC : UIViewController
	{
		/// <summary>
		/// _index is the zero-based current page. _offset is the accumulated X shift, one laySafe
		/// width per step: with a 320-point width it goes 0, -320, -640.
		/// </summary>
		int _index;
		int _offset;
		List<UIView> _views;

		[Outlet]
		UIButton btnNext { get; set; }

		[Outlet]
		UIView lay1 { get; set; }

		[Outlet]
		UIView lay2 { get; set; }

		[Outlet]
		UIView lay3 { get; set; }

		[Outlet]
		UIView lay4 { get; set; }

		[Outlet]
		UIView lay5 { get; set; }

		[Outlet]
		UIView layContent { get; set; }

		[Outlet]
		UIView laySafe { get; set; }

		[Outlet]
		UIScrollView layScroll { get; set; }

		[Outlet]
		UILabel lblSlide { get; set; }

		static bool UserInterfaceIdiomIsPhone
		{
			get { return UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.Phone; }
		}

		/// <summary>
		/// The nib is picked by device idiom, so each outlet must exist in both the iPhone and iPad
		/// layouts.
		/// </summary>
		public ReadMeVC() : base(UserInterfaceIdiomIsPhone ? "ReadMeVC_iPhone" : "ReadMeVC_iPad", null)
		{
		}

		public override void DidReceiveMemoryWarning()
		{
			// Releases the view if it doesn't have a superview.
			base.DidReceiveMemoryWarning();
		}

		public override void ViewDidLoad()
		{
			base.ViewDidLoad();

			// Apply styles.
			ThemeManager.StyleNavigationBar(NavigationController);
			ThemeManager.StyleSubview(layContent, "layWhite");
			ThemeManager.StyleSubview(btnNext, "btnPrimary");
			ThemeManager.StyleTextView(lblSlide, "textPrimarySmall");

			btnNext.TouchUpInside += OnNextClick;

			_views = new List<UIView>()
			{
				lay1,
				lay2,
				lay3,
				lay4,
				lay5
			};
			// Starts at "1 of 5", because _index is still 0.
			lblSlide.Text = $"{_index + 1} of {_views.Count}";
		}

		public override void ViewDidLayoutSubviews()
		{
			base.ViewDidLayoutSubviews();

			LayoutSafe();
		}

		void LayoutSafe()
		{
			// The content width equals the scroll view's own width, so only the vertical extent of
			// layContent is scrollable.
			layScroll.ContentSize = new CGSize(layScroll.Frame.Width, layContent.Frame.Height);
		}

		public void NextView()
		{
			// A tap on the final page closes the controller instead of advancing.
			if (_index == _views.Count - 1)
			{
				DismissViewController(true, null);
			}
			else
			{
				foreach (var view in _views)
				{
					view.Hidden = true;
				}

				// Frame changes made before CommitAnimations are animated over 0.3 seconds.
				UIView.BeginAnimations("SlideContent");
				UIView.SetAnimationDuration(0.3f);
				LayoutSafe();

				_index++;
				lblSlide.Text = $"{_index + 1} of {_views.Count}";
				// Each step subtracts the current laySafe width, so _offset also reflects any
				// width change between taps.
				_offset -= (int)laySafe.Frame.Width;

				foreach (var view in _views)
				{
					CGRect frame = view.Frame;
					// Every page receives the same X, the accumulated offset.
					frame.X = _offset;

					view.Frame = frame;
					view.Hidden = false;
				}

				// laySafe is put back at origin (0, 1) with its size unchanged.
				laySafe.Frame = new CGRect(0, 1, laySafe.Frame.Width, laySafe.Frame.Height);

				UIView.CommitAnimations();

				// Last index?
				if (_index == _views.Count - 1)
				{
					// This runs after _index reaches the last page, so the title switches one tap
					// before the dismiss.
					btnNext.SetTitle(Localize("LabelClose"), UIControlState.Normal);
				}
			}
		}

		/// <summary>
		/// Disposes each outlet that is still set and nulls it, so a second call does nothing.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (btnNext != null)
			{
				btnNext.Dispose();
				btnNext = null;
			}

			if (lay1 != null)
			{
				lay1.Dispose();
				lay1 = null;
			}

			if (lay2 != null)
			{
				lay2.Dispose();
				lay2 = null;
			}

			if (lay3 != null)
			{
				lay3.Dispose();
				lay3 = null;
			}

			if (lay4 != null)
			{
				lay4.Dispose();
				lay4 = null;
			}

			if (lay5 != null)
			{
				lay5.Dispose();
				lay5 = null;
			}

			if (layContent != null)
			{
				layContent.Dispose();
				layContent = null;
			}

			if (laySafe != null)
			{
				laySafe.Dispose();
				laySafe = null;
			}

			if (layScroll != null)
			{
				layScroll.Dispose();
				layScroll = null;
			}

			if (lblSlide != null)
			{
				lblSlide.Dispose();
				lblSlide = null;
			}
		}

		void OnNextClick(object sender, EventArgs e)
		{
			NextView();
		}
	}
}
