/*
 * Checks rules the member API controllers and models keep on their own, with no server running. A
 * DispatchProxy stands in for IServiceClient and is swapped into the global Resolver, then
 * restored, for the controller test. All JSON goes through Newtonsoft with TolerantEnumConverter,
 * while price, address and change-notification helpers are called on models directly. The
 * collection turns off parallel runs, because the swapped Resolver registrator would otherwise
 * reach tests running at the same time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Threading.Tasks;

using App.Platform.Api.JsonConverters;
using App.Platform.Api.Network;
using App.Platform.Ioc;

using Brasalia.Core.Api.Fields;

using Member.Base.Api.Controllers.Schedule;
using Member.Base.Api.Models;

using Newtonsoft.Json;

using Xunit;

using Section = Brasalia.Core.Api.Models.Serialize.MobileApplicationSection;
using Star = Member.Base.Api.Models.Serialize.Star.Form;

namespace Program.Tests.MemberBase
{
    /// <summary>
    /// Runs alone: the controller test swaps the service client the whole app resolves.
    /// </summary>
    [CollectionDefinition(nameof(ApiRulesTests), DisableParallelization = true)]
    public class ApiRulesCollection
    {
    }

    /// <summary>
    /// The rules part 003's API controllers and models hold of their own.
    /// </summary>
    [Collection(nameof(ApiRulesTests))]
    public class ApiRulesTests
    {
        /// <summary>
        /// Every serialization here uses TolerantEnumConverter, which reads enums by their wire
        /// names and maps unknown names to a fallback, as the enum test shows.
        /// </summary>
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            Converters = { new TolerantEnumConverter() }
        };

        [Fact]
        public async Task A_rating_goes_to_the_occurrence_the_request_names()
        {
            // Every call made on the returned IServiceClient goes to RecordingClient.Invoke.
            var client = DispatchProxy.Create<IServiceClient, RecordingClient>();
            // The current registrator is saved so the finally block can put it back.
            var previous = Resolver.PlatformRegistrator;
            Resolver.PlatformRegistrator = new ClientRegistrator(client);
            // Invalidate makes the Resolver rebuild with the new registrator, so the controller
            // resolves the proxy; the same call in finally drops the proxy again for later tests.
            Resolver.Invalidate();
            try
            {
                var request = new Member.Base.Api.Models.Occurrences.Rate.Request { OccurrenceId = 42 };
                await new OccurrencesController().RateAsync(request);

                // The cast goes through object because the proxy's static type is the interface.
                // Exactly one call is expected, with the occurrence id placed in the path.
                Assert.Equal(new[] { "/api/unified/schedule/occurrences/42/rate.json" }, ((RecordingClient)(object)client).Paths);
                // The occurrence id travels only in the path and never in the serialized body.
                Assert.DoesNotContain("occurrence_id", JsonConvert.SerializeObject(request, Settings));
            }
            finally
            {
                Resolver.PlatformRegistrator = previous;
                Resolver.Invalidate();
            }
        }

        [Fact]
        public void Enums_are_read_by_their_wire_names_and_unknown_ones_fall_back()
        {
            Assert.Equal(PaymentProvider.AtlanticNet, JsonConvert.DeserializeObject<PaymentLayout>("{\"payment_provider\":\"atlantic_net\"}", Settings).PaymentProvider);
            // An unknown wire name falls back to None instead of throwing.
            Assert.Equal(PaymentProvider.None, JsonConvert.DeserializeObject<PaymentLayout>("{\"payment_provider\":\"barter\"}", Settings).PaymentProvider);

            var section = JsonConvert.DeserializeObject<Section.Index>("{\"section\":\"mobile_packages\"}", Settings);
            Assert.Equal(Section.Section.MobilePackages, section.Section);
            var button = JsonConvert.DeserializeObject<Brasalia.Core.Api.Models.Serialize.MobileApplicationButton.Index>("{\"button\":\"home_page_button_1\",\"area_section\":\"stopwatch\"}", Settings);
            Assert.Equal(Section.Button.HOME_PAGE_BUTTON_1, button.Button);
            Assert.Equal(Brasalia.Core.Api.Models.Serialize.MobileApplicationButton.AreaSection.Stopwatch, button.AreaSection);

            var star = new Star { StarrableType = Star.StarrableTypeEnum.WorkoutCategory, StarrableId = 7, Starred = true };
            // Enums are serialized by their wire names too.
            Assert.Contains("\"starrable_type\":\"workout_category\"", JsonConvert.SerializeObject(star, Settings));
        }

        [Fact]
        public void A_package_is_paid_at_its_custom_price_when_it_has_one()
        {
            var package = new Member.Base.Api.Models.Serialize.ServicePackage.Show
            {
                Name = "Ten classes",
                Price = new Money { Amount = 5000, CurrencyCode = "EUR" }
            };
            // Assert.Same checks that the stored instance itself is returned.
            Assert.Same(package.Price, package.GetCorrectPrice());
            Assert.False(package.ToPurchaseProduct().IsFree);

            package.CustomPrice = new Money { Amount = 0, CurrencyCode = "EUR" };
            Assert.Same(package.CustomPrice, package.GetCorrectPrice());
            var product = package.ToPurchaseProduct();
            Assert.True(product.IsFree);
            Assert.Equal("Ten classes", product.Name);

            var bundle = new Member.Base.Api.Models.Serialize.Bundle.Index { Name = "Bundle", Cost = new Money { Amount = 1200, CurrencyCode = "EUR" } };
            Assert.False(bundle.ToPurchaseProduct().IsFree);
            Assert.Same(bundle.Cost, bundle.ToPurchaseProduct().Price);

            // The right-hand amount has no currency, and the result keeps the left one: 3000 -
            // 1200 = 1800 EUR.
            var left = new Money { Amount = 3000, CurrencyCode = "EUR" } - new Money { Amount = 1200 };
            Assert.Equal(1800, left.Amount);
            Assert.Equal("EUR", left.CurrencyCode);
        }

        [Fact]
        public void The_billing_address_can_stand_in_for_the_shipping_address_and_be_taken_back()
        {
            var profile = new Brasalia.Core.Api.Models.Serialize.Profile.Form { Name = "Ana", Address1 = "1 Main St", Town = "Porto", CountryId = 3 };
            // The shipping address is filled from the billing fields, then edited so the restore
            // below can be told apart.
            profile.PopulateShippingAddress();
            profile.ShippingAddress.Address1 = "9 Side St";
            var shipping = profile.ShippingAddress;
            var changes = new List<string>();
            ((INotifyPropertyChanged)shipping).PropertyChanged += (s, e) => changes.Add(e.PropertyName);

            // The billing values are copied into the same shipping object rather than a new one,
            // and a change with an empty property name is raised, meaning all properties.
            profile.SetBillingAddressAsShipping();
            Assert.Same(shipping, profile.ShippingAddress);
            Assert.Equal("1 Main St", shipping.Address1);
            Assert.Equal("Porto", shipping.Town);
            Assert.True(profile.IsBillingAsShipping);
            Assert.Contains(string.Empty, changes);

            // The restore brings back the edited street and a null town, and clears the
            // billing-as-shipping flag.
            profile.RestorePreviousShippingAddress();
            Assert.Equal("9 Side St", shipping.Address1);
            Assert.Null(shipping.Town);
            Assert.False(profile.IsBillingAsShipping);
        }

        [Fact]
        public void Cart_state_tells_its_cells_and_workout_time_reads_in_minutes()
        {
            var product = new Member.Base.Api.Models.Serialize.ContentProviderProduct.Index();
            var changes = new List<string>();
            product.PropertyChanged += (s, e) => changes.Add(e.PropertyName);
            product.Quantity = 2;
            product.IsEditMode = true;
            // Each setter raises one change for its own property, in the order the properties were
            // set.
            Assert.Equal(new[] { "Quantity", "IsEditMode" }, changes);
            // Quantity is cart state only and is left out of the JSON.
            Assert.DoesNotContain("quantity", JsonConvert.SerializeObject(product, Settings));

            // 1500 seconds reads as 25 minutes.
            Assert.Equal("25 min", new Member.Base.Api.Models.Serialize.Workout.Show { TotalTime = 1500 }.TotalTimeInMinsTimeString);
        }

        /// <summary>
        /// Stands in for the server: records each path and answers with an empty reply.
        /// </summary>
        public class RecordingClient : DispatchProxy
        {
            /// <summary>
            /// Holds the first argument of every call, which this test reads as the request path.
            /// </summary>
            public List<string> Paths { get; } = new List<string>();

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                Paths.Add(args[0] as string);
                var returnType = targetMethod.ReturnType;
                // For Task<T>, T is only known at run time, so Task.FromResult<T> is built by
                // reflection and returns a new, empty T.
                if (returnType.IsGenericType && returnType.GetGenericTypeDefinition() == typeof(Task<>))
                {
                    var replyType = returnType.GetGenericArguments()[0];
                    return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(replyType)
                        .Invoke(null, new[] { Activator.CreateInstance(replyType) });
                }
                // A plain Task completes at once; any other return type gets null.
                return returnType == typeof(Task) ? Task.CompletedTask : null;
            }
        }

        /// <summary>
        /// Registers the one proxy as the IServiceClient that anything resolved from the container
        /// receives.
        /// </summary>
        private class ClientRegistrator : IDependencyRegistrator
        {
            private readonly IServiceClient _client;

            public ClientRegistrator(IServiceClient client) => _client = client;

            public void RegisterTypes(IDependencyContainer c) => c.RegisterSingle(_client);
        }
    }
}
