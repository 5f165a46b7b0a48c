/*
 * Extension methods on a RelativeLayout's children take plain functions of the parent and wrap
 * each one in Constraint.RelativeToParent, so views can be added without building constraints by
 * hand.
 */
using Member.Base.Services;
using System;
using Xamarin.Forms;
using App.Platform.Forms.Pages;
using Brasalia.Core.Api.Models.Clubs;
using App.Platform.Forms.Pages.Commitment;

namespace Xamarin.Forms
{
    public static class RelativeLayoutExtensions
    {
        public static void Add(this RelativeLayout.IRelativeList<View> relativeLayoutChildren, View view, Func<RelativeLayout, double> x, Func<RelativeLayout, double> y, Func<RelativeLayout, double> width, Func<RelativeLayout, double> height)
        {
            relativeLayoutChildren.Add(view, Constraint.RelativeToParent(x), Constraint.RelativeToParent(y), Constraint.RelativeToParent(width), Constraint.RelativeToParent(height));
        }

        /// <summary>
        /// x and y locate the view's center, and half the fixed size is subtracted to get the
        /// top-left corner. For example, with x(p) = p.Width / 2, a parent width of 400 and a width
        /// of 100, the left edge is 150. Width and height stay constant as the parent changes.
        /// </summary>
        public static void AddCentered(this RelativeLayout.IRelativeList<View> relativeLayoutChildren, View view, Func<RelativeLayout, double> x, Func<RelativeLayout, double> y, double width, double height)
        {
            relativeLayoutChildren.Add(
                view,
                Constraint.RelativeToParent(p => x(p) - .5 * width),
                Constraint.RelativeToParent(p => y(p) - .5 * height),
                Constraint.RelativeToParent(p => width),
                Constraint.RelativeToParent(p => height)
            );
        }
    }
}
