/*
 * Gives subclasses an IServiceClient; Resolver.Resolve is called on every read of the property.
 */
using App.Platform.Api.Network;
using App.Platform.Ioc;

namespace App.Platform.Api
{
    public class Controller
    {
        protected IServiceClient ServiceClient => Resolver.Resolve<IServiceClient>();
    }
}
