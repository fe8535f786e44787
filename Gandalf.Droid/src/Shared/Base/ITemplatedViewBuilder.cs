/*
 * Declares one step that prepares a bindable view for a given source object.
 */
using Android.Content;
using Android.Views;

namespace Gandalf.Droid.Shared.Base
{
    public interface ITemplatedViewBuilder
    {
        void PrepareTemplatedView(View bindableView, object source);
    }
}
