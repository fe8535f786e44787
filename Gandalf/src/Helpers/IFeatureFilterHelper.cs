using Gandalf.Nudging;

namespace Gandalf.Helpers;

/// <summary>
/// Helper class is used to supply certain featured filter logic.
/// </summary>
public interface IFeatureFilterHelper
{
    /// <summary>
    /// Is item set to be featured or not
    /// </summary>
    /// <param name="item">Nudge to be check if it should be featured or not.</param>
    /// <returns>true if item should be featured, false is shouldn't be featured.</returns>
    bool IsItemFeatured(NudgeInformation item);
}
