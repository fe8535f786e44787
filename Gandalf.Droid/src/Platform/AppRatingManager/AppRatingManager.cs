/*
 * Shows the Google Play in-app review. It requests a review flow and, once that request succeeds,
 * launches the flow on the current activity. The returned Task is already complete when it comes
 * back: it waits for neither the request nor the review, and it never reports the outcome.
 */
using Android.Runtime;
using Com.Google.Android.Play.Core.Review;
using Com.Google.Android.Play.Core.Tasks;
using Gandalf.Managers.AppRatingManager;
using Java.Lang;

namespace Gandalf.Droid.Platform.AppRatingManager;

public class AppRatingManager : Managers.AppRatingManager.AppRatingManager
{
    public AppRatingManager(global::Persistence.IPersistenceManager persistenceManager) : base(persistenceManager)
    {
    }

    protected override System.Threading.Tasks.Task DisplayStoreReview()
    {
        var manager = ReviewManagerFactory.Create(Android.App.Application.Context);
        var requestTask = manager?.RequestReviewFlow();

        // A request that has already finished unsuccessfully ends here without a listener. A
        // request that is still pending falls through and is handled by the listener.
        if (requestTask is { IsComplete: true } && requestTask is { IsSuccessful: false })
        {
            return System.Threading.Tasks.Task.CompletedTask;
        }

        requestTask.AddOnCompleteListener(new OnCompleteListenerImplementor(args =>
        {
            if (args.P0.IsSuccessful)
            {
                // The Java result is fetched as ReviewInfo through its Java class. A null result,
                // or one of a different type, launches nothing.
                var reviewInfo = args.P0.GetResult(Class.FromType(typeof(ReviewInfo))) as ReviewInfo;

                if (reviewInfo != null)
                {
                    manager.LaunchReviewFlow(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity, reviewInfo);
                }
            }
        }));

        return System.Threading.Tasks.Task.CompletedTask;
    }

    /// <summary>
    /// Adapts a C# delegate to the Play Core IOnCompleteListener interface. Deriving from
    /// Java.Lang.Object gives it the Java peer that a Java listener needs.
    /// </summary>
    private class OnCompleteListenerImplementor : Java.Lang.Object, IOnCompleteListener
    {
        private readonly System.Action<CompleteEventArgs> _handler;

        public OnCompleteListenerImplementor(System.Action<CompleteEventArgs> handler)
        {
            _handler = handler;
        }

        public void OnComplete(Com.Google.Android.Play.Core.Tasks.Task task)
        {
            _handler?.Invoke(new CompleteEventArgs(task));
        }
    }
}
