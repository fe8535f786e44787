// Stand-in for the Play In-App Review library (Com.Google.Android.Play.Core.Review, .Tasks): the review flow is requested and launched; the store shows it to the user and reports only that it ran.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Com.Google.Android.Play.Core.Tasks
{
    public interface IOnCompleteListener : IJavaObject
    {
        void OnComplete(Task task);
    }

    public class CompleteEventArgs : EventArgs
    {
        public CompleteEventArgs(Task p0) { P0 = p0; }
        public Task P0 { get; }
    }

    [Register("com/google/android/play/core/tasks/Task")]
    public class Task : Java.Lang.Object
    {
        readonly List<IOnCompleteListener> listeners = new List<IOnCompleteListener>();
        Java.Lang.Object result;
        Java.Lang.Exception exception;

        internal Task() { }

        public bool IsComplete { get; private set; }
        public bool IsSuccessful => IsComplete && exception == null;
        public Java.Lang.Exception Exception => exception;

        public Java.Lang.Object GetResult() => exception == null ? result : throw exception;
        /// <summary>
        /// The exception type is ignored here: a failed task rethrows its stored exception as is.
        /// </summary>
        public Java.Lang.Object GetResult(Java.Lang.Class exceptionType) => GetResult();

        public Task AddOnCompleteListener(IOnCompleteListener listener)
        {
            if (IsComplete)
            {
                new Handler(Looper.MainLooper).Post(() => listener.OnComplete(this));
            }
            else
            {
                listeners.Add(listener);
            }
            return this;
        }

        internal void Complete(Java.Lang.Object value, Java.Lang.Exception error)
        {
            if (IsComplete)
            {
                return;
            }
            IsComplete = true;
            result = value;
            exception = error;
            foreach (var listener in listeners)
            {
                new Handler(Looper.MainLooper).Post(() => listener.OnComplete(this));
            }
            listeners.Clear();
        }
    }
}

namespace Com.Google.Android.Play.Core.Review
{
    using Com.Google.Android.Play.Core.Tasks;

    [Register("com/google/android/play/core/review/ReviewInfo")]
    public sealed class ReviewInfo : Java.Lang.Object
    {
        internal ReviewInfo(string packageName) { PackageName = packageName; }
        public string PackageName { get; }
    }

    public interface IReviewManager : IJavaObject
    {
        Task RequestReviewFlow();
        Task LaunchReviewFlow(Activity activity, ReviewInfo reviewInfo);
    }

    [Register("com/google/android/play/core/review/ReviewManagerFactory")]
    public sealed class ReviewManagerFactory : Java.Lang.Object
    {
        public static IReviewManager Create(Context context) => new ReviewManager(context);

        sealed class ReviewManager : Java.Lang.Object, IReviewManager
        {
            readonly Context context;

            public ReviewManager(Context context) { this.context = context; }

            public Task RequestReviewFlow()
            {
                var task = new Task();
                // Completes at once with success and never contacts the Play Store; the library's
                // request runs asynchronously and can fail.
                task.Complete(new ReviewInfo(context?.PackageName), null);
                return task;
            }

            public Task LaunchReviewFlow(Activity activity, ReviewInfo reviewInfo)
            {
                var task = new Task();
                // Completes at once and shows no review dialog; the library's task completes only
                // after the flow has run.
                task.Complete(null, activity == null ? new Java.Lang.IllegalArgumentException("activity is null") : null);
                return task;
            }
        }
    }
}
