/*
 * Builds a 64-unit-high navigation header as a three-column grid, with 64-wide side columns around
 * a star-sized middle. A back image and a menu image share the left column and stay hidden until
 * UpdateIcon picks one, based on the current MainPage and its navigation stacks. The title sits in
 * the middle column, and the right-hand stack of toolbar views starts there too. Tapping back
 * calls the supplied action with true, and tapping menu toggles the flyout when MainPage is a
 * FlyoutPage.
 */
using System;
using System.Collections.Generic;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Helpers;
using Xamarin.Forms;

namespace App.Platform.Forms
{
    public class BrasaliaNavigationBar : Grid
    {
        private TintImage _backButton;
        private TintImage _menuButton;
		private Label _titleLabel;
		private StackLayout _rightView;

        public string Title
        {
            get => _titleLabel.Text;
            set => _titleLabel.Text = value;
        }

        /// <summary>
        /// Exposes the right stack's live children, so adding to this list places views directly in
        /// the bar.
        /// </summary>
        public IList<View> ToolbarElements => _rightView.Children;

        public BrasaliaNavigationBar(Action<bool> backAction)
        {
            HeightRequest = 64;
            ColumnSpacing = 0;

            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = 64 },
                new ColumnDefinition { Width = GridLength.Star},
                new ColumnDefinition { Width = 64 }
            };

            _backButton = new TintImage() { IsVisible = false };
            NavigableElementHelper.SetStyleClass(_backButton, "BrasaliaNavigationBarBack");
            _backButton.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // The null-conditional call lets backAction be null, and the tap then does
                    // nothing.
                    backAction?.Invoke(true);
                })
            });

            _menuButton = new TintImage() { IsVisible = false };
            NavigableElementHelper.SetStyleClass(_menuButton, "BrasaliaNavigationBarMenu");
            _menuButton.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(MenuClickedHandler)
            });

            _titleLabel = new Label();
            NavigableElementHelper.SetStyleClass(_titleLabel, "BrasaliaNavigationBarTitle");

            _rightView = new StackLayout();
            NavigableElementHelper.SetStyleClass(_rightView, "BrasaliaNavigationBarRightView");

            // Both buttons land in column 0, row 0, on top of each other; every branch of
            // UpdateIcon that changes them leaves at most one visible.
            Children.Add(_backButton);
            Children.Add(_menuButton);
            Children.Add(_titleLabel, 1, 0);
            // The right view shares column 1 with the title and, with the span below, covers
            // columns 1 and 2, so toolbar views can overlay the title area.
            Children.Add(_rightView, 1, 0);

            Grid.SetColumnSpan(_rightView, 2);
        }

        public void UpdateIcon(NavigationBarLeftButton leftButton = NavigationBarLeftButton.None)
        {
            switch (leftButton)
            {
                case NavigationBarLeftButton.None:
                {
                    _menuButton.IsVisible = false;
                    _backButton.IsVisible = false;
                    break;
                }
                default:
                {
                    var rootPage = Application.Instanse.MainPage;

                    if (rootPage is NavigationPage navigationPage)
                    {
                        // Back shows when anything can be popped: one page pushed on the root
                        // gives a stack count of 2, or any modal page is open. In this branch the
                        // menu is always hidden, whatever leftButton asked for.
                        var isBackVisible = navigationPage.Navigation.NavigationStack.Count > 1 ||
                                            navigationPage.Navigation.ModalStack.Count > 0;

                        _menuButton.IsVisible = false;
                        _backButton.IsVisible = isBackVisible;
                    }
                    else
                    {
                        // Menu is honoured only when MainPage is not a NavigationPage.
                        if (leftButton == NavigationBarLeftButton.Menu)
                        {
                            _backButton.IsVisible = false;
                            _menuButton.IsVisible = true;
                        }

                        else if( rootPage is FlyoutPage flyoutPage)
                        { 
                            // Other values land here. With a flyout whose Detail is a
                            // NavigationPage, back replaces menu once the detail stack can be
                            // popped; any other MainPage or Detail leaves both visibilities as
                            // they were.
                            if (flyoutPage.Detail is NavigationPage detailedNavigationPage)
                            {
                                if (detailedNavigationPage.Navigation.NavigationStack.Count > 1 ||
                                    detailedNavigationPage.Navigation.ModalStack.Count > 0)
                                {
                                    _backButton.IsVisible = true;
                                    _menuButton.IsVisible = false;
                                }
                                else
                                {
                                    _backButton.IsVisible = false;
                                    _menuButton.IsVisible = true;
                                }
                            }
                        }

                        
                    }
                    break;
                }
            }
        }

        public void UpdateStyle(bool isActive = false)
        {
            if (isActive)
            {
                NavigableElementHelper.AddStyleClass(_menuButton, "BrasaliaNavigationBarMenuActive");
            }
            else
            {
                NavigableElementHelper.DeleteStyleClass(_menuButton, "BrasaliaNavigationBarMenuActive");
            }
        }

        #region Action handlers
        private void MenuClickedHandler()
        {
            if (Application.Instanse.MainPage is FlyoutPage)
            {
                var rootPage = (FlyoutPage)Application.Instanse.MainPage;
                // Each tap flips the flyout open or closed; with any other MainPage the tap is
                // ignored.
                rootPage.IsPresented = !rootPage.IsPresented;
            }
        }
        #endregion
    }
}
