/*
 * Result of an error check; Unknown is the default and Unsupported is separate from NotOk.
 */
namespace Gandalf.Classes;

public enum RieErrorState
{
    Unknown,
    Ok,
    NotOk,
    Unsupported
}
