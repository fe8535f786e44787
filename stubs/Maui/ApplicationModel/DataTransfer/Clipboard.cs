// Stand-in for Microsoft.Maui Essentials: Microsoft.Maui.ApplicationModel.DataTransfer.Clipboard, keeping the text put on it.
using System.Threading.Tasks;

namespace Microsoft.Maui.ApplicationModel.DataTransfer
{
    public interface IClipboard
    {
        bool HasText { get; }
        Task SetTextAsync(string text);
        Task<string> GetTextAsync();
    }

    public static class Clipboard
    {
        public static IClipboard Default { get; } = new DeviceClipboard();

        sealed class DeviceClipboard : IClipboard
        {
            volatile string text;

            public bool HasText => !string.IsNullOrEmpty(text);

            public Task SetTextAsync(string value)
            {
                // The text stays in this object only, unlike MAUI, which writes to Android's
                // system clipboard.
                text = value;
                return Task.CompletedTask;
            }

            public Task<string> GetTextAsync() => Task.FromResult(text);
        }
    }
}
