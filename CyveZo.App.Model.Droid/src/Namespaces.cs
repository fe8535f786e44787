// Namespaces the code imports that hold no type of their own here; a type is needed for another assembly to see them.
namespace CyveZo.App.Diagnostics.Firebase.Droid { internal static class NamespaceDoc { } }
namespace H.Mobile.Android { internal static class NamespaceDoc { } }
