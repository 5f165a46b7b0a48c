/*
 * Service offering kinds numbered by position, with None as the default 0.
 */
using Member.Base.Pages.Shop;

namespace Member.Base.Pages.ServicePackage
{
    public enum ServicesType
    {
        None,
        ServicePackages,
        Subscriptions,
        Packages,
        Bundles,
        TopUps,
    }
}
