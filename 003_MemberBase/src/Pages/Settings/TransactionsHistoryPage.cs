/*
 * Lists the user's money transactions from the past year under date headers, and opens a receipt
 * preview when a transaction with a receipt is tapped. LoadPageAsync fetches into Data using
 * PrepareRequest. OnPageLoaded flattens Data into one list that mixes header strings with
 * ElementViewModel items, and TemplateSelector chooses a template for each item by its type.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Member.Base.Api.Controllers;
using Member.Base.Api.Models.Serialize;
using Member.Base.Api.Models.Serialize.PaymentTransaction;
using Member.Base.Api.Models.Serialize.Wallet;
using Member.Base.Api.Models.Transactions.Money;
using Member.Base.Cells.CollectionCells;
using Xamarin.Essentials;
using Xamarin.Forms;
using App.Platform.Forms.Pages;
using App.Platform.Forms.Pages.Documents;
using App.Platform.Ioc;
using App.Platform.Utils;
using App.Platform.ViewModels;
using Brasalia.Core.Api;
using Newtonsoft.Json;

namespace Member.Base.Pages.Settings
{
	[Provides(typeof(TransactionsHistoryPage))]
	public class TransactionsHistoryPage : AsyncBaseListViewPageWithIntent<EmptyIntent, CollectionTransactionItem>
	{
		protected override bool UseCollectionView => true;

		public TransactionsHistoryPage()
		{
		}

		/// <summary>
		/// Starts empty, so a failed request leaves no transactions to list.
		/// </summary>
		protected List<Money> Data = new List<Money>();

		protected override void SetupControls()
		{
			base.SetupControls();

			Title = Localization.TransactionsHistoryPage.Title;
			CollectionList.ItemTemplate = new TemplateSelector(new DataTemplate(Resolver.Resolve<CollectionTransactionItem>));
		}

		protected override async Task LoadPageAsync()
        {
			var request = PrepareRequest();
			var response = await new TransactionsController().MoneyAsync(request);
			if (response.IsSuccessStatusCode)
			{
				Data = response.Data;
			}
			else
			{
				OnPageFailed();
			}
		}

		protected override void OnPageLoaded()
		{
			base.OnPageLoaded();
			
			// A header string is inserted whenever the formatted PaidAt differs from the previous
			// one, so headers group only adjacent transactions: headers A, A, B give A, t1, t2, B,
			// t3. A null PaidAt gives a null header, which is skipped while compared is still
			// null.
			string compared = null;
			var transactionWithHeader = new List<object>();
			foreach (var transaction in Data)
			{
				string currentHeader = transaction.PaidAt?.ToString(Localization.SchedulePage.HeaderFormat,
					Localization.Culture);

				if (currentHeader != compared)
				{
					transactionWithHeader.Add(currentHeader);
					compared = currentHeader;
				}
				transactionWithHeader.Add(new ElementViewModel(transaction));
			}

			ItemsSource = transactionWithHeader;
		}

		/// <summary>
		/// Asks for the first 100 non-income transactions from midnight one year ago to midnight
		/// today; the method is virtual so a subclass can change the window.
		/// </summary>
		protected virtual Request PrepareRequest()
		{
			var request = new Request
			{
				Limit = new Request.LimitHash
				{
					Start = 0,
					Count = 100
				},
				UnifiedFilters = new Request.UnifiedFiltersHash
				{
					Since = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day).AddYears(-1),
					Till = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day),
					Income = false
				}
			};

			return request;
		}

		protected override async Task OnItemTapped(object item)
		{
			var vm = ViewModelHelper.GetModelFromObject<Money>(item);
			// Opens the preview only when the tapped item yields a Money with a receipt URL.
			if (vm?.ReceiptUrl != null)
				await NavigationService.NavigateToAsync<PreviewPageIntent, PreviewPage>(
					new PreviewPageIntent
					{
						Title = Localization.TransactionsHistoryPage.ReceiptTitle,
						Url = vm.ReceiptUrl
					}, true);
		}

		/// <summary>
		/// Header strings get the text header template with a height of 25; every other item,
		/// including the ElementViewModel wrappers, gets the transaction template.
		/// </summary>
		class TemplateSelector : DataTemplateSelector
		{
			DataTemplate TransactionTemplate { get; }
			DataTemplate HeaderTemplate { get; } = new DataTemplate(() => new Headers.CollectionTextHeader
			{
				HeightRequest = 25
			});

			public TemplateSelector(DataTemplate transactionTemplate)
			{
				TransactionTemplate = transactionTemplate;
			}

			protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
			{
				if (item is string)
					return HeaderTemplate;

				return TransactionTemplate;
			}
		}
	}
}
