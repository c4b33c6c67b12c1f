// Stand-in for the TinyIoC package (not served here): a container that registers instances or types
// and resolves them. Written for LANDELIN from its calls.
using System;
using System.Collections.Generic;

namespace TinyIoC
{
    public class TinyIoCContainer
    {
        readonly Dictionary<Type, Func<object>> _registrations = new Dictionary<Type, Func<object>>();

        public static TinyIoCContainer Current { get; } = new TinyIoCContainer();

        public void Register<TRegister>(TRegister instance) where TRegister : class
        {
            lock (_registrations)
                _registrations[typeof(TRegister)] = () => instance;
        }

        public void Register<TRegister, TImplementation>() where TRegister : class where TImplementation : class, TRegister, new()
        {
            var instance = new Lazy<object>(() => new TImplementation());
            lock (_registrations)
                _registrations[typeof(TRegister)] = () => instance.Value;
        }

        public bool CanResolve<TResolve>() where TResolve : class
        {
            lock (_registrations)
                return _registrations.ContainsKey(typeof(TResolve));
        }

        /// <summary>
        /// This stub throws InvalidOperationException for any unregistered type, whereas TinyIoC
        /// throws TinyIoCResolutionException and can build unregistered concrete classes on its
        /// own. CanResolve here likewise sees only registrations.
        /// </summary>
        public TResolve Resolve<TResolve>() where TResolve : class
        {
            Func<object> factory;
            lock (_registrations)
                if (!_registrations.TryGetValue(typeof(TResolve), out factory))
                    throw new InvalidOperationException($"Unable to resolve type: {typeof(TResolve).FullName}");
            return (TResolve)factory();
        }
    }
}
