/*
 * Shows one directory club's details from ClubDirectoryIntent.SelectedClub: an image carousel on
 * top, then a scrolling column with the description, address, phone, opening hours and a timetable
 * button. SetupControls builds the controls, SetupLayout arranges them and OnIntentSet fills them,
 * so the controls must exist before the intent is set. Tapping the phone or address goes through
 * HandleLink to the dialer, mail or browser. The toolbar button offers the location in Google Maps
 * inside a web view, and the timetable button opens either a PDF preview or the club schedule.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using App.Platform.Api;
using App.Platform.Forms.Helpers;
using App.Platform.Forms.Pages;
using App.Platform.Forms.Pages.Documents;
using App.Platform.Ioc;
using App.Platform.Services.LauncherService;
using App.Platform.Services.SettingsService;
using Member.Base.Api.Models.Serialize.Directory;
using Member.Base.Pages.Schedule;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Member.Base.Pages.Club
{
	[Provides(typeof(DirectoryClubDetails))]
	public class DirectoryClubDetails : AsyncContentPageWithIntent<ClubDirectoryIntent>
	{
		public Label AnyLabel { get; } = new Label
		{
			ClassId = "ProgressiveBold",
		};
		
		public Button ViewTimeTableButton { get; set; }
		public CarouselView Carousel { get; set; }
		public IndicatorView CarouselIndicatorView { get; set; }

		public Label DescriptionLabel { get; set; }
		public Label AddressLabel { get; set; }
		public Label TelephoneLabel { get; set; }
		public Label OpeningHoursLabel { get; set; }
		public Label OpeningHoursTitle { get; set; }

		protected override void SetupToolbar()
		{
			base.SetupToolbar();

			// The location button has no text; its look comes from the style class, and tapping it
			// opens the maps sheet.
			ToolbarElements.Add(
				new Button()
				{
					VerticalOptions = LayoutOptions.CenterAndExpand,
					StyleClass = new[] { "DirectoryClubDetailsLocationElement" },
					Command = new Command(OnLocationClicked),
				}
			);
		}

		protected override void SetupControls()
		{
			base.SetupControls();

			ViewTimeTableButton = new Button()
			{
				StyleClass = new[] { "ProgressiveBottomLayoutButton" },
				Text = Localization.ClubDirectory.ViewTimeTable,
				Command = new Command(OnViewTimeTableClicked),
			};

			CarouselIndicatorView = new IndicatorView();
			CarouselIndicatorView.SetStyleClass("IndicatorView");
			// Each carousel item is an image URL string; binding to "." makes the string itself
			// the image source.
			Carousel = new CarouselView()
			{
				ItemTemplate = new DataTemplate(() =>
				{
					var p = new Image()
					{
						Aspect = Aspect.AspectFill,
					};

					p.SetBinding(Image.SourceProperty, ".");

					return p;
				}),
				HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
				IndicatorView = CarouselIndicatorView,
			};

			DescriptionLabel = new Label();

			AddressLabel = new Label();
			AddressLabel.SetStyleClass("DirectoryClubDetailsLabelCenter");
			AddressLabel.GestureRecognizers.Add(new TapGestureRecognizer
			{
				Command = new Command(AddressClicked),
			});

			TelephoneLabel = new Label();
			TelephoneLabel.SetStyleClass("DirectoryClubDetailsLabelCenter");
			TelephoneLabel.GestureRecognizers.Add(new TapGestureRecognizer
			{
				Command = new Command(PhoneClicked),
			});

			OpeningHoursLabel = new Label();
			OpeningHoursLabel.SetStyleClass("DirectoryClubDetailsLabelCenter");

			OpeningHoursTitle = new Label
			{
				StyleClass = new[] { "DirectoryClubDetailsLabelTitleLabel" },
				ClassId = "Center TitleLabel",
				Text = Localization.ClubDirectory.OpeningHoursLabel,
			};
		}

		protected override void SetupLayout()
		{
			Content = new Grid
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				RowDefinitions = new RowDefinitionCollection
				{
					new RowDefinition {Height = (Application.Current.MainPage.Width / 16) * 9 },
					new RowDefinition {Height = GridLength.Star },
				},
				Children =
				{
					{
						new Grid
						{
							Children =
							{
								Carousel,
								CarouselIndicatorView,
							},
						},
						0, 0
					},
					
					{
						new ScrollView
						{
							ClassId = "Scroller",
							Content = new StackLayout
							{
								StyleClass = new [] {"DirectoryClubDetailsLabelsLayout"},
								ClassId = "LabelsLayout",
								Children =
								{
									DescriptionLabel,
									
									new ContentView
									{
										StyleClass = new[] {"Separator"},
										ClassId = "Separator",
									},
									
									new Label
									{
										StyleClass = new[] {"DirectoryClubDetailsLabelTitleLabel"},
										ClassId = "Center TitleLabel",
										Text = Localization.ClubDirectory.AddressLabel,
									},
									
									AddressLabel,
									
									new Label
									{
										StyleClass = new[] {"DirectoryClubDetailsLabelTitleLabel"},
										ClassId = "Center TitleLabel",
										Text = Localization.ClubDirectory.TelephoneLabel,
									},

									TelephoneLabel,
									OpeningHoursTitle,
									OpeningHoursLabel, 

									new StackLayout
									{
										StyleClass = new [] {"ProgressiveBottomStackLayout"},
										ClassId = "ProgressiveBottomLayout",
										Children =
										{
											ViewTimeTableButton,
										},
									},
								},
							},
						},
						0, 1
					},
				},
			};
		}

		protected override void OnIntentSet()
		{
			base.OnIntentSet();

			Title = Intent.SelectedClub.Title;
			
			// With no cover images the single ImageUrl is shown instead, wrapped in a one-element
			// array so the carousel still gets a list.
			if(Intent.SelectedClub.CoverImageUrls.Any())
			{
				Carousel.ItemsSource = Intent.SelectedClub.CoverImageUrls;
			}
			else
			{
				Carousel.ItemsSource = new string[]{ Intent.SelectedClub.ImageUrl };
			}
			
			// LinkToPdfEnabled is nullable and null counts as false; the button is hidden only
			// when neither the PDF nor the schedule link is enabled.
			if (!Intent.SelectedClub.LinkToPdfEnabled.GetValueOrDefault() && !Intent.SelectedClub.LinkToScheduleEnabled)
			{
				ViewTimeTableButton.IsVisible = false;
			}

			DescriptionLabel.Text = Intent.SelectedClub.Description;

			AddressLabel.Text = Intent.SelectedClub.Address;

			TelephoneLabel.Text = Intent.SelectedClub.PhoneNo;

			// Cleared first because the loop below appends to the current text.
			OpeningHoursLabel.Text = string.Empty;

			// Each entry becomes "Title start-end" followed by a newline.
			foreach (Member.Base.Api.Models.Serialize.DirectoryOpeningHours.Index oh in Intent.SelectedClub.OpeningHours)
			{
				OpeningHoursLabel.Text += $"{oh.Title} {oh.StartTime}-{oh.EndTime}\n";
			}

			// Drops the newline after the last entry, so two entries come out as two lines with no
			// blank line after them; with no entries both the hours text and its title are hidden.
			if (!string.IsNullOrEmpty(OpeningHoursLabel.Text))
			{
				OpeningHoursLabel.Text = OpeningHoursLabel.Text?.Substring(0, OpeningHoursLabel.Text.Length - 1);

				OpeningHoursLabel.IsVisible = true;
				OpeningHoursTitle.IsVisible = true;
			}
			else
			{
				OpeningHoursLabel.IsVisible = false;
				OpeningHoursTitle.IsVisible = false;
			}

			// Looping is turned on only with more than one cover image, so the single fallback
			// image never loops.
			Carousel.Loop = Intent.SelectedClub.CoverImageUrls.Count > 1;
		}

		void OnLocationClicked()
		{
			OnMapsClicked();
		}

		/// <summary>
		/// Offers one Google Maps option in an action sheet; cancelling returns the cancel text,
		/// which matches nothing, so nothing opens.
		/// </summary>
		protected virtual async void OnMapsClicked()
		{
			var action = await DisplayActionSheet(null, Localization.Cancel, null, Localization.ClubDirectory.OpenInGoogleMaps);

			if (action == Localization.ClubDirectory.OpenInGoogleMaps)
			{
				// Invariant formatting keeps the decimal point in the coordinates a dot under any
				// device culture; the 17z part sets the map zoom.
				var url = FormattableString.Invariant($"https://www.google.com/maps/@{Intent.SelectedClub.Lat},{Intent.SelectedClub.Lng},17z");
				
				// If either coordinate is missing, the URL falls back to a place search on the
				// club address.
				if (!Intent.SelectedClub.Lng.HasValue || !Intent.SelectedClub.Lat.HasValue)
				{
					url = "https://www.google.com/maps/place/" + Intent.SelectedClub.Address;
				}

				await Navigation.PushWithActionAsync(new App.Platform.Forms.Pages.ContentPage
				{
					Title = Intent.SelectedClub.Title,
					Content = new WebView { Source = url },
				});
			}
		}

		async void OnViewTimeTableClicked()
		{
			// A PDF timetable takes precedence when both links are enabled; the early return keeps
			// the schedule branch from also running.
			if (Intent.SelectedClub.LinkToPdfEnabled.GetValueOrDefault())
			{
				await NavigationService.NavigateToAsync<PreviewPageIntent, App.Platform.Forms.Pages.Documents.PreviewPage>(new PreviewPageIntent
				{
					Title = Intent.SelectedClub.Title,
					Url = Intent.SelectedClub.SchedulePdfUrl,
				});

				return;
			}

			if(Intent.SelectedClub.LinkToScheduleEnabled)
			{
				Resolver.Resolve<IRuntimeSettingsService>().ServiceCategories.Current = Intent.SelectedClub.ServiceCategory;

				// Picks the runtime location whose RealId equals the club's LocationId; if the
				// list is null or nothing matches, the current location is kept.
				Resolver.Resolve<IRuntimeSettingsService>().Locations.Current = Resolver.Resolve<IRuntimeSettingsService>().Locations.All?.FirstOrDefault(x => x.RealId == Intent.SelectedClub.LocationId) ?? Resolver.Resolve<IRuntimeSettingsService>().Locations.Current;

				// Set before navigating so ClubSchedulePage sees it when it opens; DefaultLocation
				// carries the location to a schedule page that keeps its own location filter.
				ClubSchedulePage.PreserveLocation = true;

				await NavigationService.NavigateToAsync<ClubSchedulePage>(page => page.DefaultLocation = RequestHelper.NullOrArray(Resolver.Resolve<IRuntimeSettingsService>().Locations.Current?.Id));
			}
		}

		void PhoneClicked()
		{
			// Strips spaces and parentheses, so "+1 (555) 010" becomes "+1555010", which
			// HandleLink then sends to the dialer.
			var phoneNumber = Intent.SelectedClub?.PhoneNo?.Replace(" ", "").Replace("(", "").Replace(")", "");

			HandleLink(phoneNumber);
		}

		void AddressClicked()
		{
			var address = Intent.SelectedClub?.Address;

			HandleLink(address);
		}

		/// <summary>
		/// Classifies the text by its shape, in this order: digits and phone punctuation only dial,
		/// an @ composes mail, a leading www opens over HTTPS, and an absolute URI opens as is.
		/// Anything else, such as a plain street address, opens nothing. Null or empty text returns
		/// before the regex, which would otherwise match an empty string.
		/// </summary>
		void HandleLink(string link)
		{
			if (string.IsNullOrEmpty(link))
			{
				return;
			}

			try
			{
				if (Regex.IsMatch(link, @"^([0-9\(\)\/\+ \-]*)$"))
				{
					Resolver.Resolve<ILauncherService>().TryOpenAsync("tel://" + link);
				}
				else if (link.Contains('@'))
				{
					Email.ComposeAsync(new EmailMessage { To = new System.Collections.Generic.List<string> { link } });
				}
				else if (link.StartsWith("www"))
				{
					Browser.OpenAsync("https://" + link);
				}
				else if (Uri.IsWellFormedUriString(link, UriKind.Absolute))
				{
					Browser.OpenAsync(link);
				}
			}
			catch (FeatureNotSupportedException)
			{
				// Feature is not supported on the device
			}
		}
	}
}
