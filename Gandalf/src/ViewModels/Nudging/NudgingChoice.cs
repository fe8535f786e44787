namespace Gandalf.ViewModels.Nudging
{
    /// <summary>
    /// The tips level the user picks in the nudging intro. The values are those of
    /// <see cref="Gandalf.Nudging.NudgingLevel"/>, which the choice is stored and cast as.
    /// </summary>
    public enum NudgingChoice
    {
        Beginner = 0,
        Intermediate = 1,
        Expert = 2,
    }

    /// <summary>
    /// What the user picks when nudging is switched on again.
    /// </summary>
    public enum NudgingRestartChoice
    {
        ContinueFromWhereYouLeft,
        StartFromTheBeginning,
    }
}
