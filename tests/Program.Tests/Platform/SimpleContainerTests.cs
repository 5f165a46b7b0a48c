/*
 * Tests SimpleContainer with two IGreeting implementations told apart by their Text. Plain
 * registrations, registrations made through IDependencyRegistrator passes and collection
 * registrations are each covered. The tests fix that the last registration for a service wins and
 * that Register gives a new instance on each resolve. They also fix that RegisterSingle with an
 * instance returns that instance, and that collections keep their order and their instances.
 */
using System;
using System.Linq;
using App.Platform.Ioc;
using App.Platform.Ioc.SimpleDI;
using Xunit;

namespace Program.Tests.Platform
{
    /// <summary>
    /// The container lets a later registration replace an earlier one; that is how the platform's
    /// services win over the application's.
    /// </summary>
    public class SimpleContainerTests
    {
        public interface IGreeting
        {
            string Text { get; }
        }

        public class Hello : IGreeting
        {
            public string Text => "hello";
        }

        public class Hi : IGreeting
        {
            public string Text => "hi";
        }

        /// <summary>
        /// Wraps a lambda, so each test can pass its own registrations to InitializeRegistrations.
        /// </summary>
        private class Registrator : IDependencyRegistrator
        {
            private readonly Action<IDependencyContainer> _register;
            public Registrator(Action<IDependencyContainer> register) => _register = register;
            public void RegisterTypes(IDependencyContainer c) => _register(c);
        }

        [Fact]
        public void A_later_registration_replaces_an_earlier_one()
        {
            var c = new SimpleContainer();
            c.Register<IGreeting, Hello>();
            c.Register<IGreeting, Hi>();

            Assert.Equal("hi", c.Resolve<IGreeting>().Text);
            // Two resolves give two objects, so Register creates a new instance every time.
            Assert.NotSame(c.Resolve<IGreeting>(), c.Resolve<IGreeting>());
            Assert.True(c.IsRegistered<IGreeting>());
        }

        [Fact]
        public void The_platform_registrations_override_the_application_ones()
        {
            var c = new SimpleContainer();
            var platformGreeting = new Hi();
            // The passes run in order: first the application's, then the platform's, which
            // replaces it. A null pass is accepted and leaves the platform's instance in place.
            c.InitializeRegistrations(new Registrator(app => app.RegisterSingle<IGreeting, Hello>()));
            c.InitializeRegistrations(new Registrator(platform => platform.RegisterSingle<IGreeting>(platformGreeting)));
            c.InitializeRegistrations(null);

            Assert.Same(platformGreeting, c.Resolve<IGreeting>());
            // The non-generic Resolve returns the same registered instance.
            Assert.Same(platformGreeting, c.Resolve(typeof(IGreeting)));
        }

        [Fact]
        public void A_collection_keeps_every_appended_implementation_once()
        {
            var c = new SimpleContainer();
            c.RegisterCollection<IGreeting, Hello>();
            c.RegisterCollection<IGreeting, Hi>();

            var all = c.ResolveAll<IGreeting>().ToArray();

            // Implementations come back in the order they were appended.
            Assert.Equal(new[] { "hello", "hi" }, all.Select(x => x.Text));
            // A second ResolveAll returns the same instances, not new ones.
            Assert.Same(all[0], c.ResolveAll<IGreeting>().First());
        }
    }
}
