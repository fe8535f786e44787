namespace Gandalf.Droid.Extensions;

public static class DrawableHelper
{
    //This is safe as long as all images in /Resources/Drawable begin with a non-digit (https://developer.android.com/guide/topics/resources/drawable-resource)
    public static int GetDrawableId(this string drawableName)
    {
        var field = typeof(_Microsoft.Android.Resource.Designer.ResourceConstant.Drawable).GetField(drawableName);
        if (field == null)
        {
            return 0;
        }
        return (int)field.GetValue(default);
    }
}
