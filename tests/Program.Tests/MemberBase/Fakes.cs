using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

using App.Platform.Ioc;

namespace Program.Tests.MemberBase
{
    /// <summary>
    /// A stand-in for an app service interface: named members run the given handlers, the rest
    /// return empty values (completed tasks, nulls, zeros).
    /// </summary>
    public class Fake<T> : DispatchProxy where T : class
    {
        private Dictionary<string, Func<object[], object>> _handlers = new Dictionary<string, Func<object[], object>>();

        /// <summary>
        /// Handlers are keyed by member name; a property getter is "get_Name".
        /// </summary>
        public static T Create(params (string Name, Func<object[], object> Handler)[] handlers)
        {
            var fake = Create<T, Fake<T>>();
            foreach (var (name, handler) in handlers)
            {
                ((Fake<T>)(object)fake)._handlers[name] = handler;
            }
            return fake;
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            if (_handlers.TryGetValue(method.Name, out var handler))
            {
                return handler(args);
            }

            var type = method.ReturnType;
            if (type == typeof(void))
            {
                return null;
            }
            if (type == typeof(Task))
            {
                return Task.CompletedTask;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
            {
                var result = type.GenericTypeArguments[0];
                var value = result.IsValueType ? Activator.CreateInstance(result) : null;
                return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(result).Invoke(null, new[] { value });
            }
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }
    }

    /// <summary>
    /// Puts the given registrations into a fresh app container, as the platform does at start.
    /// Disposing it puts the earlier registrator back. Tests that use it share the "Resolver"
    /// collection, so they never run beside each other.
    /// </summary>
    public class TestRegistrator : IDependencyRegistrator, IDisposable
    {
        private readonly Action<IDependencyContainer> _register;
        private readonly IDependencyRegistrator _previous;

        private TestRegistrator(Action<IDependencyContainer> register, IDependencyRegistrator previous)
        {
            _register = register;
            _previous = previous;
        }

        public void RegisterTypes(IDependencyContainer c)
        {
            _register(c);
        }

        public static IDisposable Use(Action<IDependencyContainer> register)
        {
            var registrator = new TestRegistrator(register, Resolver.PlatformRegistrator);
            Resolver.PlatformRegistrator = registrator;
            Resolver.Invalidate();
            return registrator;
        }

        public void Dispose()
        {
            Resolver.PlatformRegistrator = _previous;
            Resolver.Invalidate();
        }
    }
}
