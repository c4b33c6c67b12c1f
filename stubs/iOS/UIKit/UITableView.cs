// Stand-in for Apple's UIKit (iOS platform), written for LANDELIN from the app's calls; not Xamarin's code.
// Tables: the table asks its source for sections, rows and cells when it is shown; cells come from nibs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CoreGraphics;
using Foundation;

namespace UIKit
{
    /// <summary>The table's data source and delegate in one, as the app writes them.</summary>
    public abstract partial class UITableViewSource : NSObject
    {
        public virtual nint NumberOfSections(UITableView tableView) => 1;
        public virtual nint RowsInSection(UITableView tableview, nint section) => 0;

        public virtual UITableViewCell GetCell(UITableView tableView, NSIndexPath indexPath) =>
            throw new InvalidOperationException($"{GetType().Name} has rows but does not override GetCell.");

        public virtual string TitleForHeader(UITableView tableView, nint section) => null;

        public virtual void WillDisplay(UITableView tableView, UITableViewCell cell, NSIndexPath indexPath)
        {
        }

        public virtual NSIndexPath WillSelectRow(UITableView tableView, NSIndexPath indexPath) => indexPath;

        public virtual void RowSelected(UITableView tableView, NSIndexPath indexPath)
        {
        }
    }

    public partial class UITableView : UIScrollView
    {
        public static readonly nfloat AutomaticDimension = -1;

        readonly Dictionary<string, Func<UITableViewCell>> cellMakers = new Dictionary<string, Func<UITableViewCell>>();
        readonly Dictionary<NSIndexPath, UITableViewCell> shown = new Dictionary<NSIndexPath, UITableViewCell>();

        public UITableView()
        {
        }

        public UITableViewSource Source { get; set; }
        public nfloat RowHeight { get; set; } = 44;
        public nfloat EstimatedRowHeight { get; set; } = AutomaticDimension;
        public UIView TableFooterView { get; set; }
        public UIView BackgroundView { get; set; }
        public NSIndexPath IndexPathForSelectedRow { get; private set; }

        /// <summary>How many times ReloadData was called (the rows are asked for when the table is shown).</summary>
        public int ReloadCount { get; private set; }

        public void ReloadData()
        {
            ReloadCount++;
            shown.Clear();
        }

        public nint NumberOfSections() => Source?.NumberOfSections(this) ?? 0;

        public nint NumberOfRowsInSection(nint section) => Source?.RowsInSection(this, section) ?? 0;

        public void RegisterNibForCellReuse(UINib nib, string reuseIdentifier) =>
            cellMakers[reuseIdentifier] = () => nib.Instantiate(null, null).OfType<UITableViewCell>().FirstOrDefault()
                ?? throw new InvalidOperationException($"nib '{nib.Name}' registered for '{reuseIdentifier}' holds no tableViewCell.");

        public void RegisterNibForCellReuse(UINib nib, NSString reuseIdentifier) => RegisterNibForCellReuse(nib, reuseIdentifier?.ToString());

        internal void RegisterCellMaker(string reuseIdentifier, Func<UITableViewCell> maker) => cellMakers[reuseIdentifier] = maker;

        /// <summary>A new cell from the nib or class registered under the identifier, or null if none is.</summary>
        public UITableViewCell DequeueReusableCell(string identifier)
        {
            if (identifier == null || !cellMakers.TryGetValue(identifier, out var make))
            {
                return null;
            }
            // A fresh cell is built on every call, so this never hands back a cell that was used
            // before, while UIKit reuses cells that have scrolled out of view.
            var cell = make();
            cell.ReuseIdentifier = identifier;
            return cell;
        }

        public UITableViewCell DequeueReusableCell(string identifier, NSIndexPath indexPath) =>
            DequeueReusableCell(identifier) ?? throw new InvalidOperationException(
                $"unable to dequeue a cell with identifier '{identifier}': register a nib or a class for it first (RegisterNibForCellReuse).");

        public UITableViewCell DequeueReusableCell(NSString identifier, NSIndexPath indexPath) => DequeueReusableCell(identifier?.ToString(), indexPath);

        /// <summary>The cell shown for the row: the one from the last time the table was shown, else asked from the source now.</summary>
        public UITableViewCell CellAt(NSIndexPath indexPath)
        {
            if (indexPath == null || Source == null)
            {
                return null;
            }
            if (shown.TryGetValue(indexPath, out var cell))
            {
                return cell;
            }
            // This asks the source for any row that exists, even one that was never displayed,
            // while UIKit's cellForRowAtIndexPath gives null for rows that are not visible.
            bool exists = indexPath.Section < NumberOfSections() && indexPath.Row < NumberOfRowsInSection(indexPath.Section);
            return exists ? ShowCell(indexPath) : null;
        }

        /// <summary>Asks the source for the row's cell and shows it (WillDisplay, then the cell's LayoutSubviews).</summary>
        internal UITableViewCell ShowCell(NSIndexPath indexPath)
        {
            var cell = Source.GetCell(this, indexPath);
            if (cell != null)
            {
                shown[indexPath] = cell;
                cell.Selected = indexPath.Equals(IndexPathForSelectedRow);
                Source.WillDisplay(this, cell, indexPath);
                cell.LayoutSubviews();
            }
            return cell;
        }

        /// <summary>
        /// The animated and scrollPosition arguments are ignored here, while UIKit scrolls the
        /// selected row into view as scrollPosition asks.
        /// </summary>
        public void SelectRow(NSIndexPath indexPath, bool animated, UITableViewScrollPosition scrollPosition)
        {
            if (IndexPathForSelectedRow != null && shown.TryGetValue(IndexPathForSelectedRow, out var old))
            {
                old.Selected = false;
            }
            IndexPathForSelectedRow = indexPath;
            if (indexPath != null && shown.TryGetValue(indexPath, out var cell))
            {
                cell.Selected = true;
            }
        }

        public void DeselectRow(NSIndexPath indexPath, bool animated)
        {
            if (indexPath != null && shown.TryGetValue(indexPath, out var cell))
            {
                cell.Selected = false;
            }
            if (Equals(indexPath, IndexPathForSelectedRow))
            {
                IndexPathForSelectedRow = null;
            }
        }
    }

    public partial class UITableViewCell : UIView
    {
        UILabel textLabel;
        UILabel detailTextLabel;
        UIImageView imageView;

        public UITableViewCell()
        {
            AddSubview(ContentView);
        }

        public UITableViewCell(UITableViewCellStyle style, string reuseIdentifier)
        {
            Style = style;
            ReuseIdentifier = reuseIdentifier;
            AddSubview(ContentView);
        }

        public UITableViewCell(IntPtr handle) : base(handle)
        {
            AddSubview(ContentView);
        }

        public UITableViewCellStyle Style { get; }
        public string ReuseIdentifier { get; internal set; }
        public UIView ContentView { get; } = new UIView();
        public UIView BackgroundView { get; set; }
        public UIView SelectedBackgroundView { get; set; }
        public UITableViewCellSelectionStyle SelectionStyle { get; set; } = UITableViewCellSelectionStyle.Default;
        public bool Selected { get; set; }

        public UILabel TextLabel => textLabel ??= AddToContent(new UILabel());
        public UILabel DetailTextLabel => Style == UITableViewCellStyle.Default ? null : detailTextLabel ??= AddToContent(new UILabel());
        public UIImageView ImageView => imageView ??= AddToContent(new UIImageView());

        T AddToContent<T>(T view) where T : UIView
        {
            ContentView.AddSubview(view);
            return view;
        }
    }

    /// <summary>A nib file (Name.xib in the bundle), instantiated as many times as asked.</summary>
    public partial class UINib : NSObject
    {
        UINib(string name, NSBundle bundle)
        {
            Name = name;
            Bundle = bundle ?? NSBundle.MainBundle;
        }

        public static UINib FromName(string name, NSBundle bundle) => new UINib(name, bundle);

        public string Name { get; }
        public NSBundle Bundle { get; }

        /// <summary>Builds the nib's objects, connecting File's Owner outlets on the owner; returns the top-level objects.</summary>
        public NSObject[] Instantiate(NSObject ownerOrNil, NSDictionary optionsOrNil)
        {
            string path = Path.Combine(Bundle.BundlePath, Name + ".xib");
            if (!File.Exists(path))
            {
                throw new FileNotFoundException($"Could not load NIB in bundle: no '{Name}.xib' in {Bundle.BundlePath}", path);
            }
            return NibLoader.LoadNib(path, ownerOrNil);
        }
    }
}
