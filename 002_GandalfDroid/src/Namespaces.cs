// Namespaces the code imports that hold no type of their own here.
namespace Gandalf.Droid.DeeplinkRouting { }
