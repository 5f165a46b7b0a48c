/*
 * Wraps a SimpleInjector container behind this project's registration and resolve interfaces.
 * Register methods use SimpleInjector's default transient lifestyle and RegisterSingle methods use
 * singletons, and each returns this for chaining. AutoregisterImplementations scans
 * AppDomain.AppAssemblies for ProvidesAttribute, so AppDomain must be set before it is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace App.Platform.Ioc.SimpleDI
{
    public class SimpleContainer : IDependencyContainer, IResolver
    {
        private readonly SimpleInjector.Container _container;

        public Forms.AppDomain AppDomain { get; set; }

        public SimpleContainer()
        {
            _container = new SimpleInjector.Container();
            // A later registration for the same service replaces the earlier one instead of
            // throwing. Resolver relies on this so the platform registrator can override the
            // application's entries.
            _container.Options.AllowOverridingRegistrations = true;
            _container.Options.EnableAutoVerification = false;
        }

        public void InitializeRegistrations(IDependencyRegistrator dependenciesesRegistrator)
        {
            dependenciesesRegistrator?.RegisterTypes(this);
        }

        public IResolver GetResolver()
        {
            return this;
        }

        public IDependencyContainer Register(Type type)
        {
            _container.Register(type);
            return this;
        }

        public IDependencyContainer Register<T>(T instance) where T : class
        {
            // Registered as transient, but the delegate returns the captured object, so every
            // resolve yields that same instance.
            _container.Register(() => instance);
            return this;
        }

        public IDependencyContainer Register<T, TImpl>() where T : class where TImpl : class, T
        {
            _container.Register<T, TImpl>();
            return this;
        }

        public IDependencyContainer Register(Type type, Type impl)
        {
            _container.Register(type, impl);
            return this;
        }

        public IDependencyContainer RegisterSingle(Type type)
        {
            _container.RegisterSingleton(type, type);
            return this;
        }

        public IDependencyContainer RegisterSingle<T>(T instance) where T : class
        {
            _container.RegisterSingleton(() => instance);
            return this;
        }

        public IDependencyContainer RegisterSingle<T, TImpl>() where T : class where TImpl : class, T
        {
            _container.RegisterSingleton<T, TImpl>();
            return this;
        }

        public IDependencyContainer RegisterSingle(Type type, Type impl)
        {
            _container.RegisterSingleton(type, impl);
            return this;
        }

        public IDependencyContainer RegisterCollection<T, TImpl>() where T : class where TImpl : class, T
        {
            // Collection elements are always singletons and are read back through ResolveAll.
            _container.Collection.Append<T, TImpl>(SimpleInjector.Lifestyle.Singleton);
            return this;
        }

        public T Resolve<T>() where T : class
        {
            return _container.GetInstance<T>();
        }

        public object Resolve(Type type)
        {
            return _container.GetInstance(type);
        }

        public IEnumerable<T> ResolveAll<T>() where T : class
        {
            return _container.GetAllInstances<T>();
        }

        public IEnumerable<object> ResolveAll(Type type)
        {
            return _container.GetAllInstances(type);
        }

        public bool IsRegistered(Type type)
        {
            // Returns true when SimpleInjector can supply a registration for the type.
            return _container.GetRegistration(type) != null;
        }

        public bool IsRegistered<T>() where T : class
        {
            return _container.GetRegistration(typeof(T)) != null;
        }

        public void AutoregisterImplementations()
        {
            // A NullReferenceException is thrown here if AppDomain has not been assigned.
            foreach (var assembly in AppDomain.AppAssemblies)
            {
                foreach (var type in assembly.ExportedTypes)
                {
                    // Passing inherit false means attributes on base classes are ignored. A type
                    // carrying several attributes is registered once per provided service.
                    foreach (var att in type.GetTypeInfo().GetCustomAttributes(typeof(ProvidesAttribute), false).Cast<ProvidesAttribute>())
                    {
                        // With overriding allowed, when two types provide the same service, the
                        // one met later in AppAssemblies order wins. For example, a Member or Pro
                        // assembly entry replaces an App.Platform one.
                        _container.Register(att.Type, type, att.Singleton ? SimpleInjector.Lifestyle.Singleton : SimpleInjector.Lifestyle.Transient);
                    }
                }
            }
        }
    }
}
