namespace CyveZo.App.BLE.Droid.NET8;

public class Resource : _Microsoft.Android.Resource.Designer.Resource
{
}
