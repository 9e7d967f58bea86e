/*
 * The program's service container. Set maps an interface to a class that is built anew on each Get;
 * RegisterInstance hands out one object; any other concrete class, public or internal, is built
 * through its public constructor with the most parameters, each parameter resolved the same way.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace BrisaVo.App
{
    public static class Di
    {
        private static readonly ConcurrentDictionary<Type, Func<object>> _registered =
            new ConcurrentDictionary<Type, Func<object>>();

        public static void Set<TI, TImpl>()
        {
            _registered[typeof(TI)] = () => Build(typeof(TImpl));
        }

        public static void RegisterInstance<T>(T instance)
        {
            _registered[typeof(T)] = () => instance;
        }

        public static T Get<T>()
        {
            return (T) Get(typeof(T));
        }

        private static object Get(Type type)
        {
            return _registered.TryGetValue(type, out var create) ? create() : Build(type);
        }

        private static object Build(Type type)
        {
            var ctor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            if (type.IsAbstract || ctor == null)
                throw new InvalidOperationException($"Nothing is registered for {type.FullName}");

            return ctor.Invoke(ctor.GetParameters().Select(p => Get(p.ParameterType)).ToArray());
        }
    }
}
