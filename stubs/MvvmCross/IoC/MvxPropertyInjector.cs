// Stand-in for MvvmCross: property injection (fills an object's settable interface properties from the container).
using System.Linq;
using System.Reflection;

namespace MvvmCross.IoC
{
    public interface IMvxPropertyInjector
    {
        void Inject(object target);
    }

    public class MvxPropertyInjector : IMvxPropertyInjector
    {
        /// <summary>Sets each public writable property of interface type that is still null and that the container can resolve.</summary>
        public virtual void Inject(object target)
        {
            if (target == null)
                return;
            foreach (var property in target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                         .Where(p => p.CanWrite && p.SetMethod.IsPublic && p.PropertyType.IsInterface && p.GetIndexParameters().Length == 0))
            {
                if (property.GetValue(target) == null && Mvx.IoCProvider.TryResolve(property.PropertyType, out var value))
                    property.SetValue(target, value);
            }
        }
    }
}
