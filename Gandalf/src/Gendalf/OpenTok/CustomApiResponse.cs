/*
 * Plain data holder with a single settable string Result and no behavior.
 */
namespace Gendalf.OpenTok
{
    public class CustomApiResponse
    {
        #region Properties

        public string Result { get; set; }

        #endregion
    }
}
