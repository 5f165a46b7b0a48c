using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using App.Platform.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Program.Tests.Platform
{
    /// <summary>
    /// An interface stand-in that answers the properties and methods it is given by name, and
    /// otherwise the empty value of the member's type (a completed task for async members).
    /// </summary>
    public class Fake<T> : DispatchProxy where T : class
    {
        private Dictionary<string, Func<object[], object>> _answers;

        public static T With(Dictionary<string, Func<object[], object>> answers = null)
        {
            var proxy = Create<T, Fake<T>>();
            ((Fake<T>)(object)proxy)._answers = answers ?? new Dictionary<string, Func<object[], object>>();
            return proxy;
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            var name = method.Name.StartsWith("get_") ? method.Name.Substring(4) : method.Name;
            if (_answers.TryGetValue(name, out var answer))
            {
                return answer(args);
            }

            var type = method.ReturnType;
            if (type == typeof(Task))
            {
                return Task.CompletedTask;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
            {
                var result = type.GetGenericArguments()[0];
                return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(result)
                    .Invoke(null, new[] { result.IsValueType ? Activator.CreateInstance(result) : null });
            }
            return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
        }
    }

    /// <summary>
    /// Registers what a test gives it, as the platform would, into a fresh Resolver container.
    /// </summary>
    public class TestRegistrator : IDependencyRegistrator
    {
        private readonly Action<IDependencyContainer> _register;

        private TestRegistrator(Action<IDependencyContainer> register) => _register = register;

        public void RegisterTypes(IDependencyContainer c) => _register(c);

        /// <summary>
        /// Rebuilds the Resolver's container with these registrations; disposing puts the old
        /// registrator back and drops the container.
        /// </summary>
        public static IDisposable Use(Action<IDependencyContainer> register)
        {
            var old = Resolver.PlatformRegistrator;
            Resolver.PlatformRegistrator = new TestRegistrator(register);
            Resolver.Invalidate();
            return new Restore(() =>
            {
                Resolver.PlatformRegistrator = old;
                Resolver.Invalidate();
            });
        }

        private class Restore : IDisposable
        {
            private readonly Action _action;
            public Restore(Action action) => _action = action;
            public void Dispose() => _action();
        }
    }

    /// <summary>
    /// The least of a Xamarin.Forms platform that the services under test touch: the platform's
    /// name and running work on "the main thread" (here, the caller's).
    /// </summary>
    public class TestPlatformServices : IPlatformServices
    {
        /// <summary>
        /// Installs it unless a platform is already there.
        /// </summary>
        public static void Ensure()
        {
            try
            {
                _ = Device.PlatformServices;
            }
            catch (InvalidOperationException)
            {
                Device.PlatformServices = new TestPlatformServices();
            }
        }

        public bool IsInvokeRequired => false;
        public string RuntimePlatform => Device.Android;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public void BeginInvokeOnMainThread(Action action) => action();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public Ticker CreateTicker() => throw new NotSupportedException();
        public string GetHash(string input) => throw new NotSupportedException();
        public string GetMD5Hash(string input) => throw new NotSupportedException();
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
        public Color GetNamedColor(string name) => Color.Default;
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();
        public Task<System.IO.Stream> GetStreamAsync(Uri uri, System.Threading.CancellationToken cancellationToken) => throw new NotSupportedException();
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri uri) => throw new NotSupportedException();
        public void QuitApplication() => throw new NotSupportedException();
        public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
    }
}
