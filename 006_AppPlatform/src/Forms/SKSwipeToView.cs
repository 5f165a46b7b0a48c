/*
 * Wraps a content view in a grid that can slide a second, caller-built actions view in from the
 * right. SetContent stacks the content and an optional TouchView in an inner grid. The TouchView's
 * swipe calls TriggerSwiped, which builds the actions view through GetActionsView and slides both
 * views left by its WidthRequest. Its click calls TriggerTapped, which either slides them back or
 * raises the tap callbacks. Removing the actions view from the inner grid, as DismissActionView
 * does, runs HandleChildRemoved to animate the content back, and the parameterless constructor
 * leaves contents unset, so SetContent must run before any swipe or tap.
 */
using System;
using System.Linq;
using App.Platform.Forms.Controls;
using App.Platform.Ioc;
using App.Platform.Providers;
using Xamarin.Forms;

namespace App.Platform.Forms
{
    public class SwipeToView : Grid
    {
        public event EventHandler Swiped;
        public event EventHandler Tapped;

        /// <summary>
        /// Null when SetContent was called with touchEnable false, so swipes and taps then come
        /// only from direct calls to TriggerSwiped and TriggerTapped.
        /// </summary>
        public TouchView TouchView { get; private set; }

        protected View contents;
        protected View actions;
        protected Grid layout;

        /// <summary>
        /// Called on every swipe; a null result throws inside TriggerSwiped's try block and is only
        /// logged.
        /// </summary>
        public Func<View> GetActionsView;

        /// <summary>
        /// Runs after Tapped, on a tap that does not just close the actions panel.
        /// </summary>
        public Action ActionViewTapped { get; set; }

        public SwipeToView()
        {
            // No-op handlers let TriggerSwiped and TriggerTapped raise the events without null
            // checks.
            this.Swiped = (o, e) => { }; // noop
            this.Tapped = (o, e) => { }; // noop
            layout = new Grid
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill
            };
        }

        public SwipeToView(View contents, bool touchEnable = true)
        {
            this.Swiped = (o, e) => { }; // noop
            this.Tapped = (o, e) => { }; // noop
            layout = new Grid
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
            };
            SetContent(contents, touchEnable);
        }

        public void SetContent(View contents, bool touchEnable = true)
        {
            this.contents = contents;
            layout.Children.Add(contents);
          
            if (touchEnable)
            {
                // Add touch gesture detection
                // Remember to lock scrolling in iOS as the listview might think that we're dragging the
                // listview item and start reorder mode. the touchview also have some scares animation when
                // item pop to reorder mode 
                TouchView = new TouchView()
                {
                    IsLongPressable = true,
                    LockParentScroll = true,
                };

                TouchView.Swiped += () => TriggerSwiped();
                TouchView.Clicked += () => TriggerTapped();

                // Added after the content so it sits above it in the grid and receives the
                // touches.
                layout.Children.Add(TouchView);
            }

            // Bring it all together
            base.Children.Add(layout);

            ((Grid)layout).ChildRemoved += this.HandleChildRemoved;
        }

        protected void HandleChildRemoved(object sender, ElementEventArgs e)
        {
            // Only the current actions view matters; removals of any other child are ignored.
            if (e.Element != this.actions) return;

            // The content's offset tells how far it was shifted: TranslationX -120 gives 120, and
            // the animation moves it from -120 at t=0 back to 0 at t=1.
            var actionsWidth = Math.Abs(contents.TranslationX);

            contents.Animate("Swipe Out", t =>
            {
                contents.TranslationX = (t - 1) * actionsWidth;
            });

            actions.Animate("Opacity Out", t => actions.Opacity = 1 - t);
        }

        public void TriggerSwiped()
        {
            try
            {

                // Swipe in actions view and shift contents view aside
                this.Swiped(this, new EventArgs());

                if (this.actions != null)
                {
                    // Removing the previous panel fires HandleChildRemoved for it before the field
                    // points at the new one.
                    layout.Children.Remove(this.actions);
                }
                this.actions = GetActionsView();
                (actions.Parent as Grid)?.Children.Remove(actions);

                this.layout.Children.Add(this.actions);
                var actionsWidth = this.actions.WidthRequest;
                // Placed just past the content's right edge, so at t=1 a 120-wide panel with
                // TranslationX -120 sits flush against the content, which is shifted by the same
                // amount.
                this.actions.Layout(new Rectangle(contents.Width, 0, actionsWidth, this.Height));

                this.actions.Animate("Swipe In", t => {
                    actions.TranslationX = -(t * actionsWidth);
                });
                
                actions.Animate("Opacity In", t => actions.Opacity = t);

                contents.Animate("Swipe In", t => {
                    contents.TranslationX = -(t * actionsWidth);
                });

                // Assigns a new array holding the same classes so the StyleClass setter runs
                // again.
                this.actions.StyleClass = this.actions.StyleClass?.ToArray();
            }
            catch (Exception e)
            {
               Resolver.Resolve<ILoggingServiceProvider>().Error(e);
            }
        }
        
        public void DismissActionView()
        {
            if (this.actions != null)
            {
                this.layout.Children.Remove(actions);
            }
        }
        
        public void TriggerTapped()
        {
            // An opacity above zero means the panel is showing; a tap then only closes it and
            // returns without raising Tapped or ActionViewTapped.
            if (this.actions != null && this.actions.Opacity > 0)
            {
                // If the actions panel is open, swipe it back in
                var actionsWidth = Math.Abs(contents.TranslationX);

                contents.Animate("Swipe Out", t =>
                {
                    contents.TranslationX = (t - 1) * actionsWidth;
                });

                actions.Animate("Opacity Out", t =>
                {
                    actions.Opacity = 1 - t;
                });
                
                actions.Animate("Swipe Out", t =>
                {
                    actions.TranslationX = (t - 1) * actionsWidth;
                });
                
                return;
            }

            this.Tapped(this, new EventArgs());
            ActionViewTapped?.Invoke();
        }
    }
}
