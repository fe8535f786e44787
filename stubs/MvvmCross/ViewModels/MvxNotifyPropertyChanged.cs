// Stand-in for MvvmCross: property change notification, raised on the main thread through the registered dispatcher.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MvvmCross.Base;

namespace MvvmCross.ViewModels
{
    public interface IMvxNotifyPropertyChanged : INotifyPropertyChanged
    {
        bool ShouldAlwaysRaiseInpcOnUserInterfaceThread();
        void ShouldAlwaysRaiseInpcOnUserInterfaceThread(bool value);

        Task RaisePropertyChanged<T>(Expression<Func<T>> property);
        Task RaisePropertyChanged([CallerMemberName] string whichProperty = "");
        Task RaisePropertyChanged(PropertyChangedEventArgs changedArgs);
        Task RaiseAllPropertiesChanged();
        bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null);
    }

    public abstract class MvxMainThreadDispatchingObject
    {
        protected IMvxMainThreadDispatcher Dispatcher => MvxSingleton<IMvxMainThreadDispatcher>.Instance;

        protected IMvxMainThreadAsyncDispatcher AsyncDispatcher => Dispatcher as IMvxMainThreadAsyncDispatcher;

        protected void InvokeOnMainThread(Action action, bool maskExceptions = true)
        {
            var dispatcher = Dispatcher;
            if (dispatcher == null)
                action();
            else
                dispatcher.RequestMainThreadAction(action, maskExceptions);
        }

        protected Task InvokeOnMainThreadAsync(Action action, bool maskExceptions = true)
        {
            var dispatcher = AsyncDispatcher;
            if (dispatcher == null)
            {
                action();
                return Task.CompletedTask;
            }
            return dispatcher.ExecuteOnMainThreadAsync(action, maskExceptions);
        }
    }

    public abstract class MvxNotifyPropertyChanged : MvxMainThreadDispatchingObject, IMvxNotifyPropertyChanged
    {
        private static readonly PropertyChangedEventArgs AllPropertiesChanged = new PropertyChangedEventArgs(string.Empty);

        private bool _shouldAlwaysRaiseInpcOnUserInterfaceThread = true;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool ShouldAlwaysRaiseInpcOnUserInterfaceThread() => _shouldAlwaysRaiseInpcOnUserInterfaceThread;

        public void ShouldAlwaysRaiseInpcOnUserInterfaceThread(bool value) => _shouldAlwaysRaiseInpcOnUserInterfaceThread = value;

        public Task RaisePropertyChanged<T>(Expression<Func<T>> property) =>
            RaisePropertyChanged(MvxPropertyNameExtensions.GetPropertyNameFromExpression(property));

        public virtual Task RaisePropertyChanged([CallerMemberName] string whichProperty = "") =>
            RaisePropertyChanged(new PropertyChangedEventArgs(whichProperty));

        public Task RaiseAllPropertiesChanged() => RaisePropertyChanged(AllPropertiesChanged);

        /// <summary>
        /// Raised inline on the main thread; from another thread the event is posted to the main
        /// thread and the task completes once it has been raised there.
        /// </summary>
        public virtual Task RaisePropertyChanged(PropertyChangedEventArgs changedArgs)
        {
            void Raise() => PropertyChanged?.Invoke(this, changedArgs);

            // No property-change interceptor is consulted here. MvvmCross lets a registered
            // IMvxInpcInterceptor decide whether each event is raised.
            var dispatcher = Dispatcher;
            if (!ShouldAlwaysRaiseInpcOnUserInterfaceThread() || dispatcher == null || dispatcher.IsOnMainThread)
            {
                Raise();
                return Task.CompletedTask;
            }
            return InvokeOnMainThreadAsync(Raise);
        }

        /// <summary>Stores the value and raises PropertyChanged, only when it differs from the stored one.</summary>
        public virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }
    }

    public static class MvxPropertyNameExtensions
    {
        public static string GetPropertyNameFromExpression<T>(this Expression<Func<T>> expression) =>
            GetMemberName(expression?.Body);

        public static string GetPropertyNameFromExpression<TSource, T>(this Expression<Func<TSource, T>> expression) =>
            GetMemberName(expression?.Body);

        internal static string GetMemberName(Expression body)
        {
            if (body is UnaryExpression unary && (unary.NodeType == ExpressionType.Convert || unary.NodeType == ExpressionType.ConvertChecked))
                body = unary.Operand;
            if (body is MemberExpression member)
                return member.Member.Name;
            throw new ArgumentException("The expression must name a property, e.g. () => Property");
        }
    }
}
