/*
 * Shows an applet as a table of its lessons and units. AppletController names itself by the
 * applet's NavTo and hosts an AppletVC, whose constructor adds the splash as its first child. When
 * the view loads, the applet's content folder picks the model: "irpg" starts IrpgModel, and any
 * other folder starts ResourceModel. The started model's resource, lessons and units are copied
 * into fields that the table source reads. The home button hands closing to RootVC.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CourseEngine.Core;
using CourseEngine.Core.Models;
using Foundation;
using UIKit;

namespace LANDELIN.iOS
{
    /// <summary>
    /// An applet's controller, known by its App name (the applet's NavTo), holding the applet's screen
    /// </summary>
    public class AppletController : AppController
    {
        public AppletItem Applet { get; }

        public AppletController(AppletItem applet)
        {
            Applet = applet;
            App = applet.NavTo;
            AddChildViewController(new AppletVC(applet));
        }
    }

    /// <summary>
    /// An applet's screen: its V1 content (iRPG through IrpgModel, the others through ResourceModel),
    /// lessons as sections and their units as rows. Its first child is the applet's splash, which the
    /// home screen's ShowApplet removes once the applet is shown.
    /// </summary>
    [Register("AppletVC")]
    public class AppletVC : UIViewController
    {
        readonly AppletItem _applet;
        Content _content;
        List<Lesson> _lessons;
        Dictionary<string, List<Unit>> _units;

        [Outlet]
        UILabel lblTitle { get; set; }

        [Outlet]
        UIButton btnHome { get; set; }

        [Outlet]
        UITableView tv { get; set; }

        public AppletVC(AppletItem applet)
        {
            _applet = applet;
            AddChildViewController(new AppletSplashVC(applet));
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();

            // Each model is started before its ActiveResource, Lessons and Units are read, so
            // those reads see this applet's content.
            if (_applet.ContentFolder == "irpg")
            {
                IrpgModel.Current.StartModel(_applet);
                _content = IrpgModel.Current.ActiveResource;
                _lessons = IrpgModel.Current.Lessons;
                _units = IrpgModel.Current.Units;
            }
            else
            {
                ResourceModel.Current.StartModel(_applet);
                _content = ResourceModel.Current.ActiveResource;
                _lessons = ResourceModel.Current.Lessons;
                _units = ResourceModel.Current.Units;
            }

            // Falls back to the applet's own title when the model has no resource or the resource
            // has no name.
            lblTitle.Text = _content?.Name ?? _applet.Title;
            tv.Source = new AppletTableSource(this);
            btnHome.TouchUpInside += (sender, e) => RootVC.Instance.CloseApplet();
        }

        class AppletTableSource : UITableViewSource
        {
            readonly AppletVC vc;

            public AppletTableSource(AppletVC c)
            {
                vc = c;
            }

            public override nint NumberOfSections(UITableView tableView) => vc._lessons.Count;

            public override string TitleForHeader(UITableView tableView, nint section) => vc._lessons[(int)section].Name;

            /// <summary>
            /// Each lesson's ID must be a key in _units, or the dictionary indexer throws
            /// KeyNotFoundException. A lesson with an empty list gets a section with no rows.
            /// </summary>
            public override nint RowsInSection(UITableView tableview, nint section) => vc._units[vc._lessons[(int)section].ID].Count;

            public override UITableViewCell GetCell(UITableView tableView, NSIndexPath indexPath)
            {
                var unit = vc._units[vc._lessons[indexPath.Section].ID][indexPath.Row];
                // Cells are reused under one identifier, and a new cell is made only when none is
                // free. The text is set on every call, so a reused cell never shows an old unit's
                // name.
                var cell = tableView.DequeueReusableCell("AppletUnit") ?? new UITableViewCell(UITableViewCellStyle.Default, "AppletUnit");
                cell.TextLabel.Text = unit.Name;
                return cell;
            }
        }
    }

    /// <summary>
    /// The applet's splash: its description while it opens
    /// </summary>
    public class AppletSplashVC : UIViewController
    {
        readonly AppletItem _applet;

        public AppletSplashVC(AppletItem applet)
        {
            _applet = applet;
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            // The label takes the view's bounds as they are when the view loads; nothing here
            // resizes it afterwards.
            View.AddSubview(new UILabel { Frame = View.Bounds, Text = _applet.Description });
        }
    }
}
