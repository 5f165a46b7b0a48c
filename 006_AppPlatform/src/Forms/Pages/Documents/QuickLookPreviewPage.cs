/*
 * Document preview that downloads a file and then shows it in a QuickLookView. While the download
 * runs, a label and a progress bar fill the page, with the bar updated from the downloader's
 * callback. LoadPageAsync starts the download and keeps its task; OnAppearing attaches the step
 * that swaps the layout for the preview, so LoadPageAsync must run first or the task is still
 * null. When the intent allows sharing, a toolbar button shares the downloaded file.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using App.Platform.Ioc;
using App.Platform.Localization;
using System.Collections.Generic;
using App.Platform.Utils;
using App.Platform.Forms.Helpers;

namespace App.Platform.Forms.Pages.Documents
{
    public class QuickLookPreviewPage : PreviewPage
    {
        /// <summary>
        /// Set only after a successful download; until then sharing does nothing.
        /// </summary>
        public string LocalFilePath { get; set; }

        protected Task<string> fileDownloadTask;
        protected QuickLookView QuickLookView { get; set; }
        protected Label TextLabel { get; set; }
        protected ProgressBar ProgressBar { get; set; }

        protected override void SetupUI()
        {
            TextLabel = new Label
            {
                Text = Resolver.Resolve<ILocalization>().PreviewPage?.Downloading ?? "Downloading...",
                HorizontalTextAlignment = TextAlignment.Center
            };

            ProgressBar = new ProgressBar
            {
                Progress = 0
            };

            Content = new StackLayout
            {
                Children =
                {
                    new StackLayout
                    {
                        Padding = new Thickness(10, 10, 10, 10),
                        VerticalOptions = LayoutOptions.CenterAndExpand,

                        Children =
                        {
                            TextLabel,
                            ProgressBar
                        }
                    }
                }
            };

            // An existing view is reused rather than replaced.
            QuickLookView = QuickLookView ?? new QuickLookView();
        }

        protected override Task LoadPageAsync()
        {
            Title = Intent?.Title;

            // The bar is a UI element, so each progress value is posted to the main thread.
            fileDownloadTask = Resolver.Resolve<FileDownloader>().DownloadFile(Intent.Url, (double progress) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    ProgressBar.Progress = progress;
                });
            });

            // The base task is returned, not the download, so page loading does not wait for the
            // file.
            return base.LoadPageAsync();
        }

        protected override void OnPageLoaded()
        {
            base.OnPageLoaded();

            if (Intent.AllowPDFSharing)
            {
                toolbarOpenedButton = new Button
                {
                    Command = new Command(OnShareAction)
                };

                NavigableElementHelper.SetStyleClass(toolbarOpenedButton, "ToolbarOpenedButton");

                ToolbarElements.Add(toolbarOpenedButton);
            }
        }

        /// <summary>
        /// Each appearance adds another continuation; once the task has finished, it runs straight
        /// away and builds the preview again from the same file.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs once the download finishes; a failed or cancelled download shows a message
            // instead of the preview.
            fileDownloadTask.ContinueWith((s) =>
            {
                if (s.IsFaulted || s.IsCanceled)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        TextLabel.Text = "Download failed.";
                        ProgressBar.IsVisible = false;
                    });
                    return;
                }

                // Only a task that completed normally reaches this line, so reading Result does
                // not throw.
                LocalFilePath = s.Result;

                Device.BeginInvokeOnMainThread(() =>
                {
                    var layout = Content as StackLayout;

                    QuickLookView.FilePath = LocalFilePath;
                    // The preview takes the height of the current layout, read before the label
                    // and bar are removed.
                    QuickLookView.HeightRequest = layout.Height;

                    // Removes the label and the progress bar, leaving the preview as the only
                    // child.
                    layout.Children.Clear();
                    layout.Children.Add(QuickLookView);

                    Title = Intent.Title;
                    // The document is marked as opened only after its preview is on screen.
                    MarkAsOpened();
                });
            });
        }

        private async void OnShareAction()
        {
            if (string.IsNullOrEmpty(LocalFilePath))
            {
                return;
            }

            // Opens the platform share sheet with the downloaded file.
            await Share.RequestAsync(new ShareMultipleFilesRequest
            {
                Files = new List<ShareFile>
                {
                    new ShareFile(LocalFilePath)
                }
            });
        }
    }
}
