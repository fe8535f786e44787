namespace Gandalf.Classes
{
    /// <summary>
    /// Rie status.
    /// </summary>
    public class RieStatus
    {
        /// <summary>
        /// Side of possible error.
        /// </summary>
        /// <value>The hi side.</value>
        public RieErrorSide HiSide{ get; set; }
        /// <summary>
        /// Error State.
        /// </summary>
        /// <value>The state of the error.</value>
        public RieErrorState ErrorState { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Gandalf.Classes.RieStatus"/> class.
        /// </summary>
        /// <param name="hiSide">Error Side</param>
        /// <param name="errorState">Error State</param>
        public RieStatus(RieErrorSide hiSide, RieErrorState errorState)
        {
            HiSide = hiSide;
            ErrorState = errorState;
        }
    }
}
