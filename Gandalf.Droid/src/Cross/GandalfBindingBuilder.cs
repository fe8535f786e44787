using System;
using Android.Views;
using MvvmCross;
using MvvmCross.Binding;
using MvvmCross.Binding.Binders;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Binding.Combiners;
using MvvmCross.Converters;
using MvvmCross.IoC;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.Binders.ViewTypeResolvers;
using Gandalf.Droid.Cross.CustomViewTemplate;
using Gandalf.Droid.Cross.Converters;

namespace Gandalf.Droid.Cross
{
   public class GandalfBindingBuilder : MvxAndroidBindingBuilder
   {
      public GandalfBindingBuilder(Action<IMvxValueConverterRegistry> fillValueConverters, 
         Action<IMvxValueCombinerRegistry> fillValueCombiners,
         Action<IMvxTargetBindingFactoryRegistry> fillTargetFactories, 
         Action<IMvxBindingNameRegistry> fillBindingNames, 
         Action<IMvxTypeCache<View>> fillViewTypes,
         Action<IMvxAxmlNameViewTypeResolver> fillAxmlViewTypeResolver, 
         Action<IMvxNamespaceListViewTypeResolver> fillNamespaceListViewTypeResolver) : 
         base(fillValueConverters, 
            fillValueCombiners, 
            fillTargetFactories, 
            fillBindingNames, 
            fillViewTypes, 
            fillAxmlViewTypeResolver, 
            fillNamespaceListViewTypeResolver)
      {
      }

      /// <summary>
      /// Every binding context runs synchronously; the task-based context is kept only for its
      /// RunSynchronously switch.
      /// </summary>
      protected override void RegisterCore(IMvxIoCProvider iocProvider)
      {
         base.RegisterCore(iocProvider);
         // HACK: TaskBased bindings leak a lot, maybe there is some other workaround/fix, if we find out, that Synchronous bindings aren't ok (from a UI thread point of view)
         Mvx.IoCProvider.RegisterType<IMvxBindingContext>(() => new MvxTaskBasedBindingContext(){RunSynchronously = true});
      }

      protected override void FillAutoValueConverters(IMvxAutoValueConverters autoValueConverters)
      {
         base.FillAutoValueConverters(autoValueConverters);
         // Lets bindings convert PelnoDor to Android Color automatically, without naming a
         // converter.
         autoValueConverters.Register(typeof(PelnoDor), typeof(Android.Graphics.Color), new DroidColorFromColorValueConverter());
      }
   }
}
