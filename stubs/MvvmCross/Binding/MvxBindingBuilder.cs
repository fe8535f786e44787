// Stand-in for MvvmCross: registers the binding engine's registries in IoC and lets a subclass fill them.
using MvvmCross.Binding.Binders;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Binding.Combiners;
using MvvmCross.Converters;
using MvvmCross.IoC;

namespace MvvmCross.Binding
{
    /// <summary>
    /// DoRegistration, in this order: RegisterCore (the binding context type), the target binding
    /// factory registry and FillTargetFactories, the value converter registry and
    /// FillValueConverters, the value combiner registry and FillValueCombiners, the automatic
    /// converters and FillAutoValueConverters, the binding name registry and FillBindingNames.
    /// </summary>
    public class MvxBindingBuilder
    {
        public virtual void DoRegistration(IMvxIoCProvider iocProvider)
        {
            RegisterCore(iocProvider);

            var targetFactories = CreateTargetBindingRegistry();
            iocProvider.RegisterSingleton<IMvxTargetBindingFactoryRegistry>(targetFactories);
            FillTargetFactories(targetFactories);

            var converters = new MvxValueConverterRegistry();
            iocProvider.RegisterSingleton<IMvxValueConverterRegistry>(converters);
            iocProvider.RegisterSingleton<IMvxValueConverterLookup>(converters);
            FillValueConverters(converters);

            var combiners = new MvxValueCombinerRegistry();
            iocProvider.RegisterSingleton<IMvxValueCombinerRegistry>(combiners);
            FillValueCombiners(combiners);

            var autoConverters = new MvxAutoValueConverters();
            iocProvider.RegisterSingleton<IMvxAutoValueConverters>(autoConverters);
            FillAutoValueConverters(autoConverters);

            var names = new MvxBindingNameRegistry();
            iocProvider.RegisterSingleton<IMvxBindingNameRegistry>(names);
            iocProvider.RegisterSingleton<IMvxBindingNameLookup>(names);
            FillBindingNames(names);
        }

        protected virtual void RegisterCore(IMvxIoCProvider iocProvider)
        {
            iocProvider.RegisterType<IMvxBindingContext>(() => new MvxBindingContext());
        }

        protected virtual MvxTargetBindingFactoryRegistry CreateTargetBindingRegistry() => new MvxTargetBindingFactoryRegistry();

        protected virtual void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
        }

        protected virtual void FillValueConverters(IMvxValueConverterRegistry registry)
        {
        }

        protected virtual void FillValueCombiners(IMvxValueCombinerRegistry registry)
        {
        }

        protected virtual void FillAutoValueConverters(IMvxAutoValueConverters autoValueConverters)
        {
        }

        protected virtual void FillBindingNames(IMvxBindingNameRegistry registry)
        {
        }
    }
}
