/*
 * Declares service lookup by generic type or by Type, returning one instance or every
 * registration, and checks for a registration; the generic forms accept reference types only.
 */
using System;
using System.Collections.Generic;

namespace App.Platform.Ioc
{
    /// <summary>
    /// Resolves registered services.
    /// </summary>
    public interface IResolver
    {
        T Resolve<T>() where T : class;

        object Resolve(Type type);

        IEnumerable<T> ResolveAll<T>() where T : class;

        IEnumerable<object> ResolveAll(Type type);

        bool IsRegistered(Type type);

        bool IsRegistered<T>() where T : class;
    }
}
