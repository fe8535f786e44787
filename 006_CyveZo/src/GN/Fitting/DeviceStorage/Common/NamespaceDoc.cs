namespace GN.Fitting.DeviceStorage.Common
{
    /// <summary>
    /// Common parts of the data the fitting stores in the instruments.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
