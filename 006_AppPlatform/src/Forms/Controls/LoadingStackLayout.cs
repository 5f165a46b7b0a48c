using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace App.Platform.Forms.Controls
{
    /// <summary>
    /// Stack layout that swaps its visible children for a spinner while IsLoading is true.
    /// </summary>
    public class LoadingStackLayout : StackLayout
    {
        public static readonly BindableProperty IsLoadingProperty = BindableProperty.Create(nameof(IsLoading), typeof(bool), typeof(LoadingStackLayout), false, propertyChanged: OnIsLoadingChanged);

        private readonly ActivityIndicator _activityIndicator = new ActivityIndicator { IsRunning = true };
        private readonly List<View> _hiddenChildren = new List<View>();

        public bool IsLoading
        {
            get => (bool)GetValue(IsLoadingProperty);
            set => SetValue(IsLoadingProperty, value);
        }

        /// <summary>
        /// Shows the spinner until the task ends.
        /// </summary>
        public async Task WaitFor(Task task)
        {
            IsLoading = true;
            try
            {
                await task;
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Shows the spinner until the task ends and returns its result.
        /// </summary>
        public async Task<T> WaitFor<T>(Task<T> task)
        {
            IsLoading = true;
            try
            {
                return await task;
            }
            finally
            {
                IsLoading = false;
            }
        }

        private static void OnIsLoadingChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var layout = (LoadingStackLayout)bindable;

            if ((bool)newValue)
            {
                // Only the children visible now are hidden, so they alone come back afterwards.
                foreach (var child in layout.Children)
                {
                    if (child != layout._activityIndicator && child.IsVisible)
                    {
                        child.IsVisible = false;
                        layout._hiddenChildren.Add(child);
                    }
                }

                layout.Children.Add(layout._activityIndicator);
            }
            else
            {
                layout.Children.Remove(layout._activityIndicator);

                foreach (var child in layout._hiddenChildren)
                {
                    child.IsVisible = true;
                }

                layout._hiddenChildren.Clear();
            }
        }
    }
}
