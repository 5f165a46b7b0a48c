/*
 * Commitment page that lists visible clubs sorted by name and lets the user pick one as their home
 * club. LoadPageAsync fills the list from the locations API. Selecting a row fetches the current
 * profile, sets its home location to the club's RealId, sends the update, and then completes the
 * page result with whether the update succeeded. The _selectedClub field lets only one selection
 * be processed at a time, and it is cleared afterwards so a failed attempt can be retried.
 */
namespace App.Platform.Forms.Pages.Commitment
{
    using System;
    using System.Collections;
    using Api.Controllers.Clubs;
    using Api.Controllers.Users;
    using Xamarin.Forms;
    using App.Platform.Ioc;
    using Location = Brasalia.Core.Api.Models.Serialize.Location;
    using App.Platform.Forms.Helpers;
    using Pages;

    [Provides(typeof(SelectHomeClubCommitmentPage))]
    public class SelectHomeClubCommitmentPage : BaseCommitmentPage
    {
        private ListView _clubList;
        
        protected override void SetupLayout()
        {
            base.SetupLayout();

            _clubList = new Controls.ListView
            {
                VerticalOptions = LayoutOptions.Fill,
                ItemTemplate = new DataTemplate(() =>
                {
                    var label = new Label
                    {
                        StyleClass = new[] { "ViewCellStackLayoutLabel" },
                    };
                    // Each row binds to the Name of a Location.Index item, which is the type the
                    // selection handler casts to.
                    label.SetBinding(Label.TextProperty, nameof(Location.Index.Name));

                    return new ViewCell
                    {
                        View = new StackLayout
                        {
                            StyleClass = new[] { "ViewCellStackLayout" },
                            Children =
                            {
                                label,
                            }
                        }
                    };
                })
            };
            _clubList.ItemSelected += async (sender, e) => await OnItemSelected(e);

            Content = new StackLayout
            {
                Children =
                {
                    LogoImage,
                    new Label
                    {
                        StyleClass = new[] { "StackLayoutLabel" },
                    },
                    _clubList,
                }
            };

            ReloadContent();
        }

        protected override async System.Threading.Tasks.Task LoadPageAsync()
        {
            await base.LoadPageAsync();

            var getClubsResponse = await new LocationsController().IndexAsync(new Brasalia.Core.Api.Models.Locations.Index.Request
            {
                UnifiedSorting = new Brasalia.Core.Api.Models.Locations.Index.Request.UnifiedSortingHash
                {
                    Name = true,
                },
                UnifiedFilters = new Brasalia.Core.Api.Models.Locations.Index.Request.UnifiedFiltersHash
                {
                    Hidden = false,
                }
            });

            // On failure the alert is shown and ItemsSource is left as it was, which is unset on
            // the first load.
            if (!getClubsResponse.IsSuccessStatusCode)
            {
                await DisplayAlert(Localization.CommitmentPage.Error, GlobalConfig.ToUpperPopUpIfConfigured(Localization.CommitmentPage.UnknownError), Localization.CommitmentPage.Ok);
                return;
            }

            // Rows are Location.Index objects, as the item template and OnItemSelected expect.
            _clubList.ItemsSource = (IEnumerable)getClubsResponse.Locations;
        }

        private object _selectedClub;

        private async System.Threading.Tasks.Task OnItemSelected(SelectedItemChangedEventArgs e)
        {
            // Once the page result has been completed, further taps are ignored.
            if (ResultTcs.Task.IsCompleted)
                return;

            // A null SelectedItem comes from clearing the selection below, which raises
            // ItemSelected again; a non-null _selectedClub means an earlier selection is still
            // being processed.
            if (e.SelectedItem == null || _selectedClub != null)
                return;
            
            try
            {
                _selectedClub = e.SelectedItem;
                // Clears the highlight so the same club can be tapped again; the null event this
                // raises is dropped by the check above.
                _clubList.SelectedItem = null;

                var getUserResponse = await new ProfileController().ShowAsync();

                var user = getUserResponse.User;
                // The whole fetched user is sent back, with only HomeLocationId changed.
                user.HomeLocationId = ((Location.Index) _selectedClub).RealId;

                var updateUserResponse = await new ProfileController().UpdateAsync(new Brasalia.Core.Api.Models.Profile.Update.Request
                {
                    User = user
                });

                // An unsuccessful status still completes the page, with false, and shows no alert.
                SetForResult(updateUserResponse.IsSuccessStatusCode, false);
            } 
            catch (Exception)
            {
                // Any exception shows the alert and leaves the result pending, so the user can
                // pick again.
                await DisplayAlert(Localization.CommitmentPage.Error, GlobalConfig.ToUpperPopUpIfConfigured(Localization.CommitmentPage.UnknownError), Localization.CommitmentPage.Ok);
            }
            finally
            {
                // Reset on every path so the next selection is accepted.
                _selectedClub = null;
            }
        }
    }
}
