// Stand-in for MvvmCross: finding the app's resource ids by name, and creating item views from templates.
using System;
using Android.Content;
using Android.Views;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;

namespace MvvmCross.Platforms.Android.Binding.ResourceHelpers
{
    /// <summary>Looks up "@layout/name" in the generated resource constants of the loaded assemblies.</summary>
    public static class MvxResourceIds
    {
        public static int Find(string reference)
        {
            var slash = reference.IndexOf('/');
            if (slash < 0)
                return 0;
            var kind = reference.Substring(1, slash - 1).TrimStart('+');
            var name = reference.Substring(slash + 1);
            var className = kind switch
            {
                "layout" => "Layout",
                "id" => "Id",
                "drawable" => "Drawable",
                "string" => "String",
                _ => char.ToUpperInvariant(kind[0]) + kind.Substring(1)
            };
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                var type = assembly.GetType("_Microsoft.Android.Resource.Designer.ResourceConstant+" + className, false);
                var field = type?.GetField(name);
                if (field != null)
                    return (int)field.GetValue(null);
            }
            return 0;
        }
    }
}

namespace MvvmCross.Platforms.Android.Binding.Generators
{
    public static class MvxListItemViewGenerator
    {
        /// <summary>An item view: the template inflated with a binding context of its own whose DataContext is the item.</summary>
        public static MvxListItemView Create(Context context, IMvxLayoutInflaterHolder layoutInflaterHolder, object dataContext, ViewGroup parent, int templateId) =>
            new MvxListItemView(context, layoutInflaterHolder, dataContext, parent, templateId);
    }
}
