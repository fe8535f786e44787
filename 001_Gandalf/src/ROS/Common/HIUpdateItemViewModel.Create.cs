namespace Gandalf.ROS.Common;

public partial class HIUpdateItemViewModel
{
    /// <summary>
    /// An empty item; the cache reads stored items back through it and sets their properties.
    /// </summary>
    public HIUpdateItemViewModel()
    {
    }
}
