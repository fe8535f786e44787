namespace CyveZo.App.Common.Statemachine.Model
{
    /// <summary>
    /// Initial starts its parent (the machine or a composite state); Final and End finish the
    /// instance, leaving every active state; Terminate stops it at once, without exit actions.
    /// </summary>
    public enum PseudoStateKind
    {
        Initial,
        Final,
        End,
        Terminate
    }

    /// <summary>
    /// External leaves and re-enters the source when the target is inside it; Internal and Local
    /// keep the source active when the target is the source itself or inside it.
    /// </summary>
    public enum TransitionKind
    {
        External,
        Internal,
        Local
    }
}
