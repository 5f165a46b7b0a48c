/*
 * Base tile for these cells: an AbsoluteLayout holding a background image, a title, a corner image
 * and a star button inside a loading layout. The constructor calls the virtual SetupUI, so
 * subclass overrides run before their own constructor bodies. Those overrides must call
 * base.SetupUI first to get these views. Children are added only when the first non-negative size
 * arrives. AddChildrenAndLayout then places them in fixed rectangles computed from that size.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

using App.Platform.Ioc;
using App.Platform.Services.SettingsService;
using App.Platform.Models;
using App.Platform.Forms.Controls;

using Brasalia.Core.Api.Models.Serialize.Club;

namespace Member.Base.Views
{
    public class EscapeCell : AbsoluteLayout
    {
        public Image BackgroundImage { get; set; }
        public EscapeTitleLabel TitleLabel { get; set; }
        public Image CornerImage { get; set; }
        public Button StarButton { get; set; }
        public LoadingStackLayout LoadingLayout { get; set; }

        public virtual bool BackgroundImagePadding { get { return false; } }

        public EscapeCell() : base()
        {
            SetupUI();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Negative sizes are skipped so that no rectangle is built from them.
            if (width < 0 || height < 0)
            {
                return;
            }

            // Children are added only once, so later size changes do not recompute their
            // rectangles.
            if (Children.Count == 0)
                AddChildrenAndLayout(width, height);

            base.OnSizeAllocated(width, height);
        }

        /// <summary>
        /// Keeps the adds made inside OnSizeAllocated from requesting a new layout of this cell.
        /// </summary>
        protected override bool ShouldInvalidateOnChildAdded(View child)
        {
            return false;
        }

        protected virtual void AddChildrenAndLayout(double width, double height)
        {
            Children.Add(BackgroundImage,
                new Rectangle(BackgroundImagePadding ? 1 : 0, BackgroundImagePadding ? 1 : 0,
                    width - (BackgroundImagePadding ? 2 : 0), height - (BackgroundImagePadding ? 2 : 0)));

            // For a 150-tall tile the title spans y 90 to 140, leaving 10 below it.
            Children.Add(TitleLabel, new Rectangle(0, height - 60, width, 50));

            Children.Add(CornerImage, new Rectangle((width - 20), 0, 21, 21));
            Children.Add(LoadingLayout, new Rectangle((width - 43), 0, 43, 43));
        }

        protected virtual void SetupUI()
        {
            IsClippedToBounds = true;

            var currentClubSettings = Resolver.Resolve<IRuntimeSettingsService>().Session.CurrentClubSettings;
            // When the club settings are null, the ?. operator gives a null source.
            BackgroundImage = new Image { ClassId = "Background", Source = currentClubSettings?.ClientDefaultCoverWallUrl,
                Aspect = Aspect.AspectFill };
            TitleLabel = new EscapeTitleLabel();
            CornerImage = new Image { StyleClass = new string[] { "EscapeCellImageCornerImage" }, ClassId = "CornerImage" };

            StarButton = new Button
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Command = new Command(StarButtonClick)
            };

            // StarButtonClick does nothing here; subclasses override it to act on the tap.
            LoadingLayout = new LoadingStackLayout { Children = { StarButton } };
        }

        protected virtual void StarButtonClick()
        {
        }
    }
}
