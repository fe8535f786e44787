/*
 * Holds the store identifiers and the dialog and notification texts for the deprecation prompt.
 * Each value starts empty and has a protected setter, so only subclasses can fill it.
 */
namespace Gandalf.AppDeprecation
{
    public class AppDeprecationModel
    {
        public string RedirectAndroidStoreId { get; protected set; } = "";

        public string RedirectAppleStoreId { get; protected set; } = "";
        
        public string DialogTitle { get; protected set; } = "";
        
        public string DialogContent { get; protected set; } = "";
        
        public string DialogOkButton { get; protected set; } = "";
        
        public string DialogCancelButton { get; protected set; } = "";
        
        public string NotificationContent { get; protected set; } = "";
    }
}
