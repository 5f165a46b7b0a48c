/*
 * Lists the packages and bundles of a single trainer on top of BaseServicePackagesPage. The
 * trainer is either supplied directly in Trainer or fetched by TrainerId in LoadPageAsync before
 * the base loading runs, so the page title and the request filters can use it. The bottom toolbar
 * offers locations and linked clients without reload callbacks. It also offers payment options
 * when the club's wallet is enabled.
 */
using App.Platform.Api;
using App.Platform.Forms.Pages;
using App.Platform.Forms;
using App.Platform.Ioc;
using App.Platform.Services.SettingsService;
using Member.Base.Api.Controllers.Users;
using Member.Base.Api.Models.ServicePackages.Index;
using Member.Base.Api.Models.Serialize.ServicePackage;
using Member.Base.Api.Models.QueryParams;
using Xamarin.Forms;
using System.Linq;
using System;
using App.Platform.Commands;
using Member.Base.Services;
using System.Threading.Tasks;
using App.Platform;
using Member.Base.Api.Models.Serialize.Trainer;
using Member.Base.Views.BottomToolbars;

namespace Member.Base.Pages.ServicePackage
{
    [Provides(typeof(TrainerServicePackagesPage))]
    public class TrainerServicePackagesPage : BaseServicePackagesPage
    {
        public Api.Models.Serialize.Trainer.Show Trainer { get; set; }
        /// <summary>
        /// Used only when Trainer was not supplied; LoadPageAsync fetches the trainer by this id.
        /// </summary>
        public long TrainerId { get; set; }

        protected override void SetupBottomBar()
        {
            // The toolbar is built and assigned before base.SetupBottomBar runs below.
            this.BottomToolbar = new RollersBottomToolbar()
                .WithLocations(true, null, null, null, false)
                .WithLinkedClients(null)
                .Build();

            if (RuntimeSettings.Session.CurrentClubSettings?.WalletSettings?.WalletEnabled == true)
            {
                (this.BottomToolbar as RollersBottomToolbar).WithValues(
                    valuesGetter: () => this.PaymentOptions.ToList(),
                    selectedGetter: () => this.PaymentOption,
                    nullValueAlias: null,
                    onUpdate: OnPaymentOptionChanged);
            }

			base.SetupBottomBar();
		}

        /// <summary>
        /// When the trainer was supplied with the page, the personal title is set immediately
        /// rather than after loading.
        /// </summary>
        protected override void OnIntentSet()
        {
            base.OnIntentSet();

            if (this.Trainer != null)
            {
                this.Title = String.Format(Localization.ServicePackagesPage.PersonalTitle, Trainer.FirstName);
            }
        }

        /// <summary>
        /// The trainer has to be known before base.LoadPageAsync, because the Prepare overrides
        /// read Trainer.Id when building the requests.
        /// </summary>
        protected override async Task LoadPageAsync()
        {
            if (this.Trainer == null)
            {
                // Fetched only once; later loads reuse the stored trainer, and the title is set
                // here for this case.
                this.Trainer = (await new TrainersController().ShowAsync(this.TrainerId)).Trainer;
                this.Title = String.Format(Localization.ServicePackagesPage.PersonalTitle, Trainer.FirstName);
            }

            await base.LoadPageAsync();
        }

        protected override Api.Models.ServicePackages.Index.Request PreparePackagesRequest()
        {
			var request = base.PreparePackagesRequest();

            // Packages are filtered by this trainer's id; it is null only if no trainer is
            // available.
            request.UnifiedFilters.TrainerId = this.Trainer?.Id;

            return request;
		}

        protected override Member.Base.Api.Models.Bundles.Index.Request PrepareBundlesRequest()
        {
            // Bundles use the same trainer filter as packages.
            var request = base.PrepareBundlesRequest();

            request.UnifiedFilters.TrainerId = this.Trainer?.Id;

            return request;
        }
    }
}
