// A small stand-in for the TinyIoC container, written from how the app's code calls it (not TinyIoC's own source).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;

namespace TinyIoC
{
    /// <summary>
    /// Values for constructor parameters, keyed by parameter name. Given to Resolve, they fill the
    /// parameters of the constructor of the type being resolved; a factory registration receives
    /// them as its second argument (the app's factories pass them on to their own Resolve calls).
    /// </summary>
    public sealed class NamedParameterOverloads : Dictionary<string, object>
    {
        public NamedParameterOverloads()
        {
        }

        public NamedParameterOverloads(IDictionary<string, object> values) : base(values)
        {
        }
    }

    /// <summary>Thrown when the container cannot produce an instance of a type.</summary>
    public class TinyIoCResolutionException : Exception
    {
        public TinyIoCResolutionException(Type type)
            : this(type, null, null)
        {
        }

        public TinyIoCResolutionException(Type type, string reason)
            : this(type, reason, null)
        {
        }

        public TinyIoCResolutionException(Type type, string reason, Exception innerException)
            : base("Unable to resolve type: " + (type == null ? "(null)" : type.FullName)
                   + (string.IsNullOrEmpty(reason) ? "" : " (" + reason + ")"), innerException)
        {
            ResolvedType = type;
        }

        /// <summary>The type that was being resolved.</summary>
        public Type ResolvedType { get; }
    }

    /// <summary>Thrown when a registration or a change of its lifetime is not possible.</summary>
    public class TinyIoCRegistrationException : Exception
    {
        public TinyIoCRegistrationException(Type type, string reason)
            : base("Cannot register type " + (type == null ? "(null)" : type.FullName) + ": " + reason)
        {
            RegisteredType = type;
        }

        public Type RegisteredType { get; }
    }

    /// <summary>
    /// Returned by every Register call; sets the lifetime of that registration.
    /// </summary>
    public sealed class RegisterOptions
    {
        readonly TinyIoCContainer.Registration _registration;

        internal RegisterOptions(TinyIoCContainer.Registration registration)
        {
            _registration = registration;
        }

        /// <summary>
        /// One instance for every resolve: built (or, for a factory, obtained) at the first resolve
        /// and kept. A registered instance is already single, so nothing changes.
        /// </summary>
        public RegisterOptions AsSingleton()
        {
            _registration.SetSingleton(true);
            return this;
        }

        /// <summary>
        /// A new instance on every resolve. Not possible for a registered instance.
        /// </summary>
        public RegisterOptions AsMultiInstance()
        {
            _registration.SetSingleton(false);
            return this;
        }
    }

    /// <summary>
    /// The container. Lifetimes, unless changed with AsSingleton/AsMultiInstance:
    /// Register&lt;T&gt;(instance): always that instance.
    /// Register&lt;T&gt;(factory): the factory is called on every resolve.
    /// Register&lt;T&gt;() (concrete type): a new instance on every resolve.
    /// Register&lt;TRegister, TImplementation&gt;(): one shared instance (singleton).
    /// Unregistered concrete classes: a new instance on every resolve.
    /// Registering a type again replaces its previous registration.
    /// </summary>
    public sealed class TinyIoCContainer
    {
        static readonly TinyIoCContainer _current = new TinyIoCContainer();

        /// <summary>The application-wide container.</summary>
        public static TinyIoCContainer Current
        {
            get { return _current; }
        }

        static readonly NamedParameterOverloads NoOverloads = new NamedParameterOverloads();

        readonly object _registryLock = new object();
        // Held while a singleton is built, so each singleton is built once even when two threads
        // resolve it together. It is re-entrant, so a singleton whose constructor needs another
        // singleton is fine on the same thread.
        readonly object _singletonLock = new object();
        readonly Dictionary<Type, Registration> _registrations = new Dictionary<Type, Registration>();
        // Types being resolved on the current thread, to report a circular dependency instead of
        // overflowing the stack.
        readonly ThreadLocal<HashSet<Type>> _resolving = new ThreadLocal<HashSet<Type>>(() => new HashSet<Type>());

        public TinyIoCContainer()
        {
        }

        #region Register

        /// <summary>Registers an instance: every resolve of T returns it.</summary>
        public RegisterOptions Register<T>(T instance) where T : class
        {
            if (instance == null)
                throw new ArgumentNullException(nameof(instance));
            return Add(typeof(T), new Registration(typeof(T), Kind.Instance, null, null, instance, true));
        }

        /// <summary>
        /// Registers a factory, called with this container and the resolve's overloads on every
        /// resolve of T (once only after AsSingleton).
        /// </summary>
        public RegisterOptions Register<T>(Func<TinyIoCContainer, NamedParameterOverloads, T> factory) where T : class
        {
            if (factory == null)
                throw new ArgumentNullException(nameof(factory));
            return Add(typeof(T), new Registration(typeof(T), Kind.Factory, null, (c, o) => factory(c, o), null, false));
        }

        /// <summary>
        /// Registers a concrete class, built by constructor injection. A new instance on every
        /// resolve unless AsSingleton.
        /// </summary>
        public RegisterOptions Register<T>() where T : class
        {
            CheckConstructable(typeof(T), typeof(T));
            return Add(typeof(T), new Registration(typeof(T), Kind.Type, typeof(T), null, null, false));
        }

        /// <summary>
        /// Registers TImplementation, built by constructor injection, as the answer for
        /// TRegister. One shared instance unless AsMultiInstance.
        /// </summary>
        public RegisterOptions Register<TRegister, TImplementation>()
            where TRegister : class
            where TImplementation : class, TRegister
        {
            CheckConstructable(typeof(TRegister), typeof(TImplementation));
            return Add(typeof(TRegister), new Registration(typeof(TRegister), Kind.Type, typeof(TImplementation), null, null, true));
        }

        RegisterOptions Add(Type type, Registration registration)
        {
            lock (_registryLock)
                _registrations[type] = registration;
            return new RegisterOptions(registration);
        }

        static void CheckConstructable(Type registered, Type implementation)
        {
            string why;
            if (!IsConstructable(implementation, out why))
                throw new TinyIoCRegistrationException(registered, implementation.FullName + " " + why);
        }

        #endregion

        #region Resolve

        /// <summary>Resolves T: its registration, or an unregistered concrete class built by constructor injection.</summary>
        public T Resolve<T>()
        {
            return (T)ResolveType(typeof(T), NoOverloads);
        }

        /// <summary>
        /// Resolves T. The overloads fill parameters of the same name in the constructor of the
        /// type being built, and are handed to a factory registration.
        /// </summary>
        public T Resolve<T>(NamedParameterOverloads overloads)
        {
            return (T)ResolveType(typeof(T), overloads ?? NoOverloads);
        }

        object ResolveType(Type type, NamedParameterOverloads overloads)
        {
            var resolving = _resolving.Value;
            if (!resolving.Add(type))
                throw new TinyIoCResolutionException(type, "circular dependency");
            try
            {
                var registration = Find(type);
                if (registration != null)
                    return registration.Get(this, overloads);

                string why;
                if (!IsConstructable(type, out why))
                    throw new TinyIoCResolutionException(type, "not registered, and " + why);
                return Construct(type, overloads);
            }
            finally
            {
                resolving.Remove(type);
            }
        }

        Registration Find(Type type)
        {
            lock (_registryLock)
            {
                Registration registration;
                return _registrations.TryGetValue(type, out registration) ? registration : null;
            }
        }

        /// <summary>
        /// Builds type with its public constructor that has the most parameters that can all be
        /// resolved (by name from the overloads, else by type from the container).
        /// </summary>
        object Construct(Type type, NamedParameterOverloads overloads)
        {
            var reasons = new StringBuilder();
            var visiting = new HashSet<Type>(_resolving.Value);
            foreach (var ctor in Constructors(type))
            {
                string why;
                if (CanFill(ctor, overloads, visiting, out why))
                    return Invoke(type, ctor, overloads);
                reasons.Append(reasons.Length == 0 ? "" : "; ").Append(Describe(ctor)).Append(": ").Append(why);
            }
            throw new TinyIoCResolutionException(type, "no public constructor whose parameters can all be resolved: " + reasons);
        }

        object Invoke(Type type, ConstructorInfo ctor, NamedParameterOverloads overloads)
        {
            var parameters = ctor.GetParameters();
            var args = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                object value;
                if (overloads.TryGetValue(parameters[i].Name, out value))
                    args[i] = value;
                else
                    // The overloads belong to this constructor only; its dependencies are resolved
                    // without them.
                    args[i] = ResolveType(parameters[i].ParameterType, NoOverloads);
            }
            try
            {
                return ctor.Invoke(args);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                // The constructor's own exception goes to the caller as it was thrown.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        bool CanFill(ConstructorInfo ctor, NamedParameterOverloads overloads, HashSet<Type> visiting, out string why)
        {
            foreach (var parameter in ctor.GetParameters())
            {
                object value;
                if (overloads.TryGetValue(parameter.Name, out value))
                {
                    if (Fits(parameter.ParameterType, value))
                        continue;
                    why = "overload '" + parameter.Name + "' is not a " + parameter.ParameterType.FullName;
                    return false;
                }
                string inner;
                if (!CanResolve(parameter.ParameterType, visiting, out inner))
                {
                    why = "cannot resolve " + parameter.ParameterType.FullName + " " + parameter.Name + " (" + inner + ")";
                    return false;
                }
            }
            why = null;
            return true;
        }

        /// <summary>Whether type can be resolved without overloads, checked without building anything.</summary>
        bool CanResolve(Type type, HashSet<Type> visiting, out string why)
        {
            var registration = Find(type);
            if (registration != null && !registration.NeedsConstruction)
            {
                why = null;
                return true;
            }
            var target = registration != null ? registration.Implementation : type;
            if (registration == null && !IsConstructable(target, out why))
            {
                why = "not registered, and " + why;
                return false;
            }
            if (!visiting.Add(type))
            {
                why = "circular dependency";
                return false;
            }
            try
            {
                var reasons = new StringBuilder();
                foreach (var ctor in Constructors(target))
                {
                    string inner;
                    if (CanFill(ctor, NoOverloads, visiting, out inner))
                    {
                        why = null;
                        return true;
                    }
                    reasons.Append(reasons.Length == 0 ? "" : "; ").Append(Describe(ctor)).Append(": ").Append(inner);
                }
                why = "no usable constructor: " + reasons;
                return false;
            }
            finally
            {
                visiting.Remove(type);
            }
        }

        static bool Fits(Type parameterType, object value)
        {
            if (value == null)
                return !parameterType.IsValueType || Nullable.GetUnderlyingType(parameterType) != null;
            return parameterType.IsInstanceOfType(value);
        }

        /// <summary>Concrete classes with a public constructor; not strings, delegates or arrays.</summary>
        static bool IsConstructable(Type type, out string why)
        {
            if (!type.IsClass || type.IsAbstract)
                why = "it is not a concrete class";
            else if (type.ContainsGenericParameters)
                why = "it is an open generic type";
            else if (type == typeof(string) || type.IsArray || typeof(Delegate).IsAssignableFrom(type))
                why = "it is not a type the container builds";
            else if (type.GetConstructors(BindingFlags.Public | BindingFlags.Instance).Length == 0)
                why = "it has no public constructor";
            else
                why = null;
            return why == null;
        }

        static IEnumerable<ConstructorInfo> Constructors(Type type)
        {
            return type.GetConstructors(BindingFlags.Public | BindingFlags.Instance)
                       .OrderByDescending(c => c.GetParameters().Length);
        }

        static string Describe(ConstructorInfo ctor)
        {
            return ctor.DeclaringType.Name + "(" + string.Join(", ", ctor.GetParameters().Select(p => p.ParameterType.Name + " " + p.Name)) + ")";
        }

        #endregion

        internal enum Kind
        {
            Instance,
            Factory,
            Type,
        }

        internal sealed class Registration
        {
            readonly Type _registered;
            readonly Kind _kind;
            readonly Func<TinyIoCContainer, NamedParameterOverloads, object> _factory;
            readonly object _sync = new object();
            bool _singleton;
            bool _hasInstance;
            object _instance;

            internal Registration(Type registered, Kind kind, Type implementation,
                                  Func<TinyIoCContainer, NamedParameterOverloads, object> factory,
                                  object instance, bool singleton)
            {
                _registered = registered;
                _kind = kind;
                Implementation = implementation;
                _factory = factory;
                _instance = instance;
                _hasInstance = kind == Kind.Instance;
                _singleton = singleton;
            }

            /// <summary>The class built by constructor injection (type registrations only).</summary>
            internal Type Implementation { get; }

            /// <summary>True when a resolve would run constructor injection.</summary>
            internal bool NeedsConstruction
            {
                get
                {
                    lock (_sync)
                        return _kind == Kind.Type && !(_singleton && _hasInstance);
                }
            }

            internal void SetSingleton(bool singleton)
            {
                if (_kind == Kind.Instance)
                {
                    if (!singleton)
                        throw new TinyIoCRegistrationException(_registered, "a registered instance cannot be multi-instance");
                    return;
                }
                lock (_sync)
                {
                    _singleton = singleton;
                    if (!singleton)
                    {
                        _hasInstance = false;
                        _instance = null;
                    }
                }
            }

            internal object Get(TinyIoCContainer container, NamedParameterOverloads overloads)
            {
                bool singleton;
                lock (_sync)
                {
                    if (_hasInstance && (_singleton || _kind == Kind.Instance))
                        return _instance;
                    singleton = _singleton;
                }
                if (!singleton)
                    return Create(container, overloads);

                lock (container._singletonLock)
                {
                    lock (_sync)
                        if (_hasInstance && _singleton)
                            return _instance;
                    var created = Create(container, overloads);
                    lock (_sync)
                    {
                        if (_singleton)
                        {
                            _instance = created;
                            _hasInstance = true;
                        }
                    }
                    return created;
                }
            }

            object Create(TinyIoCContainer container, NamedParameterOverloads overloads)
            {
                if (_kind == Kind.Factory)
                    return _factory(container, overloads);
                return container.Construct(Implementation, overloads);
            }
        }
    }
}
