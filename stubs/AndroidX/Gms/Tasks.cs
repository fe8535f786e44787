// Stand-in for Google Play services Tasks (Android.Gms.Tasks): a task completed with a result or an exception, whose listeners run on the main loop.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Android.OS;
using Android.Runtime;

namespace Android.Gms.Tasks
{
    public interface IOnSuccessListener : IJavaObject
    {
        void OnSuccess(Java.Lang.Object result);
    }

    public interface IOnFailureListener : IJavaObject
    {
        void OnFailure(Java.Lang.Exception e);
    }

    public interface IOnCompleteListener : IJavaObject
    {
        void OnComplete(Task task);
    }

    public interface IOnCanceledListener : IJavaObject
    {
        void OnCanceled();
    }

    [Register("com/google/android/gms/tasks/Task")]
    public abstract class Task : Java.Lang.Object
    {
        public abstract bool IsComplete { get; }
        public abstract bool IsSuccessful { get; }
        public abstract bool IsCanceled { get; }
        public abstract Java.Lang.Exception Exception { get; }
        public abstract Java.Lang.Object Result { get; }

        public abstract Task AddOnSuccessListener(IOnSuccessListener listener);
        public abstract Task AddOnFailureListener(IOnFailureListener listener);
        public abstract Task AddOnCompleteListener(IOnCompleteListener listener);
        public abstract Task AddOnCanceledListener(IOnCanceledListener listener);

        /// <summary>
        /// exceptionType is ignored because this just reads Result, so a failed task throws
        /// RuntimeExecutionException; the library throws the stored exception itself when it is of
        /// the given type.
        /// </summary>
        public Java.Lang.Object GetResult(Java.Lang.Class exceptionType) => Result;

        /// <summary>Lets a task be awaited: the result, or the task's exception thrown.</summary>
        public TaskAwaiter<Java.Lang.Object> GetAwaiter()
        {
            var source = new System.Threading.Tasks.TaskCompletionSource<Java.Lang.Object>();
            AddOnCompleteListener(new CompleteListener(t =>
            {
                if (t.IsCanceled) source.TrySetCanceled();
                else if (t.IsSuccessful) source.TrySetResult(t.Result);
                else source.TrySetException(t.Exception ?? new Java.Lang.Exception("Task failed"));
            }));
            return source.Task.GetAwaiter();
        }

        sealed class CompleteListener : Java.Lang.Object, IOnCompleteListener
        {
            readonly Action<Task> action;
            public CompleteListener(Action<Task> action) { this.action = action; }
            public void OnComplete(Task task) => action(task);
        }
    }

    /// <summary>The task its source completes.</summary>
    internal sealed class CompletableTask : Task
    {
        readonly object gate = new object();
        readonly List<Action> pending = new List<Action>();
        bool complete;
        bool canceled;
        Java.Lang.Exception exception;
        Java.Lang.Object result;

        public override bool IsComplete { get { lock (gate) return complete; } }
        public override bool IsSuccessful { get { lock (gate) return complete && !canceled && exception == null; } }
        public override bool IsCanceled { get { lock (gate) return canceled; } }
        public override Java.Lang.Exception Exception { get { lock (gate) return exception; } }

        public override Java.Lang.Object Result
        {
            get
            {
                lock (gate)
                {
                    if (!complete) throw new Java.Lang.IllegalStateException("Task is not yet complete");
                    if (canceled) throw new Java.Lang.IllegalStateException("Task is already canceled.");
                    if (exception != null) throw new RuntimeExecutionException(exception);
                    return result;
                }
            }
        }

        internal bool TrySet(Java.Lang.Object value, Java.Lang.Exception error, bool cancel)
        {
            List<Action> run;
            lock (gate)
            {
                if (complete) return false;
                complete = true;
                result = value;
                exception = error;
                canceled = cancel;
                run = new List<Action>(pending);
                pending.Clear();
            }
            foreach (var action in run) Post(action);
            return true;
        }

        static void Post(Action action) => new Handler(Looper.MainLooper).Post(action);

        void WhenComplete(Action action)
        {
            lock (gate)
            {
                if (!complete)
                {
                    pending.Add(action);
                    return;
                }
            }
            Post(action);
        }

        public override Task AddOnSuccessListener(IOnSuccessListener listener)
        {
            WhenComplete(() => { if (IsSuccessful) listener.OnSuccess(result); });
            return this;
        }

        public override Task AddOnFailureListener(IOnFailureListener listener)
        {
            WhenComplete(() => { if (!IsCanceled && Exception != null) listener.OnFailure(Exception); });
            return this;
        }

        public override Task AddOnCompleteListener(IOnCompleteListener listener)
        {
            WhenComplete(() => listener.OnComplete(this));
            return this;
        }

        public override Task AddOnCanceledListener(IOnCanceledListener listener)
        {
            WhenComplete(() => { if (IsCanceled) listener.OnCanceled(); });
            return this;
        }
    }

    [Register("com/google/android/gms/tasks/TaskCompletionSource")]
    public class TaskCompletionSource : Java.Lang.Object
    {
        readonly CompletableTask task = new CompletableTask();

        public Task Task => task;
        public void SetResult(Java.Lang.Object result) { if (!task.TrySet(result, null, false)) throw new Java.Lang.IllegalStateException("Task is already complete"); }
        public bool TrySetResult(Java.Lang.Object result) => task.TrySet(result, null, false);
        public void SetException(Java.Lang.Exception e) { if (!task.TrySet(null, e, false)) throw new Java.Lang.IllegalStateException("Task is already complete"); }
        public bool TrySetException(Java.Lang.Exception e) => task.TrySet(null, e, false);
        internal bool TrySetCanceled() => task.TrySet(null, null, true);
    }

    [Register("com/google/android/gms/tasks/Tasks")]
    public sealed class Tasks : Java.Lang.Object
    {
        public static Task ForResult(Java.Lang.Object result)
        {
            var source = new TaskCompletionSource();
            source.SetResult(result);
            return source.Task;
        }
    }

    [Register("com/google/android/gms/tasks/RuntimeExecutionException")]
    public class RuntimeExecutionException : Java.Lang.RuntimeException
    {
        public RuntimeExecutionException(Java.Lang.Throwable cause) : base(cause?.Message) { Cause = cause; }
        public Java.Lang.Throwable Cause { get; }
    }
}
