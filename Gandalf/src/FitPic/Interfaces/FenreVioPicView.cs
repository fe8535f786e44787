namespace Gandalf.FitPic.Interfaces
{
    /// <summary>
    /// Marks the view models and views of the FitPic flow.
    /// </summary>
    public interface FenreVioPicView
    {
    }
}
