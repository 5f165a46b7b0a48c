/*
 * Runs a questionnaire page in three stages: a welcome screen, one screen per norm question, and a
 * closing thank-you screen. After submission the choices are sent as a benchmark. `Index` is the
 * shared cursor: -1 is the welcome screen, 0 to Count-1 are questions, and Count is the closing
 * screen. `OnNext` and `OnBack` move `Index`, fade the content with `BlinkContent`, and then
 * rebuild it with `UpdateContent` on the main thread. Question titles can carry bracketed rules
 * that become predicates on how many choices are selected, and these predicates gate the Next
 * button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Text.RegularExpressions;

using Xamarin.Forms;

using Brasalia.Core.Api.Models.Serialize.Norm;

using App.Platform.Ioc;
using App.Platform.Api.Controllers.Benchmarks;
using App.Platform.Services.SettingsService;
using Brasalia.Core.Api.Models.Benchmarks.Create;
using static Brasalia.Core.Api.Models.Benchmarks.Create.Request;
using static Brasalia.Core.Api.Models.Serialize.Norm.Show;
using static Brasalia.Core.Api.Models.Serialize.Norm.Show.OptionsHash;

namespace App.Platform.Forms.Pages.Commitment
{
    [Provides(typeof(QuestionnaireCommitmentPage))]
    public class QuestionnaireCommitmentPage : BaseCommitmentPage
    {
        /// <summary>
        /// Group 1 captures one of `&lt;`, `=` or `&gt;` and group 2 captures the digits, so
        /// "[&lt;4]" yields "&lt;" and "4"; a title may hold several such tokens.
        /// </summary>
        public const string QuestionRulePattern = @"\[([<=>])(\d+)\]";

        #region ControlsAndLayout

        public Image BackgroundImageControl { get; set; }
        public ContentView Overlay { get; set; }

        public Button BackButton { get; set; }
        public Button NextButton { get; set; }

        public Button ContinueButton { get; set; }

        public ContentView BottomSeparator { get; set; }

        public StackLayout ContentLayout { get; set; }
        public StackLayout OuterLayout { get; set; }

        public AbsoluteLayout BottomLayout { get; set; }

        public Label QuestionNumberLabel { get; set; }
        public Label QuestionLabel { get; set; }
        public Label SelectLabel { get; set; }

        public Button SkipButton { get; set; }

        #endregion

        #region State

        /// <summary>
        /// Filled by `OnConfirmationSet`; it is read with null-conditional access throughout, and
        /// the counts are compared against `Index`.
        /// </summary>
        protected List<Show> Questions { get; set; }

        /// <summary>
        /// -1 means the welcome screen is shown; values from 0 up to Questions.Count select a
        /// question or, at Count, the closing screen.
        /// </summary>
        protected int Index { get; set; } = -1;

        /// <summary>
        /// Only valid while 0 &lt;= Index &lt; Questions.Count; the other screens never read it.
        /// </summary>
        protected Show CurrentQuestion => Questions[Index];

        /// <summary>
        /// The title with every rule token stripped, so "Pick hobbies [&lt;4]" is displayed as
        /// "Pick hobbies".
        /// </summary>
        protected string CurrentQuestionTitle => Regex.Replace(CurrentQuestion.Title, QuestionRulePattern, string.Empty).Trim();

        /// <summary>
        /// Rebuilt on each question render; the Next button is enabled only when every predicate
        /// accepts the current count of selected choices.
        /// </summary>
        protected List<Predicate<int>> CurrentQuestionRules { get; set; }

        /// <summary>
        /// Read by `SetupLayout` to decide where `BackButton` is placed in the bottom bar, and
        /// again by `UpdateContent` on each render to move it into the question header.
        /// </summary>
        public bool IsBackButtonInTheHeader { get; set; }

        /// <summary>
        /// Upper bound on selections enforced by the tap handler; it stays int.MaxValue unless an
        /// "=" or "&lt;" rule sets it.
        /// </summary>
        protected int MaxOptionsNum { get; set; }

        #endregion

        #region BaseCommitmentPage

        /// <summary>
        /// `NextButton` and `ContinueButton` both run `OnNext`; `ContinueButton` is the full-width
        /// button used on the welcome and closing screens. Skip calls `AcceptEula` directly, so no
        /// benchmark is sent.
        /// </summary>
        protected override void SetupControls()
        {
            base.SetupControls();

            BackgroundImageControl = new Image { StyleClass = new[] { "BackgroundImage" } };

            OuterLayout = new StackLayout();
            
            ContentLayout = new StackLayout { StyleClass = new[] { "ContentLayout" } };

            BottomLayout = new AbsoluteLayout { StyleClass = new[] { "ProgressiveBottomLayout" } };

            BottomSeparator = new ContentView { StyleClass = new[] { "Separator" } };

            BackButton = new Button
            {
                StyleClass = new[] { "ProgressiveBottomLayoutButton" },
                Command = new Command(OnBack),
                Text = Localization.Back.ToUpper()
            };

            NextButton = new Button()
            {
                StyleClass = new[] { "ProgressiveBottomLayoutButton" },
                Command = new Command(OnNext)
            };

            ContinueButton = new Button()
            {
                StyleClass = new[] { "ProgressiveBottomLayoutButton" },
                Command = new Command(OnNext)
            };

            Overlay = new ContentView { StyleClass = new[] { "ShadowOverlay" }, Opacity = 0 };

            QuestionNumberLabel = new Label { StyleClass = new[] { "ContentLayoutQuestionNumberLayoutLabel" }, FontSize = 18 };

            QuestionLabel = new Label() { FontSize = 30 };

            SelectLabel = new Label() { FontSize = 18 };

            SkipButton = new Button
            {
                StyleClass = new[] { "ContentLayoutQuestionNumberLayoutSkipButton" },
                FontSize = 18,
                Text = Localization.SkipText,
                Command = new Command(() => AcceptEula())
            };
        }

        /// <summary>
        /// Stacks the background image, a shadow overlay and the outer layout across the whole
        /// page. The outer layout holds a scrolling content area above the bottom button bar.
        /// </summary>
        protected override void SetupLayout()
        {
            base.SetupLayout();

            var rootLayout = new AbsoluteLayout();

            rootLayout.Children.Add(BackgroundImageControl,
                                    new Rectangle(0, 0, 1, 1),
                                    AbsoluteLayoutFlags.All);

            rootLayout.Children.Add(Overlay,
                                    new Rectangle(0, 0, 1, 1),
                                    AbsoluteLayoutFlags.All);

            if (!IsBackButtonInTheHeader)
            {
                BottomLayout.Children.Add(BackButton);
            }
            BottomLayout.Children.Add(NextButton);
            BottomLayout.Children.Add(ContinueButton);
            BottomLayout.Children.Add(BottomSeparator);

            AbsoluteLayout.SetLayoutFlags(NextButton, AbsoluteLayoutFlags.All);
            // With all flags proportional, x = 1 right-aligns the button and width .5 gives it the
            // right half of the bar.
            AbsoluteLayout.SetLayoutBounds(NextButton, new Rectangle(1, 0, .5, 1));
                            
            AbsoluteLayout.SetLayoutFlags(ContinueButton, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(ContinueButton, new Rectangle(0, 0, 1, 1));

            if (!IsBackButtonInTheHeader)
            {
                AbsoluteLayout.SetLayoutFlags(BackButton, AbsoluteLayoutFlags.All);

                // Back takes the left half, mirroring Next on the right.
                AbsoluteLayout.SetLayoutBounds(BackButton, new Rectangle(0, 0, .5, 1));

                AbsoluteLayout.SetLayoutFlags(BottomSeparator, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.HeightProportional);
                // Position and height are proportional but width is not, so the separator is 2
                // units wide, centred at x = .5 and spans the full height.
                AbsoluteLayout.SetLayoutBounds(BottomSeparator, new Rectangle(.5, 0, 2, 1));
            }

            if (IsBackButtonInTheHeader)
            {
                // With Back in the header, Next is widened to the full bar width.
                AbsoluteLayout.SetLayoutBounds(NextButton, new Rectangle(1, 0, 1, 1));
                QuestionNumberLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
                QuestionNumberLabel.VerticalTextAlignment = TextAlignment.Center;
            }

            // The scroll view takes all the space left over, which keeps the bottom bar pinned
            // below the content.
            OuterLayout.Children.Add(new ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = ContentLayout
            });
            OuterLayout.Children.Add(BottomLayout);

            rootLayout.Children.Add(OuterLayout,
                                    new Rectangle(0, 0, 1, 1),
                                    AbsoluteLayoutFlags.All);

            Content = rootLayout;
        }

        /// <summary>
        /// Without a norm set the list is empty, and `OnNext` skips straight to `AcceptEula`; the
        /// first render shows the welcome screen because `Index` starts at -1.
        /// </summary>
        protected override void OnConfirmationSet()
        {
            Questions = Confirmation != null && Confirmation.NormSet != null
                        ? Confirmation.NormSet?.Norms
                        : new List<Show>();

            UpdateContent();
        }

        protected async override void OnPageLoaded()
        {
            base.OnPageLoaded();

            // The overlay starts at opacity 0 and fades to 0.8 over one second, after a short 200
            // ms pause.
            await Task.Delay(200);

            Device.BeginInvokeOnMainThread(() =>
            {
                Overlay.FadeTo(.8, 1000, Easing.CubicInOut);
            });
        }

        #endregion

        #region UI

        /// <summary>
        /// Clears and rebuilds the content for the current `Index`: the welcome screen when it is
        /// negative, the closing screen when it reaches Questions.Count, otherwise the current
        /// question with its choices.
        /// </summary>
        protected void UpdateContent()
        {
            UpdateBottomButtonsLayout();

            ContentLayout.Children.Clear();

            if (Index < 0)
            {
                ContentLayout.Children.Add(new Image
                {
                    StyleClass = new[] { "ContentLayoutLogoText" }
                });

                ContentLayout.Children.Add(new Label
                {
                    StyleClass = new[] { "ContentLayoutLabelWelcome" },
                    FontSize = 30,
                    Text = Localization.CommitmentPage.Welcome.ToUpper()
                });

                // `Confirmation.Text` has its HTML entities expanded before it is shown as plain
                // label text.
                ContentLayout.Children.Add(new Label
                {
                    StyleClass = new[] { "ContentLayoutLabelWelcome" },
                    FontSize = 20,
                    Text = HtmlUtility.ExpandHtmlEntities(Confirmation.Text)
                });

                return;
            }

            var questionNumberLayout = new StackLayout
            {
                StyleClass = new[] { "ContentLayoutQuestionNumberLayout" }
            };

            // Each render re-adds the shared `BackButton` to a newly created header row and
            // restyles it as a bold "<".
            if (IsBackButtonInTheHeader)
            {
                questionNumberLayout.Children.Add(BackButton);
                BackButton.Text = $"<";
                BackButton.FontAttributes = FontAttributes.Bold;
                BackButton.FontSize = 20;
            }

            questionNumberLayout.Children.Add(QuestionNumberLabel);
            questionNumberLayout.Children.Add(SkipButton);

            ContentLayout.Children.Add(questionNumberLayout);
            ContentLayout.Children.Add(QuestionLabel);

            // The closing screen hides and disables Skip and shows a thank-you heading in place of
            // the step counter.
            if (Index >= Questions?.Count)
            {
                SkipButton.Opacity = 0;
                SkipButton.IsEnabled = false;

                QuestionNumberLabel.Text = Localization.ThankYou;
                QuestionLabel.Text = string.Format(
                                        Localization.CommitmentPage.WelcomeToYourAppPattern,
                                        Localization.CommitmentPage.AppName);
                return;
            }

            SkipButton.Opacity = 1;
            SkipButton.IsEnabled = true;

            ContentLayout.Children.Add(SelectLabel);

            // The step counter is one-based, so Index 0 of 5 questions reads as step 1 of 5.
            QuestionNumberLabel.Text = string.Format(
                                        Localization.QuestionStepOfCountPattern,
                                        Index + 1,
                                        Questions?.Count);

            QuestionLabel.Text = CurrentQuestionTitle;

            CurrentQuestionRules = new List<Predicate<int>>();

            // Reset per question so a cap from a previous question does not carry over.
            MaxOptionsNum = int.MaxValue;

            var additional = Regex.Matches(CurrentQuestion.Title, QuestionRulePattern);

            // "[=2]" sets a cap of 2, an exact-2 rule and a "select 2" label. "[<4]" gives a cap
            // of 3, a rule v < 4 and "select up to 3". "[>1]" adds v > 1 with "select at least 2"
            // and leaves the cap unchanged. With several tokens, later ones overwrite the cap and
            // label, but all predicates are kept.
            foreach (Match match in additional)
            {
                int num = int.Parse(match.Groups[2].Value);
                switch (match.Groups[1].Value)
                {
                    case "=":
                        MaxOptionsNum = num;
                        SelectLabel.Text = $"{Localization.Select} {MaxOptionsNum}";
                        CurrentQuestionRules.Add(v => v == num);
                        break;
                    case "<":
                        MaxOptionsNum = num - 1;
                        SelectLabel.Text = $"{Localization.SelectUpTo} {MaxOptionsNum}";
                        CurrentQuestionRules.Add(v => v < num);
                        break;
                    case ">":
                        CurrentQuestionRules.Add(v => v > num);
                        SelectLabel.Text = $"{Localization.SelectAtLeast} {num + 1}";
                        break;
                }
            }

            // The "as many as you like" label is used only when the title has no rule tokens.
            if (!CurrentQuestionRules.Any())
            {
                SelectLabel.Text = Localization.SelectAsManyAsYouLike;
            }

            // Added after the label check, so every question needs at least one selection even
            // without rules.
            CurrentQuestionRules.Add(v => v > 0);

            var choicesLayout = new StackLayout { StyleClass = new[] { "ContentLayoutChoicesLayout" } };

            // One recognizer is shared by all choice views; the tapped view is found through
            // `sender`, and its `ChoiceModel` through its binding context.
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (sender, e) =>
            {
                var view = sender as View;

                var model = view.BindingContext as ChoiceModel;

                // Once the selected count equals the cap, taps on unselected choices are ignored,
                // while deselecting is always allowed. With the cap at int.MaxValue this never
                // blocks.
                if (choicesLayout.Children.Count(x => (x.BindingContext as ChoiceModel)?.IsSelected == true) == MaxOptionsNum && !model.IsSelected)
                {
                    return;
                }

                model.IsSelected = !model.IsSelected;

                view.StyleClass = new[] { model.IsSelected
                                            ? "ContentLayoutChoicesLayoutContentViewSelected"
                                            : "ContentLayoutChoicesLayoutContentView" };

                UpdateNextButtonAvailability(choicesLayout);
            };

            // For 1-to-10 questions the options are replaced with new choice models "1" to "10" on
            // every render, so selections made earlier on such a question start unselected again.
            switch (Questions[Index].Unit)
            {
                case UnitEnum.Number1To10:
                    Questions[Index].Options = new OptionsHash
                    {
                        ChoiceModels = Enumerable.Range(1, 10).Select((i) => new ChoiceModel { Value = i.ToString() }).ToList()
                    };
                    break;
                default:
                    break;
            }

            // The `is var` pattern always matches, so the two null checks alone decide whether
            // choices are drawn. Each view takes its style from `IsSelected`, so selections kept
            // in the models reappear when the user returns to a question.
            if (Questions?[Index].Options is var options && options!= null && options.ChoiceModels != null)
            {
                foreach (var choiceModel in options.ChoiceModels)
                {
                    choicesLayout.Children.Add(new ContentView
                    {
                        StyleClass = new[] { choiceModel.IsSelected
                                                ? "ContentLayoutChoicesLayoutContentViewSelected"
                                                : "ContentLayoutChoicesLayoutContentView"},
                        BindingContext = choiceModel,
                        GestureRecognizers = { tapGestureRecognizer },
                        Content = new Label
                        {
                            StyleClass = new[] { "ContentLayoutChoicesLayoutContentViewLabel" },
                            Text = choiceModel.Value,
                        }
                    });
                }
            }             

            // Evaluated after the choices are built, so returning to an answered question can
            // enable Next immediately.
            UpdateNextButtonAvailability(choicesLayout);

            ContentLayout.Children.Add(choicesLayout);
        }

        /// <summary>
        /// Counts the selected choice views, applies every rule to that count and enables Next only
        /// if all rules pass. The whole bottom bar, Back included, is faded in when Next becomes
        /// enabled and faded out when it becomes disabled.
        /// </summary>
        protected void UpdateNextButtonAvailability(StackLayout choicesLayout)
        {
            NextButton.IsEnabled = CurrentQuestionRules.All(r => r(choicesLayout.Children.Count(x => (x.BindingContext as ChoiceModel)?.IsSelected == true)));
            if (NextButton.IsEnabled)
            {
                // The opacity checks skip the animation when the bar is already in the target
                // state, so repeated taps do not restart the fade.
                if (BottomLayout.Opacity == 0)
                {
                    BottomLayout.Animate("opacity", d =>
                    {
                        BottomLayout.Opacity = d;
                    });
                }
            }
            else
            {
                if (BottomLayout.Opacity != 0)
                {
                    BottomLayout.Animate("opacity", d =>
                    {
                        BottomLayout.Opacity = 1 - d;
                    });
                }
            }
        }

        protected void UpdateBottomButtonsLayout()
        {
            // True for the welcome and closing screens, where only `ContinueButton` shows; the
            // question screens show Back, Next and the separator instead.
            var isLastOrBeforeQuestion = Index < 0 || Index >= Questions?.Count;
            ContinueButton.IsVisible = isLastOrBeforeQuestion;
            BackButton.IsVisible = !isLastOrBeforeQuestion;
            NextButton.IsVisible = !isLastOrBeforeQuestion;
            BottomSeparator.IsVisible = !isLastOrBeforeQuestion;

            // On the first question Back stays visible but fully transparent; `OnBack` ignores it
            // there anyway.
            BackButton.Opacity = Index > 0 ? 1 : 0;

            ContinueButton.Text = (Index < 0 ? Localization.Continue : Localization.Close).ToUpper();
            // Next reads "Finish" on the last question, whose tap moves `Index` to Count, the
            // closing screen.
            NextButton.Text = (Questions != null && Index == Questions.Count - 1 ? Localization.Finish : Localization.CommitmentPage.Next).ToUpper();
        }

        /// <summary>
        /// Disables input and fades the outer layout out and back in over 1000 ms, then re-enables
        /// input when the animation finishes. The returned task completes after 500 ms, at the
        /// fully faded midpoint, so callers swap the content while it is invisible.
        /// </summary>
        protected Task BlinkContent()
        {
            OuterLayout.IsEnabled = false;

            var animation = new Animation();

            animation.Add(0, 0.5, new Animation(v => OuterLayout.Opacity = v, 1, 0));
            animation.Add(0.5, 1.0, new Animation(v => OuterLayout.Opacity = v, 0, 1));

            animation.Commit(BottomLayout, "bottomAnim", 16, (uint)1000, Easing.CubicInOut, (d, b) => { OuterLayout.IsEnabled = true; });

            return Task.Delay(500);
        }

        #endregion

        #region EventHandlers

        bool _isBusy = false;
        /// <summary>
        /// Stays true after a successful submission, so Next and Continue do nothing from then on.
        /// </summary>
        bool isQuestionnairePassed = false;

        protected async void OnNext()
        {
            // _isBusy drops repeated taps while a step is in progress. After submission starts,
            // isQuestionnairePassed blocks Next unless the request fails.
            if (_isBusy || isQuestionnairePassed)
            {
                return;
            }
            _isBusy = true;

            try
            {
                // On the closing screen, Next or Close submits the answers; with no norm set
                // nothing is sent and `Index` stays put.
                if (Index == Questions?.Count)
                {
                    if (Confirmation.NormSet != null)
                    {
                        var request = new Request
                        {
                            Benchmark = new BenchmarkHash
                            {
                                Date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day),
                                Scored = false,
                                Score = 0,
                                Notes = string.Empty,
                                UserId = Resolver.Resolve<IRuntimeSettingsService>().Session.CurrentUser.Id,
                                SetId = Confirmation.NormSet.Id,
                                BenchmarkValues = new List<Brasalia.Core.Api.Models.Serialize.BenchmarkValue.Index>()
                            }
                        };

                        // One value per question, in question order, with zero value and score;
                        // each carries the choices from that question's Options.Choices.
                        for (int i = 0; i < Questions?.Count; i++)
                        {
                            request.Benchmark.BenchmarkValues.Add(new Brasalia.Core.Api.Models.Serialize.BenchmarkValue.Index
                            {
                                NormId = Questions?[i].Id,
                                Value = 0,
                                Scored = false,
                                Score = 0,
                                Options = new Brasalia.Core.Api.Models.Serialize.BenchmarkValue.Index.OptionsHash
                                {
                                    Choices = Questions?[i].Options.Choices.ToArray()
                                }
                            });
                        }

                        if (isQuestionnairePassed) return;
                        // Set before the awaited request, so a second tap can't submit twice. It
                        // is cleared when the request fails, so Next can be pressed again to retry.
                        isQuestionnairePassed = true;
                        var result = await new BenchmarksController().CreateAsync(request);
                        if (result.IsSuccessStatusCode)
                        {
                            // `AcceptEula` runs only after a success status; on failure the page
                            // stays on the closing screen.
                            AcceptEula();
                        }
                        else
                        {
                            isQuestionnairePassed = false;
                        }
                    }

                    return;
                }

                // Without a norm set there are no questions, so the first Next from the welcome
                // screen fades the content and then calls `AcceptEula`.
                if (Confirmation.NormSet == null)
                {
                    await BlinkContent();
                    AcceptEula();
                }
                else
                {
                    // `Index` is advanced before the blink, and the rebuild below runs after the
                    // 500 ms midpoint, while the content is faded out.
                    Index++;
                    await BlinkContent();
                }

                // The rebuild is posted to the main thread because it creates and modifies views
                // after an await.
                Device.BeginInvokeOnMainThread(() =>
                {
                    UpdateContent();
                });
            }
            finally
            {
                // Cleared even if the request or UI work throws, so the buttons do not stay
                // locked.
                _isBusy = false;
            }
        }

        /// <summary>
        /// Moves back one question with the same fade and rebuild as `OnNext`, sharing `_isBusy`
        /// with it so the two cannot overlap.
        /// </summary>
        protected async void OnBack()
        {
            if (_isBusy)
            {
                return;
            }
            _isBusy = true;

            try
            {
                // Does nothing on the welcome screen or the first question, so `Index` never goes
                // below 0 this way.
                if (Index <= 0)
                {
                    return;
                }

                Index--;

                await BlinkContent();

                Device.BeginInvokeOnMainThread(() =>
                {
                    UpdateContent();
                });
            }
            finally
            {
                _isBusy = false;
            }
        }

        #endregion
    }
}
