/*
 * Collection cell showing a service's title, cased through UIConfig.ToUpperIfConfigured, with an
 * arrow image after it; any model that is not a service Index leaves the label unchanged.
 */
using System;
using App.Platform.Forms;
using App.Platform.Forms.Controls;
using App.Platform.Ioc;
using Member.Base.Api.Models.Serialize.Service;
using Xamarin.Forms;

namespace Member.Base.Cells
{
    [Provides(typeof(CollectionServiceItem))]
    public class CollectionServiceItem : CollectionViewCell
    {
        protected Label NameLabel { get; set; }

        protected override void SetupUI()
        {
            // The label and the arrow from GetArrowImage sit together in one styled stack.
            NameLabel = new Label { StyleClass = new[] { "ServiceCellStackLayoutLabel" } };
            Content = new StackLayout
            {
                StyleClass = new[] { "ServiceCellStackLayout" },
                Children =
                {
                    NameLabel,
                    GetArrowImage()
                }
            };
        }

        protected override void OnModelUpdated(object model)
        {
            switch (model)
            {
                case Api.Models.Serialize.Service.Index service:
                    NameLabel.Text = UIConfig.ToUpperIfConfigured(service.ServiceTitle);
                    break;
            }
        }
    }
}
