/*
 * Lists packages and bundles on top of BaseServicePackagesPage, narrowed by an optional trainer
 * and an optional default service id. SetupBottomBar builds a toolbar with location, trainer and
 * linked-client filters, each of which calls ReloadContent. Choosing a trainer in
 * TrainerFilterPage stores it in Trainer before reloading. A payment-option selector is added only
 * when the club's wallet is enabled. The two Prepare overrides add these filters to the requests
 * built by the base class.
 */
using App.Platform.Api.Controllers;
using App.Platform.Api;
using App.Platform.Forms.Pages;
using App.Platform.Forms;
using App.Platform.Ioc;
using App.Platform.Services.SettingsService;
using App.Platform.Utils;
using Member.Base.Api.Controllers.Services;
using Member.Base.Api.Models.ServicePackages.Index;
using Member.Base.Api.Models.Serialize.ServicePackage;
using Member.Base.Api.Models;
using Xamarin.Forms;
using System.Linq;
using App.Platform.Forms.Controls;
using System;
using App.Platform.Commands;
using Member.Base.Services;
using App.Platform;
using Member.Base.Api.Models.Bundles.Index;
using Member.Base.Views.BottomToolbars;
using Member.Base.Pages.Trainers;

namespace Member.Base.Pages.ServicePackage
{
    [Provides(typeof(ServicePackagesPage))]
    public class ServicePackagesPage : BaseServicePackagesPage
    {
        /// <summary>
        /// Sent as the CreditServiceIds filter through RequestHelper.NullOrArray.
        /// </summary>
        public long? DefaultServiceId { get; set; }
        public Api.Models.Serialize.Trainer.Index Trainer { get; set; }
        
        protected override void SetupBottomBar()
        {
            // The toolbar must be assigned before base.SetupBottomBar runs below.
            this.BottomToolbar = new RollersBottomToolbar()
                .WithLocations(false, ReloadContent, null, null, false)
                .WithTrainers(
                    command: new AsyncCommand(async () =>
                    {
                        await this.NavigationService.NavigateToAsync<TrainerFilterPage>(
                            lambda: page => page.Callback = trainer =>
                            {
                                // The trainer is stored before ReloadContent, because
                                // PreparePackagesRequest reads it when building the new request.
                                this.Trainer = trainer;
                                ReloadContent();
                            }
                        );
                    }),
                    getTrainer: () => this.Trainer
                    )
                .WithLinkedClients(ReloadContent);

            // The comparison with true treats missing club or wallet settings as a disabled
            // wallet, so no payment selector is shown.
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

        protected override Api.Models.ServicePackages.Index.Request PreparePackagesRequest()
        {
			var request = base.PreparePackagesRequest();

			// The same trainer id filters by payee and by trainer. With no trainer chosen, both
			// filters are null.
			request.UnifiedFilters.TrainerAsPayeeId = this.Trainer?.Id;
            request.UnifiedFilters.TrainerId = this.Trainer?.Id;
            request.UnifiedFilters.CreditServiceIds = RequestHelper.NullOrArray(this.DefaultServiceId);

            return request;
		}

        protected override Member.Base.Api.Models.Bundles.Index.Request PrepareBundlesRequest()
        {
            // Bundles are filtered by trainer only; the payee and service filters apply only to
            // packages.
            var request = base.PrepareBundlesRequest();

            request.UnifiedFilters.TrainerId = this.Trainer?.Id;

            return request;
        }
    }
}
