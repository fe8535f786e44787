/*
 * Adds a child view to the group, creating it through its Context constructor when none is passed,
 * and sets its Id (default -1).
 */
using Android.Views;

namespace Gandalf.Droid
{
    public static class ViewGroupExtensions
    {
        public static T InitAndAdd<T>(this ViewGroup viewGroup, int id = -1, T toAdd = null)
            where T : View
        {
            if(toAdd == null)
                toAdd = System.Activator.CreateInstance(typeof(T),
					viewGroup.Context) as T;

			viewGroup.AddView(toAdd);
			toAdd.Id = id;
            return toAdd;
        }
    }
}
