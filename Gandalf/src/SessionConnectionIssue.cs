/*
 * None is zero and the default, kept apart from NotKnown.
 */
namespace Gandalf;

public enum SessionConnectionIssue
{
    None,
    NotKnown,
    AuthorizationFailure,
    NoNetwork
}
