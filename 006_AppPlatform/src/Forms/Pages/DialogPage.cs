/*
 * Presents a page for an intent: it runs the loading hooks, calls OnPageFailed if loading throws,
 * and completes only when a subclass sets TaskCompletionSource.
 */
using System.Threading.Tasks;

namespace App.Platform.Forms.Pages
{
    public abstract class DialogPage<TIntent, TResult> : AsyncPage<TIntent>
    {
        protected TaskCompletionSource<TResult> TaskCompletionSource = new TaskCompletionSource<TResult>();

        public async Task<TResult> PresentAsync(TIntent intent)
        {
            Intent = intent;

            try
            {
                OnPageLoading();
                await LoadPageAsync();
                OnPageLoaded();
            }
            catch
            {
                OnPageFailed();
            }

            return await TaskCompletionSource.Task;
        }
    }
}
