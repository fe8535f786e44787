/*
 * States a phone's cloud registration passes through.
 */
namespace CyveZo.App.Cloud
{
    public enum CloudManagerRegistrationState
    {
        NotRegistered,
        Registering,
        Ready,
        Failed,
    }
}
