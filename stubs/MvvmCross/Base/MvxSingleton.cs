// Stand-in for MvvmCross: one instance per interface, published on construction.
using System;
using System.Collections.Generic;

namespace MvvmCross.Base
{
    public abstract class MvxSingleton : IDisposable
    {
        private static readonly List<MvxSingleton> Singletons = new List<MvxSingleton>();

        protected MvxSingleton()
        {
            lock (Singletons)
            {
                Singletons.Add(this);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
        }

        /// <summary>Forgets every singleton created so far (each one's Instance goes back to null).</summary>
        public static void ClearAllSingletons()
        {
            List<MvxSingleton> all;
            lock (Singletons)
            {
                all = new List<MvxSingleton>(Singletons);
                Singletons.Clear();
            }
            foreach (var singleton in all)
            {
                singleton.Dispose();
            }
        }
    }

    public abstract class MvxSingleton<TInterface> : MvxSingleton where TInterface : class
    {
        public static TInterface Instance { get; private set; }

        protected MvxSingleton()
        {
            // The newest instance is the one handed out.
            Instance = this as TInterface;
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && ReferenceEquals(Instance, this))
            {
                Instance = null;
            }
            base.Dispose(isDisposing);
        }
    }
}
