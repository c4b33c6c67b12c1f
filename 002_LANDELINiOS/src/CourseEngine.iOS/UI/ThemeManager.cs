/*
 * Colours views by style name for the current theme and keeps a list of themed views so that a
 * theme switch can recolour them. Color reads AppGlobal.UseDarkTheme on every call, so the Style
 * helpers use whichever theme is in force at that moment. Each ThemableView adds itself to Themed
 * when it is constructed and holds its view only weakly. ThemeManager.Apply first drops the
 * entries whose view is gone, then recolours the rest.
 */
using System;
using System.Collections.Generic;
using CourseEngine.Core;
using UIKit;

namespace CourseEngine.iOS.UI
{
    /// <summary>
    /// Colours the screens' views by their style names, light or dark as AppGlobal.UseDarkTheme says
    /// </summary>
    public static class ThemeManager
    {
        static readonly List<ThemableView> Themed = new List<ThemableView>();

        /// <summary>
        /// Unknown names, such as the "view" used for the navigation bar, fall to the default
        /// background: black in dark, (242, 242, 247) in light. The two button styles keep the same
        /// colour in both themes, while "layWhite" turns (44, 44, 46) in dark.
        /// </summary>
        static UIColor Color(string style)
        {
            bool dark = AppGlobal.UseDarkTheme;
            switch (style)
            {
                case "btnPrimary": return UIColor.FromRGB(0, 122, 255);
                case "btnDanger": return UIColor.FromRGB(220, 53, 69);
                case "layWhite": return dark ? UIColor.FromRGB(44, 44, 46) : UIColor.White;
                case "textPrimarySmall":
                case "textGroupTitle": return dark ? UIColor.White : UIColor.Black;
                default: return dark ? UIColor.Black : UIColor.FromRGB(242, 242, 247);
            }
        }

        public static void StyleNavigationBar(UINavigationController navigationController)
        {
            if (navigationController != null)
                navigationController.NavigationBar.BackgroundColor = Color("view");
        }

        public static void StyleSubview(UIView view, string style)
        {
            view.BackgroundColor = Color(style);
        }

        public static void StyleTextView(UILabel label, string style)
        {
            label.TextColor = Color(style);
        }

        /// <summary>
        /// Colours every themed view again (after the theme changed)
        /// </summary>
        public static void Apply()
        {
            // Pruning first keeps the list from growing with every freed screen; a dead entry's
            // own Apply would only return early anyway.
            Themed.RemoveAll(view => !view.Alive);
            foreach (var view in Themed)
                view.Apply();
        }

        /// <summary>
        /// A view with its style, and the styles of its labels by their kinds, coloured now and on each Apply
        /// while its screen keeps it
        /// </summary>
        public class ThemableView
        {
            readonly WeakReference<UIView> _view;
            string _style;

            public ThemableView(UIView view)
            {
                _view = new WeakReference<UIView>(view);
                Themed.Add(this);
            }

            internal bool Alive => _view.TryGetTarget(out _);

            public string Style
            {
                get => _style;
                // The setter recolours at once, but only this view. A later change to
                // SubviewStyles waits for the next Style assignment or ThemeManager.Apply.
                set { _style = value; Apply(); }
            }

            public Dictionary<string, string> SubviewStyles { get; set; }

            internal void Apply()
            {
                if (!_view.TryGetTarget(out var view))
                    return;
                if (_style != null)
                    StyleSubview(view, _style);
                // Only the "LabelText" key is read, and only direct subviews that are UILabels get
                // its colour; labels nested deeper keep theirs.
                if (SubviewStyles != null && SubviewStyles.TryGetValue("LabelText", out var text))
                    foreach (var label in view.Subviews)
                        if (label is UILabel l)
                            StyleTextView(l, text);
            }
        }
    }
}
