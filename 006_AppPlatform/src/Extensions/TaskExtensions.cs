/*
 * Helpers for running a task without awaiting it and for running a function on the UI thread as an
 * awaitable task.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace App.Platform.Extensions
{
    public static class TaskExtensions
    {
        public static async void FireAndForgetSafeAsync(this Task task, Action<Exception> handler = null)
        {
            try
            {
                await task;
            }
            catch (Exception ex)
            {
                // With no handler, the exception is dropped.
                handler?.Invoke(ex);
            }
        }

        public static Task<T> BeginInvokeOnMainThreadAsync<T>(this Func<T> a)
        {
            var tcs = new TaskCompletionSource<T>();
            // The task completes only after the queued call has run, carrying its result or its
            // exception.
            Device.BeginInvokeOnMainThread(() => {
                try
                {
                    var result = a();
                    tcs.SetResult(result);
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            });

            return tcs.Task;
        }
    }
}
