using Android.Runtime;
using Android.Text;
using Java.Lang;
using CyveZo.App.Common.Logging;
using System.Text;

namespace Gandalf.Droid.Shared.ViewControls.Filters
{
    /// <summary>
    /// Rejects an edit if the text it would produce is longer than the limit in UTF-8 bytes.
    /// Characters outside ASCII count as 2 to 4 bytes each.
    /// </summary>
    public class ByteLengthInputFilter : Java.Lang.Object, IInputFilter
    {
        private readonly int _maxByteLength;
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<ByteLengthInputFilter>();

        public ByteLengthInputFilter(int maxByteLength) {
            _maxByteLength = maxByteLength;
        }

        //This method will check if the new text exceeds the byte limit, if so 
        //we return the original text so the change is rejected
        public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend) {
            //if the given limit is 0 no filter will be applied , the original user string can be used
            if (_maxByteLength == 0) {
                // Returning null tells Android to accept the edit unchanged.
                return null;
            }

            var orginalString = dest.ToString().Substring(dstart, dend - dstart);

            try {
                var newTextFromRequest = GetNewTextFromInputRequest(source, start, end, dest, dstart, dend);
                //if the new string is below the given limit we allow the change by return null
                if (Encoding.UTF8.GetByteCount(newTextFromRequest) <= _maxByteLength) {
                    return null;
                }
            } catch (System.Exception ex) {
                Logger.Error(ex, "Exception caught in FilterFormatted");
            }

            // Returning the text being replaced leaves the field as it was. For a plain insert,
            // dstart equals dend and this is empty.
            return new Java.Lang.String(orginalString);
        }

        /// <summary>
        /// Builds the text as it would look after the edit: the text before dstart, then
        /// source[start..end], then the text from dend onwards.
        /// </summary>
        private string GetNewTextFromInputRequest(ICharSequence orginalSource, int start, int end, ISpanned dest, int dstart, int dend) {
            string part1 = dest.ToString().Substring(0, dstart);
            string part2 = orginalSource.ToString().Substring(start, end - start);
            string part3 = dest.ToString().Substring(dend, dest.ToString().Length - dend);

            string newText = part1 + part2 + part3;
            return newText;
        }
    }
}
