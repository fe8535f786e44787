// Stand-in for AndroidX WorkManager (AndroidX.Work): keeps the work requests enqueued under their unique names; workers return their result.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Java.Util.Concurrent;

namespace AndroidX.Work
{
    public enum ExistingPeriodicWorkPolicy { Replace, Keep, Update, CancelAndReenqueue }

    [Register("androidx/work/WorkerParameters")]
    public sealed class WorkerParameters : Java.Lang.Object
    {
        internal WorkerParameters(Guid id, ICollection<string> tags) { Id = id; Tags = tags; }
        public Guid Id { get; }
        public ICollection<string> Tags { get; }
    }

    [Register("androidx/work/ListenableWorker")]
    public abstract class ListenableWorker : Java.Lang.Object
    {
        protected ListenableWorker(Context appContext, WorkerParameters workerParams)
        {
            ApplicationContext = appContext;
            Parameters = workerParams;
        }

        protected ListenableWorker(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Context ApplicationContext { get; }
        public WorkerParameters Parameters { get; }

        /// <summary>The outcome of a run of the worker.</summary>
        public abstract class Result : Java.Lang.Object
        {
            public static Result InvokeSuccess() => new Success();
            public static Result InvokeFailure() => new Failure();

            public sealed class Success : Result { }
            public sealed class Failure : Result { }
        }
    }

    [Register("androidx/work/Worker")]
    public abstract class Worker : ListenableWorker
    {
        protected Worker(Context context, WorkerParameters workerParams) : base(context, workerParams) { }
        protected Worker(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public abstract Result DoWork();
    }

    [Register("androidx/work/WorkRequest")]
    public abstract class WorkRequest : Java.Lang.Object
    {
        protected WorkRequest(Type workerType, TimeSpan initialDelay)
        {
            Id = Guid.NewGuid();
            WorkerType = workerType;
            InitialDelay = initialDelay;
        }

        public Guid Id { get; }
        public Type WorkerType { get; }
        public TimeSpan InitialDelay { get; }
    }

    [Register("androidx/work/PeriodicWorkRequest")]
    public sealed class PeriodicWorkRequest : WorkRequest
    {
        internal PeriodicWorkRequest(Type workerType, TimeSpan interval, TimeSpan initialDelay) : base(workerType, initialDelay)
        {
            RepeatInterval = interval;
        }

        public TimeSpan RepeatInterval { get; }

        public sealed class Builder : Java.Lang.Object
        {
            readonly Type workerType;
            readonly TimeSpan interval;
            TimeSpan initialDelay = TimeSpan.Zero;

            Builder(Type workerType, TimeSpan interval)
            {
                this.workerType = workerType;
                this.interval = interval;
            }

            /// <summary>
            /// No lower bound is applied to the interval here, unlike AndroidX, which raises any
            /// repeat interval under 15 minutes to 15 minutes.
            /// </summary>
            public static Builder From<T>(long repeatInterval, TimeUnit repeatIntervalTimeUnit) where T : ListenableWorker =>
                new Builder(typeof(T), Span(repeatInterval, repeatIntervalTimeUnit));

            public Builder SetInitialDelay(long duration, TimeUnit timeUnit)
            {
                initialDelay = Span(duration, timeUnit);
                return this;
            }

            public WorkRequest Build() => new PeriodicWorkRequest(workerType, interval, initialDelay);

            static TimeSpan Span(long amount, TimeUnit unit) => unit switch
            {
                TimeUnit.Nanoseconds => TimeSpan.FromTicks(amount / 100),
                TimeUnit.Microseconds => TimeSpan.FromTicks(amount * 10),
                TimeUnit.Milliseconds => TimeSpan.FromMilliseconds(amount),
                TimeUnit.Seconds => TimeSpan.FromSeconds(amount),
                TimeUnit.Minutes => TimeSpan.FromMinutes(amount),
                TimeUnit.Hours => TimeSpan.FromHours(amount),
                _ => TimeSpan.FromDays(amount),
            };
        }
    }

    /// <summary>Keeps the scheduled work; unique work of the same name is replaced or kept as the policy says.</summary>
    [Register("androidx/work/WorkManager")]
    public sealed class WorkManager : Java.Lang.Object
    {
        static WorkManager instance;
        readonly Dictionary<string, WorkRequest> uniqueWork = new Dictionary<string, WorkRequest>();

        WorkManager(Context context) { Context = context; }

        public Context Context { get; }

        public static WorkManager GetInstance(Context context) => instance ??= new WorkManager(context.ApplicationContext ?? context);

        public IReadOnlyDictionary<string, WorkRequest> UniqueWork => uniqueWork;

        public IOperation EnqueueUniquePeriodicWork(string uniqueWorkName, ExistingPeriodicWorkPolicy policy, PeriodicWorkRequest request)
        {
            // Every policy but Keep overwrites the stored request, and nothing is scheduled or
            // run, unlike WorkManager, which runs the worker's DoWork once each period.
            if (policy != ExistingPeriodicWorkPolicy.Keep || !uniqueWork.ContainsKey(uniqueWorkName))
            {
                uniqueWork[uniqueWorkName] = request;
            }
            // The returned operation carries no state or result, unlike WorkManager's Operation.
            return new Operation();
        }

        sealed class Operation : Java.Lang.Object, IOperation
        {
        }
    }

    public interface IOperation : IJavaObject
    {
    }
}
