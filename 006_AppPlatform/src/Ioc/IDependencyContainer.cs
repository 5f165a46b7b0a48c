using System;

namespace App.Platform.Ioc
{
    /// <summary>
    /// Takes registrations; a later registration of a service type replaces the earlier one.
    /// </summary>
    public interface IDependencyContainer
    {
        Forms.AppDomain AppDomain { get; set; }

        IDependencyContainer Register(Type type);

        IDependencyContainer Register<T>(T instance) where T : class;

        IDependencyContainer Register<T, TImpl>() where T : class where TImpl : class, T;

        IDependencyContainer RegisterSingle<T>(T instance) where T : class;

        IDependencyContainer RegisterSingle<T, TImpl>() where T : class where TImpl : class, T;

        IDependencyContainer RegisterCollection<T, TImpl>() where T : class where TImpl : class, T;

        void AutoregisterImplementations();
    }
}
