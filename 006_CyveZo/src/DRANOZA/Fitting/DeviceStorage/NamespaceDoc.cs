namespace DRANOZA.Fitting.DeviceStorage
{
    /// <summary>
    /// The data the fitting stores in the instruments.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
