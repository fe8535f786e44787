/*
 * Carries an error code fixed at construction; its private setter blocks outside changes.
 */
namespace MvvmCross.Plugin.Location
{
    [Preserve(AllMembers=true)]
    public class MvxLocationError
    {
        public MvxLocationError(MvxLocationErrorCode code)
        {
            Code = code;
        }

        public MvxLocationErrorCode Code { get; private set; }
    }
}
