/*
 * Builds a credit card entry form laid over a card-shaped background image, with four number
 * boxes, month and year boxes and a CVC box, all placed by RelativeLayout constraints. Horizontal
 * positions and sizes come from the parent width capped at 400, so on a wider parent the card
 * stays 400 wide and anchored at the left. Vertical positions come from fixed offsets or from
 * fractions of the parent height. After construction, InitBillingEntriesSubscriptions makes focus
 * jump from box to box as each one fills, then raises CardInfoFilled. ShowSavedCreditCard instead
 * fills the boxes with a masked stored card.
 */
using System;
using Xamarin.Forms;

using App.Platform.Ioc;
using App.Platform.Extensions;

namespace Member.Base.Views
{
    public class CreditCardView : RelativeLayout
    {
        public Image BackgroundImage { get; set; }

        public Entry CardNumberEntry1 { get; set; }
        public Entry CardNumberEntry2 { get; set; }
        public Entry CardNumberEntry3 { get; set; }
        public Entry CardNumberEntry4 { get; set; }

        public Entry CardExpirationDateMonth { get; set; }
        public Entry CardExpirationDateYear { get; set; }

        public Entry CardCVC { get; set; }

        public Label CreditCardNumberLabel { get; set; }
        public Label ValidThruLabel { get; set; }

        /// <summary>
        /// Called from the CVC box's TextChanged handler once its text reaches exactly three
        /// characters; skipped while null.
        /// </summary>
        public Action CardInfoFilled { get; set; }

        /// <summary>
        /// For example, a 360-wide parent gives 360 and a 600-wide parent gives 400. The background
        /// size, the entry x positions and the number and expiry widths are all derived from this
        /// value.
        /// </summary>
        protected double GetCappedWidth(RelativeLayout parent) { return Math.Min(parent.Width, 400); }

        public CreditCardView() : base()
        {
            BackgroundImage = new Image { StyleClass = new string[] { "CreditCardViewImage" } };

            // The background keeps a 4:3 ratio, e.g. 400 by 300 at the cap.
            Children.Add(BackgroundImage,
                Constraint.RelativeToParent((parent) => { return 0; }),
                Constraint.RelativeToParent((parent) => { return 0; }),
                Constraint.RelativeToParent((parent) => { return GetCappedWidth(parent); }),
                Constraint.RelativeToParent((parent) => { return 0.75 * GetCappedWidth(parent); }));

            CardNumberEntry1 = new Entry { Keyboard = Keyboard.Numeric, ClassId = "CardNumber", StyleId = "Card Number Part 1" };
            CardNumberEntry2 = new Entry { Keyboard = Keyboard.Numeric, ClassId = "CardNumber", StyleId = "Card Number Part 2" };
            CardNumberEntry3 = new Entry { Keyboard = Keyboard.Numeric, ClassId = "CardNumber", StyleId = "Card Number Part 3" };
            CardNumberEntry4 = new Entry { Keyboard = Keyboard.Numeric, ClassId = "CardNumber", StyleId = "Card Number Part 4" };

            CardExpirationDateMonth = new Entry { Keyboard = Keyboard.Numeric, ClassId = "CardExpirationDate", StyleId = "Card Expiration Month" };
            CardExpirationDateYear = new Entry { Keyboard = Keyboard.Numeric, ClassId = "CardExpirationDate", StyleId = "Card Expiration Year" };

            CardCVC = new Entry { Keyboard = Keyboard.Numeric, ClassId = "CardCVC", StyleId = "Card CVC" };

            var localization = Resolver.Resolve<Localization>();
            CreditCardNumberLabel = new Label { Text = localization.CreditCardPage.CardNumber };
            ValidThruLabel = new Label { Text = localization.CreditCardPage.ValidThru };

            // Labels get only x and y constraints, so their size comes from their text. Entries
            // sit 30 below their label, so the number label is at y 20 and its boxes are at y 50.
            Children.Add(CreditCardNumberLabel, CardNumberEntryXConstraint(0), CardNumberSectionYConstraint(0));

            Children.Add(CardNumberEntry1, CardNumberEntryXConstraint(0), CardNumberSectionYConstraint(30), CardNumberEntryWidthConstraint(0));
            Children.Add(CardNumberEntry2, CardNumberEntryXConstraint(1), CardNumberSectionYConstraint(30), CardNumberEntryWidthConstraint(1));
            Children.Add(CardNumberEntry3, CardNumberEntryXConstraint(2), CardNumberSectionYConstraint(30), CardNumberEntryWidthConstraint(2));
            Children.Add(CardNumberEntry4, CardNumberEntryXConstraint(3), CardNumberSectionYConstraint(30), CardNumberEntryWidthConstraint(3));

            Children.Add(ValidThruLabel, CardExpirationXConstraint(0), CardExpirationSectionYConstraint(0));

            Children.Add(CardExpirationDateMonth, CardExpirationXConstraint(0), CardExpirationSectionYConstraint(30),
                CardExpirationWidthConstraint(0));
            Children.Add(CardExpirationDateYear, CardExpirationXConstraint(1), CardExpirationSectionYConstraint(30),
                CardExpirationWidthConstraint(1));

            // The CVC box sits at 65% of the capped width and 80% of the parent height, with a
            // fixed width of 70; on a 400-wide card its x is 260.
            Children.Add(CardCVC,
                Constraint.RelativeToParent((parent) => { return GetCappedWidth(parent) * 0.65; }),
                Constraint.RelativeToParent((parent) => { return parent.Height * 0.8; }),
                Constraint.RelativeToParent((parent) => { return 70; }));
        }

        /// <summary>
        /// Must run after construction for auto-advance to work, and each call adds another set of
        /// handlers. A handler moves focus whenever the length lands exactly on its target: 4 for
        /// the number parts, 2 for month and year. This includes deleting back down to that length.
        /// </summary>
        public void InitBillingEntriesSubscriptions()
        {
            CardNumberEntry1.TextChanged += (sender, e) =>
            {
                if (CardNumberEntry1.Text.Length == 4) CardNumberEntry2.Focus();
            };
            CardNumberEntry2.TextChanged += (sender, e) =>
            {
                if (CardNumberEntry2.Text.Length == 4) CardNumberEntry3.Focus();
            };
            CardNumberEntry3.TextChanged += (sender, e) =>
            {
                if (CardNumberEntry3.Text.Length == 4) CardNumberEntry4.Focus();
            };
            CardNumberEntry4.TextChanged += (sender, e) =>
            {
                if (CardNumberEntry4.Text.Length == 4) CardExpirationDateMonth.Focus();
            };
            CardExpirationDateMonth.TextChanged += (sender, e) =>
            {
                if (CardExpirationDateMonth.Text.Length == 2) CardExpirationDateYear.Focus();
            };
            CardExpirationDateYear.TextChanged += (sender, e) =>
            {
                if (CardExpirationDateYear.Text.Length == 2) CardCVC.Focus();
            };
            CardCVC.TextChanged += (sender, e) =>
            {
                // Fires each time the CVC length becomes exactly 3, so a four-digit code still
                // triggers it on its third digit.
                if (CardCVC.Text.Length == 3 && CardInfoFilled != null) CardInfoFilled();
            };
        }

        /// <summary>
        /// Number parts 1 to 3, month, year and CVC get placeholder text and password input. The
        /// fourth part shows lastFourNumbers in plain text because its IsPassword is not set here.
        /// If InitBillingEntriesSubscriptions already ran, each assignment raises TextChanged, so
        /// focus moves along the boxes and the CVC value raises CardInfoFilled.
        /// </summary>
        public void ShowSavedCreditCard(string lastFourNumbers)
        {
            CardNumberEntry1.Text = "XXXX";
            CardNumberEntry1.IsPassword = true;
            CardNumberEntry2.Text = "XXXX";
            CardNumberEntry2.IsPassword = true;
            CardNumberEntry3.Text = "XXXX";
            CardNumberEntry3.IsPassword = true;
            CardNumberEntry4.Text = lastFourNumbers;

            CardExpirationDateMonth.Text = "XX";
            CardExpirationDateMonth.IsPassword = true;
            CardExpirationDateYear.Text = "XX";
            CardExpirationDateYear.IsPassword = true;

            CardCVC.Text = "XXX";
            CardCVC.IsPassword = true;
        }

        #region Helper functions

        /// <summary>
        /// At the 400 cap the padding is 13.33.
        /// </summary>
        protected double CardViewPadding(double parentWidth) { return parentWidth / 30; }

        /// <summary>
        /// Splits the width into four equal boxes with five paddings around and between them. At
        /// 400 this gives (400 - 66.67) / 4 = 83.33.
        /// </summary>
        protected double CardNumberEntryWidth(double parentWidth)
        {
            return (parentWidth - 5 * CardViewPadding(parentWidth)) / 4;
        }

        /// <summary>
        /// Box i starts after one padding plus i steps of box width plus padding. At 400, box 1
        /// starts at 110 and box 3 at 303.33. Box 3 ends at 386.67, leaving one padding on the
        /// right.
        /// </summary>
        protected Constraint CardNumberEntryXConstraint(int i)
        {
            return Constraint.RelativeToParent((parent) =>
            {
                var cappedWidth = GetCappedWidth(parent);
                return CardViewPadding(cappedWidth) +
                    i * (CardNumberEntryWidth(cappedWidth) + CardViewPadding(cappedWidth));
            });
        }

        protected Constraint CardNumberSectionYConstraint(int offset)
        {
            return Constraint.RelativeToParent((parent) =>
            {
                return 20 + offset;
            });
        }

        protected Constraint CardNumberEntryWidthConstraint(int i)
        {
            return Constraint.RelativeToParent((parent) =>
            {
                return CardNumberEntryWidth(GetCappedWidth(parent));
            });
        }

        /// <summary>
        /// The expiry pair fits into 42.5% of the width minus three paddings, split in two. At 400
        /// this gives (170 - 40) / 2 = 65.
        /// </summary>
        protected double CardExpirationEntryWidth(double parentWidth)
        {
            return (0.425 * parentWidth - 3 * CardViewPadding(parentWidth)) / 2;
        }

        /// <summary>
        /// Uses the same stepping as the number row with the narrower box. At 400 the month starts
        /// at 13.33 and the year at 91.67, ending at 156.67.
        /// </summary>
        protected Constraint CardExpirationXConstraint(int i)
        {
            return Constraint.RelativeToParent((parent) =>
            {
                var cappedWidth = GetCappedWidth(parent);
                return CardViewPadding(cappedWidth) +
                    i * (CardExpirationEntryWidth(cappedWidth) + CardViewPadding(cappedWidth));
            });
        }

        /// <summary>
        /// Unlike the number row, this section follows the parent height. For a 300-tall parent the
        /// label is at 135 and the boxes at 165.
        /// </summary>
        protected Constraint CardExpirationSectionYConstraint(int offset)
        {
            return Constraint.RelativeToParent((parent) =>
            {
                return parent.Height * 0.45 + offset;
            });
        }

        protected Constraint CardExpirationWidthConstraint(int i)
        {
            return Constraint.RelativeToParent((parent) =>
            {
                return CardExpirationEntryWidth(GetCappedWidth(parent));
            });
        }

        #endregion
    }
}
