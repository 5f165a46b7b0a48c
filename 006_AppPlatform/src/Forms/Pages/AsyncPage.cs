using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using App.Platform.Ioc;
using App.Platform.Services;
using Xamarin.Forms;

namespace App.Platform.Forms.Pages
{
    public class EmptyIntent { }

    public abstract class AsyncPage<TIntent> : ContentPage, IAsyncPage
    {
        #region - Fields

        /// <summary>
        /// Counts OnAppearing calls since the last intent; the first one is the initial appearance
        /// and later ones are reappearances.
        /// </summary>
        protected int pageAppearanceCounter;

        #endregion

        #region - Properties

        protected TIntent Intent { get; set; }
        protected Dictionary<string, CancellationTokenSource> MapCts { get; private set; }

        #endregion

        #region - Constructors

        /// <summary>
        /// SetupUI is abstract and runs from the base constructor, before derived constructors have
        /// set their own fields.
        /// </summary>
        public AsyncPage()
        {
            SetupUI();
        }

        #endregion

        #region - Abstracts

        protected abstract void SetupUI();

        #endregion

        #region - Public Methods

        /// <summary>
        /// Use this method to configure every view and adjust it to the page intent or parameters
        /// that where intended to the page.
        /// </summary>
        /// <param name="intent">Intent.</param>
        public void SetIntent(object intent)
        {
            // Throws InvalidCastException if the intent is not a TIntent.
            Intent = (TIntent)intent;
            OnIntentSet();

            // Reset so the next appearance counts as the first rather than as a reappearance.
            pageAppearanceCounter = 0;
            ReloadContent();
        }

        public void ForceReload()
        {
            ReloadContent();
        }

        public virtual void Destroy()
        {
            CancelCts();
        }

        #endregion

        #region - Overrides

        protected override void OnAppearing()
        {
            base.OnAppearing();

            pageAppearanceCounter++;
            if (pageAppearanceCounter > 1)
            {
                OnPageReappearing();
            }
        }

        #endregion

        #region - Helper

        /// <summary>
        /// Cancels every outstanding token before loading, so work started for an earlier load can
        /// stop.
        /// </summary>
        protected void ReloadContent()
        {
            OnPageLoading();

            CancelCts();

            var service = Resolver.Resolve<ConnectivityService>();
            // Connectivity is checked once here; a later change does not switch the running load.
            var task = service.IsInternetAvailable
                ? LoadPageAsync()
                : LoadOfflinePage();

            // Tip: Wait even on exceptions
            task.ContinueWith(result =>
            {
                // Make sure the XForms call occurs on main thread (cross-platform)
                Device.BeginInvokeOnMainThread(() =>
                {
                    // A cancelled task reports neither loaded nor failed.
                    if (result.IsCompletedSuccessfully)
                    {
                        OnPageLoaded();
                    }
                    else if (result.IsFaulted)
                    {
                        OnPageFailed();
                    }
                });
            });

        }

        /// <summary>
        /// Each source is stored under a fresh random key so CancelCts can cancel and dispose them
        /// all.
        /// </summary>
        protected CancellationTokenSource GenerateCts()
        {
            MapCts ??= new Dictionary<string, CancellationTokenSource>();

            var cts = new CancellationTokenSource();
            MapCts.Add(Guid.NewGuid().ToString(), cts);
            return cts;
        }

        #endregion

        #region - Helper

        void CancelCts()
        {
            // Cancels all token sources
            if (MapCts == null)
            {
                return;
            }

            foreach (var source in MapCts.Values)
            {
                // Sources are disposed after cancelling, so callers must not keep using a token
                // from an earlier load.
                source.Cancel();
                source.Dispose();
            }
            MapCts.Clear();
        }

        #endregion

        #region - Virtuals

        protected virtual void OnIntentSet()
        {
            // Override method to intercept about the intent has been set.
        }

        protected virtual Task LoadPageAsync()
        {
            // Override method to load the page content while online.
            return Task.FromResult(true);
        }

        protected virtual Task LoadOfflinePage()
        {
            // Override method to load the page content while offline.
            return Task.FromResult(true);
        }

        protected virtual void OnPageLoading()
        {
            // Override method to control the behavior while to loading intent.
        }

        protected virtual void OnPageFailed()
        {
            // Override method to control the page behavior when reloading intent failed.
        }

        protected virtual void OnPageLoaded()
        {
            // Override method to control the page behavior when reloading intent finished successfully.
        }

        protected virtual void OnPageReappearing()
        {
            // Override method to control the page behavior when the page re-appear.
        }

        #endregion
    }
}
