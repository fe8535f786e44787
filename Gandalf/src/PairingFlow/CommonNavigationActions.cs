namespace Gandalf.PairingFlow
{
    /// <summary>
    /// Actions shared by the flows' dialog buttons.
    /// </summary>
    public static class CommonNavigationActions
    {
        /// <summary>
        /// For a button that only closes its dialog.
        /// </summary>
        public static void DoNothing()
        {
        }
    }
}
