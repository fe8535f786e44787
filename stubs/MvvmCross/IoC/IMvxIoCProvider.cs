// Stand-in for MvvmCross: the IoC container's interface (the overloads the app calls).
using System;

namespace MvvmCross.IoC
{
    public interface IMvxIoCProvider
    {
        bool CanResolve<T>() where T : class;
        bool CanResolve(Type type);

        T Resolve<T>() where T : class;
        object Resolve(Type type);

        bool TryResolve<T>(out T resolved) where T : class;
        bool TryResolve(Type type, out object resolved);

        T GetSingleton<T>() where T : class;
        object GetSingleton(Type type);

        T Create<T>() where T : class;
        object Create(Type type);

        /// <summary>Builds a new TType, handing its constructor the registered types it asks for.</summary>
        T IoCConstruct<T>() where T : class;
        object IoCConstruct(Type type);

        void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom;
        void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class;
        void RegisterType(Type type, Func<object> constructor);
        void RegisterType(Type tFrom, Type tTo);

        void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class;
        void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class;
        void RegisterSingleton(Type tInterface, object theObject);
        void RegisterSingleton(Type tInterface, Func<object> theConstructor);

        /// <summary>Builds TType now and registers that one instance for TInterface.</summary>
        TInterface ConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface;

        /// <summary>Registers TInterface so that TType is built on the first resolve, once.</summary>
        void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface;
        void LazyConstructAndRegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class;
        void LazyConstructAndRegisterSingleton<TInterface, TParameter1>(Func<TParameter1, TInterface> constructor)
            where TInterface : class where TParameter1 : class;
        void LazyConstructAndRegisterSingleton<TInterface, TParameter1, TParameter2>(Func<TParameter1, TParameter2, TInterface> constructor)
            where TInterface : class where TParameter1 : class where TParameter2 : class;
        void LazyConstructAndRegisterSingleton<TInterface, TParameter1, TParameter2, TParameter3>(Func<TParameter1, TParameter2, TParameter3, TInterface> constructor)
            where TInterface : class where TParameter1 : class where TParameter2 : class where TParameter3 : class;
    }

    public class MvxIoCResolveException : Exception
    {
        /// <summary>
        /// This stub takes the message as it is. MvvmCross's exception constructors also accept
        /// format arguments for the message.
        /// </summary>
        public MvxIoCResolveException(string message) : base(message)
        {
        }

        public MvxIoCResolveException(Exception innerException, string message) : base(message, innerException)
        {
        }
    }
}
