// Stand-in for the ExpandableView package (namespace Expandable, not served here), in plain Xamarin.Forms:
// a header (PrimaryView) that shows or hides a body (SecondaryView) when tapped.
using System.Windows.Input;
using Xamarin.Forms;

namespace Expandable
{
    public class ExpandableView : StackLayout
    {
        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(ExpandableView), false,
            propertyChanged: (bindable, oldValue, newValue) => ((ExpandableView)bindable).ShowSecondaryView());

        readonly TapGestureRecognizer _tap;
        View _primaryView;
        View _secondaryView;
        DataTemplate _secondaryViewTemplate;

        public ExpandableView()
        {
            Spacing = 0;
            _tap = new TapGestureRecognizer { Command = new Command(OnTapped) };
        }

        /// <summary>The header; tapping it toggles IsExpanded.</summary>
        public View PrimaryView
        {
            get => _primaryView;
            set
            {
                if (_primaryView != null)
                {
                    _primaryView.GestureRecognizers.Remove(_tap);
                    Children.Remove(_primaryView);
                }

                _primaryView = value;
                if (value != null)
                {
                    value.GestureRecognizers.Add(_tap);
                    Children.Insert(0, value);
                }
            }
        }

        /// <summary>The body, visible only while expanded. Made from SecondaryViewTemplate when not set.</summary>
        public View SecondaryView
        {
            get => _secondaryView;
            set
            {
                if (_secondaryView != null)
                {
                    Children.Remove(_secondaryView);
                }

                _secondaryView = value;
                if (value != null)
                {
                    Children.Add(value);
                }

                ShowSecondaryView();
            }
        }

        /// <summary>Makes SecondaryView the first time the view expands.</summary>
        public DataTemplate SecondaryViewTemplate
        {
            get => _secondaryViewTemplate;
            set
            {
                _secondaryViewTemplate = value;
                ShowSecondaryView();
            }
        }

        /// <summary>The height the body takes when expanded; -1 leaves it to the body.</summary>
        public double SecondaryViewHeightRequest { get; set; } = -1;

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        /// <summary>Whether a tap on the header toggles the view.</summary>
        public bool IsTouchToExpandEnabled { get; set; } = true;

        /// <summary>Run on a tap, before IsExpanded changes.</summary>
        public ICommand Command { get; set; }

        void OnTapped()
        {
            if (!IsTouchToExpandEnabled)
            {
                return;
            }

            Command?.Execute(null);
            IsExpanded = !IsExpanded;
        }

        void ShowSecondaryView()
        {
            if (IsExpanded && _secondaryView == null && _secondaryViewTemplate?.CreateContent() is View made)
            {
                _secondaryView = made;
                Children.Add(made);
            }

            if (_secondaryView == null)
            {
                return;
            }

            if (IsExpanded && SecondaryViewHeightRequest >= 0)
            {
                _secondaryView.HeightRequest = SecondaryViewHeightRequest;
            }

            _secondaryView.IsVisible = IsExpanded;
        }
    }
}
