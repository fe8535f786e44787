// Stand-in for MvvmCross: builds view models through IoC and runs their start of life.
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using MvvmCross.IoC;
using MvvmCross.Navigation.EventArguments;

namespace MvvmCross.ViewModels
{
    public interface IMvxViewModelLoader
    {
        IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs = null);

        IMvxViewModel LoadViewModel<TParameter>(MvxViewModelRequest request, TParameter param, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs = null);

        IMvxViewModel ReloadViewModel(IMvxViewModel viewModel, MvxViewModelRequest request, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs = null);
    }

    /// <summary>
    /// The lifecycle run on a new view model, in this order: Init(parameter bundle) and the view
    /// model's own public Init methods (CallCustomInitMethods), ReloadState(saved state, when there
    /// is one), Start(), Prepare(), then Prepare(parameter) when one is given, then Initialize()
    /// is started and kept in InitializeTask.
    /// </summary>
    public class MvxViewModelLoader : IMvxViewModelLoader
    {
        private readonly IMvxIoCProvider _iocProvider;

        public MvxViewModelLoader(IMvxIoCProvider iocProvider = null)
        {
            _iocProvider = iocProvider;
        }

        private IMvxIoCProvider IoC => _iocProvider ?? Mvx.IoCProvider;

        /// <summary>
        /// The navigationArgs argument is ignored in this stub, unlike MvvmCross, whose view model
        /// locator checks the navigation arguments' Cancel flag between the lifecycle steps and
        /// stops as soon as it is set; here every step up to Initialize always runs.
        /// </summary>
        public IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs = null)
        {
            var viewModel = Build(request);
            RunViewModelLifecycle(viewModel, request, savedState, vm => vm.Prepare());
            return viewModel;
        }

        public IMvxViewModel LoadViewModel<TParameter>(MvxViewModelRequest request, TParameter param, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs = null)
        {
            var viewModel = Build(request);
            RunViewModelLifecycle(viewModel, request, savedState, vm => Prepare(vm, param));
            return viewModel;
        }

        public IMvxViewModel ReloadViewModel(IMvxViewModel viewModel, MvxViewModelRequest request, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs = null)
        {
            RunViewModelLifecycle(viewModel, request, savedState, vm => vm.Prepare());
            return viewModel;
        }

        private IMvxViewModel Build(MvxViewModelRequest request)
        {
            if (request is MvxViewModelInstanceRequest instanceRequest && instanceRequest.ViewModelInstance != null)
                return instanceRequest.ViewModelInstance;
            if (request?.ViewModelType == null)
                throw new ArgumentException("The request names no view model type");
            if (request.ViewModelType == typeof(MvxNullViewModel))
                return new MvxNullViewModel();
            var viewModel = IoC.IoCConstruct(request.ViewModelType) as IMvxViewModel;
            if (viewModel == null)
                throw new InvalidOperationException($"{request.ViewModelType.FullName} is not a view model");
            return viewModel;
        }

        /// <summary>
        /// An exception thrown by Init, ReloadState, Start or Prepare propagates unchanged from
        /// here, whereas MvvmCross catches it and rethrows it wrapped in an MvxException that names
        /// the view model type whose lifecycle failed.
        /// </summary>
        private static void RunViewModelLifecycle(IMvxViewModel viewModel, MvxViewModelRequest request, IMvxBundle savedState, Action<IMvxViewModel> prepare)
        {
            var parameters = new MvxBundle(request?.ParameterValues);
            viewModel.Init(parameters);
            CallCustomInitMethods(viewModel, parameters);
            if (savedState != null)
                viewModel.ReloadState(savedState);
            viewModel.Start();
            prepare(viewModel);
            viewModel.InitializeTask = StartInitialize(viewModel);
        }

        private static Task StartInitialize(IMvxViewModel viewModel)
        {
            try
            {
                return viewModel.Initialize() ?? Task.CompletedTask;
            }
            catch (Exception exception)
            {
                return Task.FromException(exception);
            }
        }

        /// <summary>
        /// Calls every public Init method of the view model other than Init(IMvxBundle), as
        /// MvvmCross does with the navigation parameters: a single parameter of a type that is not
        /// simple (string, number, enum ...) is read from the bundle as an object; otherwise each
        /// parameter takes the bundle's value under its name, or its default when there is none.
        /// </summary>
        internal static void CallCustomInitMethods(IMvxViewModel viewModel, IMvxBundle parameters)
        {
            var methods = viewModel.GetType()
                .GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy)
                .Where(m => m.Name == "Init" && !m.IsAbstract);
            foreach (var method in methods.ToList())
            {
                var declared = method.GetParameters();
                if (declared.Length == 1 && declared[0].ParameterType == typeof(IMvxBundle))
                    continue;
                object[] arguments;
                if (declared.Length == 1 && !MvxSimplePropertyDictionaryExtensions.IsSimple(declared[0].ParameterType))
                    arguments = new[] { parameters.Read(declared[0].ParameterType) };
                else
                    arguments = declared.Select(p => Argument(p, parameters.Data)).ToArray();
                try
                {
                    method.Invoke(viewModel, arguments);
                }
                catch (TargetInvocationException ex) when (ex.InnerException != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                }
            }
        }

        private static object Argument(ParameterInfo parameter, System.Collections.Generic.IDictionary<string, string> data)
        {
            if (data.TryGetValue(parameter.Name, out var text))
                return MvxSimplePropertyDictionaryExtensions.ConvertFromString(text, parameter.ParameterType);
            if (parameter.HasDefaultValue)
                return parameter.DefaultValue;
            return parameter.ParameterType.IsValueType ? Activator.CreateInstance(parameter.ParameterType) : null;
        }

        /// <summary>
        /// Runs Prepare(), then hands the parameter to Prepare(TParameter) of the
        /// IMvxViewModel&lt;T&gt; the view model implements whose T accepts it.
        /// </summary>
        internal static void Prepare<TParameter>(IMvxViewModel viewModel, TParameter param)
        {
            viewModel.Prepare();
            if (viewModel is IMvxViewModel<TParameter> typed)
            {
                typed.Prepare(param);
                return;
            }
            var parameterType = param?.GetType() ?? typeof(TParameter);
            var target = viewModel.GetType().GetInterfaces()
                .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IMvxViewModel<>))
                .FirstOrDefault(i => i.GetGenericArguments()[0].IsAssignableFrom(parameterType)
                                     || (param == null && !i.GetGenericArguments()[0].IsValueType));
            if (target == null)
            {
                return;
            }
            try
            {
                target.GetMethod(nameof(IMvxViewModel<object>.Prepare)).Invoke(viewModel, new object[] { param });
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }
    }
}
