/*
 * Static entry point that lazily builds one SimpleContainer on first use and forwards each resolve
 * and lookup to it. Registrations come first from the current Forms application and then from
 * PlatformRegistrator. Because the container allows overriding, platform entries replace
 * application entries for the same service. PlatformRegistrator must be assigned before the first
 * resolve, or after an Invalidate, to be included.
 */
using System;
using System.Collections.Generic;
using App.Platform.Ioc.SimpleDI;
using Xamarin.Forms;

namespace App.Platform.Ioc
{
    public static class Resolver
    {
        private static readonly object SyncObject = new object();

        private static IResolver _container;

        private static IResolver Container
        {
            get
            {
                // Double-checked locking, so only one thread builds the container while later
                // reads skip the lock.
                if (_container == null)
                {
                    lock (SyncObject)
                    {
                        if (_container == null)
                        {
                            _container = InitializeContainer();
                        }
                    }
                }
                return _container;
            }
        }
       
        public static IDependencyRegistrator PlatformRegistrator;

        /// <summary>
        /// The next access rebuilds the container from the current application and registrator, so
        /// singletons from the old container are not reused.
        /// </summary>
        public static void Invalidate()
        {
            _container = null;
        }

        private static IResolver InitializeContainer()
        {
            var container = new SimpleContainer();
            // If the current application is not this platform's Application type, the cast yields
            // null and InitializeRegistrations skips it.
            container.InitializeRegistrations(Xamarin.Forms.Application.Current as Forms.Application);
            container.InitializeRegistrations(PlatformRegistrator);
            return container;
        }

        public static T Resolve<T>() where T : class
        {
            return Container.Resolve<T>();
        }

        public static object Resolve(Type type)
        {
            return Container.Resolve(type);
        }

        public static IEnumerable<T> ResolveAll<T>() where T : class
        {
            return Container.ResolveAll<T>();
        }

        public static IEnumerable<object> ResolveAll(Type type)
        {
            return Container.ResolveAll(type);
        }

        public static bool IsRegistered(Type type)
        {
            return Container.IsRegistered(type);
        }

        public static bool IsRegistered<T>() where T : class
        {
            return Container.IsRegistered<T>();
        }
    }
}
