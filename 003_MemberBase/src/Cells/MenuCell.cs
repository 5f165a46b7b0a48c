/*
 * Menu row made of an image and a bold text label, filled from a Menu.Item. Every constructed
 * MenuCell is added to a static list. A tap first records the cell whose ClassId ends with "
 * Current" (matched ignoring case) as the previous selection. It then applies the tapped cell's
 * item style class to every registered cell. RestorePreviousState applies that same step to the
 * recorded cell, and does nothing if none was recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Platform.Forms.FSS.Renderers;
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using Brasalia.Core.Api.Models.Serialize.Announcement;
using Xamarin.Forms;

namespace Member.Base.Cells
{
    public class MenuCell : App.Platform.Forms.ViewCell
    {
        public const string ClassIdCurrentPostfix = " Current";

        /// <summary>
        /// Set on each tap, before the style change; stays null if no cell had a ClassId ending in
        /// " Current".
        /// </summary>
        protected static MenuCell PreviousSelectedCell;

        public Label TextLabel { get; set; }
        public Image Image { get; set; }

        /// <summary>
        /// Cells are added in the constructor, and this class never removes them.
        /// </summary>
        protected static List<MenuCell> AllMenuCells = new List<MenuCell>();

        public MenuCell() : base()
        {
            TextLabel = new Label { VerticalOptions = LayoutOptions.CenterAndExpand, FontAttributes = FontAttributes.Bold };
            Image = new Image { VerticalOptions = LayoutOptions.CenterAndExpand };

            View = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { Image, TextLabel } };
            AllMenuCells.Add(this);
        }

        public static void RestorePreviousState()
        {
            if (PreviousSelectedCell == null)
                return;
            SetSelectedCell(PreviousSelectedCell);
        }

        protected override void OnModelUpdated(object model)
        {
            TextLabel.Text = model.ToString();
            // Expects the model to be a Menu.Item. A null Image becomes "", which has no ".svg"
            // and so goes to the plain Image.Source branch.
            var image = (model as Member.Base.Pages.Menu.Item).Image ?? "";

            // Contains rather than EndsWith, so a name such as "icon.svg.png" also takes the SVG
            // path.
            if (image.Contains(".svg"))
            {
                Resolver.Resolve<ImageProperty<IIcon>>().Apply(Image, Aspect.Fill, image);
            }
            else
            {
                Image.Source = image;
            }
            View.SetStyleClass((model as Member.Base.Pages.Menu.Item).StyleClass);
        }

        protected override void OnTapped()
        {
            base.OnTapped();
            // The "?? false" treats a null ClassId as no match; FirstOrDefault returns null when
            // no cell matches.
            PreviousSelectedCell = AllMenuCells.FirstOrDefault(c =>
                c.ClassId?.EndsWith(ClassIdCurrentPostfix, StringComparison.OrdinalIgnoreCase) ?? false);
            SetSelectedCell(this);
        }

        protected static void SetSelectedCell(MenuCell selectedCell)
        {
            foreach (var cell in AllMenuCells)
            {
                // Every cell gets the same style class, taken from the selected cell's item; a
                // model that is not a Menu.Item gives null.
                cell.View.SetStyleClass((selectedCell.Model as Member.Base.Pages.Menu.Item)?.StyleClass);
            }
        }
    }
}
