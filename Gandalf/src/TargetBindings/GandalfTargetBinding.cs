using System.Linq.Expressions;

using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using MvvmCross.Binding;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.Bindings.SourceSteps;
using MvvmCross.Binding.Bindings.Target;

using Resources;

namespace Gandalf.TargetBindings
{
    // GandalfTargetBinding
    public class GandalfTargetBinding
    {
    }
}
