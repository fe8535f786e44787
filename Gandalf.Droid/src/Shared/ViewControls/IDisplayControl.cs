using CyveZo.App.Model.ViewModels.Main.TripsProTrends.SharedComponents;

namespace Gandalf.Droid.Shared.ViewControls
{
    /// <summary>
    /// Display control interface.
    /// </summary>
    public interface IDisplayControl
    {
        /// <summary>
        /// Gets a <see cref="LabelControl"/> used to show something as text.
        /// </summary>
        LabelControl Title { get; }

        /// <summary>
        /// Gets a <see cref="LabelControl"/> used to show something as text.
        /// </summary>
        LabelControl Text { get; }         
    }
}
