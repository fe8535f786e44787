namespace Gandalf.Managers.CommandInformation
{
    /// <summary>
    /// Outcome of creating and saving the hearing instrument profile.
    /// </summary>
    public class CreateHearingInstrumentResult
    {
        public CreateHearingInstrumentResult(bool isSuccess, bool isHearingAidUnknown)
        {
            IsSuccess = isSuccess;
            IsHearingAidUnknown = isHearingAidUnknown;
        }

        public bool IsSuccess { get; }

        /// <summary>
        /// A paired instrument is not one this app supports.
        /// </summary>
        public bool IsHearingAidUnknown { get; }
    }
}
