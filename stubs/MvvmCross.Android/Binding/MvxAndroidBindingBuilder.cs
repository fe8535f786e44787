// Stand-in for MvvmCross: the Android binding builder (default view bindings, then the app's Fill* steps) and the BindXxx names.
using System;
using System.Reflection;
using System.Windows.Input;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.Binders;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Binding.Combiners;
using MvvmCross.Binding.Extensions;
using MvvmCross.Converters;
using MvvmCross.IoC;
using MvvmCross.Platforms.Android.Binding.Binders.ViewTypeResolvers;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Target;
using MvvmCross.Plugin.Visibility;

namespace MvvmCross.Platforms.Android.Binding
{
    /// <summary>
    /// Registers the Android bindings (Click and LongClick with commands, Visible, Hidden,
    /// DataContext of binding-context owners, two-way Text of text views, Checked of compound
    /// buttons and Progress of seek bars), the default binding names (a button's Click, a text
    /// view's Text, a compound button's Checked, a seek bar's Progress) and the MvxVisibility to
    /// ViewStates conversion, then runs the Fill* steps handed to it by setup.
    /// </summary>
    public class MvxAndroidBindingBuilder : MvxBindingBuilder
    {
        private readonly Action<IMvxValueConverterRegistry> _fillValueConverters;
        private readonly Action<IMvxValueCombinerRegistry> _fillValueCombiners;
        private readonly Action<IMvxTargetBindingFactoryRegistry> _fillTargetFactories;
        private readonly Action<IMvxBindingNameRegistry> _fillBindingNames;
        private readonly Action<IMvxTypeCache<View>> _fillViewTypes;
        private readonly Action<IMvxAxmlNameViewTypeResolver> _fillAxmlViewTypeResolver;
        private readonly Action<IMvxNamespaceListViewTypeResolver> _fillNamespaceListViewTypeResolver;

        public MvxAndroidBindingBuilder(
            Action<IMvxValueConverterRegistry> fillValueConverters = null,
            Action<IMvxValueCombinerRegistry> fillValueCombiners = null,
            Action<IMvxTargetBindingFactoryRegistry> fillTargetFactories = null,
            Action<IMvxBindingNameRegistry> fillBindingNames = null,
            Action<IMvxTypeCache<View>> fillViewTypes = null,
            Action<IMvxAxmlNameViewTypeResolver> fillAxmlViewTypeResolver = null,
            Action<IMvxNamespaceListViewTypeResolver> fillNamespaceListViewTypeResolver = null)
        {
            _fillValueConverters = fillValueConverters;
            _fillValueCombiners = fillValueCombiners;
            _fillTargetFactories = fillTargetFactories;
            _fillBindingNames = fillBindingNames;
            _fillViewTypes = fillViewTypes;
            _fillAxmlViewTypeResolver = fillAxmlViewTypeResolver;
            _fillNamespaceListViewTypeResolver = fillNamespaceListViewTypeResolver;
        }

        public override void DoRegistration(IMvxIoCProvider iocProvider)
        {
            base.DoRegistration(iocProvider);

            var viewTypes = new MvxTypeCache<View>();
            iocProvider.RegisterSingleton<IMvxTypeCache<View>>(viewTypes);
            _fillViewTypes?.Invoke(viewTypes);

            var axmlResolver = new MvxAxmlNameViewTypeResolver(viewTypes);
            iocProvider.RegisterSingleton<IMvxAxmlNameViewTypeResolver>(axmlResolver);
            _fillAxmlViewTypeResolver?.Invoke(axmlResolver);

            var namespaceResolver = new MvxNamespaceListViewTypeResolver(viewTypes);
            iocProvider.RegisterSingleton<IMvxNamespaceListViewTypeResolver>(namespaceResolver);
            _fillNamespaceListViewTypeResolver?.Invoke(namespaceResolver);
        }

        protected override void RegisterCore(IMvxIoCProvider iocProvider)
        {
            // Adds nothing to the base here, while MvvmCross also registers its Android view
            // factory and view binder factory in this step.
            base.RegisterCore(iocProvider);
        }

        protected override void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            base.FillTargetFactories(registry);
            Builders.MvxAndroidDefaultTargetBindings.Register(registry);
            _fillTargetFactories?.Invoke(registry);
        }

        protected override void FillValueConverters(IMvxValueConverterRegistry registry)
        {
            base.FillValueConverters(registry);
            registry.AddOrOverwrite("Visibility", new MvxVisibilityValueConverter());
            registry.AddOrOverwrite("InvertedVisibility", new MvxInvertedVisibilityValueConverter());
            _fillValueConverters?.Invoke(registry);
        }

        protected override void FillValueCombiners(IMvxValueCombinerRegistry registry)
        {
            base.FillValueCombiners(registry);
            _fillValueCombiners?.Invoke(registry);
        }

        protected override void FillBindingNames(IMvxBindingNameRegistry registry)
        {
            base.FillBindingNames(registry);
            registry.AddOrOverwrite(typeof(Button), MvxAndroidPropertyBinding.Click);
            registry.AddOrOverwrite(typeof(TextView), MvxAndroidPropertyBinding.Text);
            registry.AddOrOverwrite(typeof(CompoundButton), MvxAndroidPropertyBinding.Checked);
            registry.AddOrOverwrite(typeof(SeekBar), MvxAndroidPropertyBinding.Progress);
            _fillBindingNames?.Invoke(registry);
        }

        protected override void FillAutoValueConverters(IMvxAutoValueConverters autoValueConverters)
        {
            base.FillAutoValueConverters(autoValueConverters);
            autoValueConverters.Register(typeof(MvxVisibility), typeof(ViewStates), new MvxVisibilityToViewStatesConverter());
        }
    }

    /// <summary>MvxVisibility to Android's ViewStates: Visible, Hidden is Invisible, Collapsed is Gone.</summary>
    public class MvxVisibilityToViewStatesConverter : MvxValueConverter<MvxVisibility, ViewStates>
    {
        protected override ViewStates Convert(MvxVisibility value, Type targetType, object parameter, System.Globalization.CultureInfo culture) =>
            value switch
            {
                MvxVisibility.Visible => ViewStates.Visible,
                MvxVisibility.Hidden => ViewStates.Invisible,
                _ => ViewStates.Gone
            };
    }

    /// <summary>The binding names behind For(v => v.BindXxx()).</summary>
    public static class MvxAndroidPropertyBinding
    {
        public const string Click = "Click";
        public const string LongClick = "LongClick";
        public const string Visible = "Visible";
        public const string Hidden = "Hidden";
        public const string Text = "Text";
        public const string Checked = "Checked";
        public const string Progress = "Progress";

        public static string BindClick(this View view) => Click;
        public static string BindLongClick(this View view) => LongClick;
        public static string BindVisible(this View view) => Visible;
        public static string BindHidden(this View view) => Hidden;
        public static string BindText(this TextView view) => Text;
    }
}

namespace MvvmCross.Platforms.Android.Binding.Builders
{
    public static class MvxAndroidDefaultTargetBindings
    {
        /// <summary>Click and LongClick with commands, Visible, Hidden, BackgroundColor, TextColor, DataContext of binding-context owners, two-way Text, Checked, a seek bar's Progress and a spinner's SelectedItem.</summary>
        public static void Register(IMvxTargetBindingFactoryRegistry registry)
        {
            registry.RegisterCustomBindingFactory<View>(MvxAndroidPropertyBinding.Click, view => new MvxViewClickBinding(view, "Click"));
            registry.RegisterCustomBindingFactory<View>(MvxAndroidPropertyBinding.LongClick, view => new MvxViewClickBinding(view, "LongClick"));
            registry.RegisterCustomBindingFactory<View>(MvxAndroidPropertyBinding.Visible, view => new MvxViewVisibleBinding(view, false));
            registry.RegisterCustomBindingFactory<View>(MvxAndroidPropertyBinding.Hidden, view => new MvxViewVisibleBinding(view, true));
            registry.RegisterCustomBindingFactory<IMvxBindingContextOwner>(MvvmCross.Binding.Resources.MvxBindingNames.DataContext, owner => new MvxDataContextTargetBinding(owner));
            registry.RegisterCustomBindingFactory<TextView>(MvxAndroidPropertyBinding.Text, view => new MvxReflectionTwoWayTargetBinding(view, "Text", "TextChanged"));
            registry.RegisterCustomBindingFactory<View>(MvxAndroidPropertyBinding.Checked, view => new MvxReflectionTwoWayTargetBinding(view, "Checked", "CheckedChange"));
            registry.RegisterCustomBindingFactory<SeekBar>(MvxAndroidPropertyBinding.Progress, view => new MvxSeekBarProgressTargetBinding(view));
            registry.RegisterCustomBindingFactory<Views.MvxSpinner>("SelectedItem", view => new MvxReflectionTwoWayTargetBinding(view, "SelectedItem", "SelectedItemChanged"));
            registry.RegisterCustomBindingFactory<View>("BackgroundColor", view => new MvxViewBackgroundColorBinding(view));
            registry.RegisterCustomBindingFactory<TextView>("TextColor", view => new MvxTextViewTextColorBinding(view));
            registry.RegisterCustomBindingFactory<ImageView>(MvxImageViewResourceNamePropertyBinding.ResourceName, view => new MvxImageViewResourceNameBinding(view));
        }
    }
}

namespace MvvmCross.Platforms.Android.Binding.Target
{
    /// <summary>A target binding on an Android view (or any Java object); writes only while the view lives.</summary>
    public abstract class MvxAndroidTargetBinding : MvxConvertingTargetBinding
    {
        protected MvxAndroidTargetBinding(object target) : base(target)
        {
        }

        protected View View => Target as View;
    }

    public abstract class MvxAndroidTargetBinding<TTarget, TValue> : MvxAndroidTargetBinding where TTarget : class
    {
        protected MvxAndroidTargetBinding(TTarget target) : base(target)
        {
        }

        protected new TTarget Target => base.Target as TTarget;

        public override Type TargetValueType => typeof(TValue);

        /// <summary>
        /// A value of another type becomes default(TValue) here, where MvvmCross casts it and a
        /// wrong type throws.
        /// </summary>
        protected override void SetValueImpl(object target, object value) => SetValueImpl((TTarget)target, value is TValue typed ? typed : default);

        protected abstract void SetValueImpl(TTarget target, TValue value);
    }

    /// <summary>Binds a command to the view's Click (or LongClick) event; the view is enabled while the command can execute.</summary>
    public class MvxViewClickBinding : MvxAndroidTargetBinding
    {
        private readonly EventInfo _event;
        private readonly Delegate _handler;
        private ICommand _command;

        public MvxViewClickBinding(View view, string eventName) : base(view)
        {
            _event = view.GetType().GetEvent(eventName);
            if (_event != null)
            {
                Action<object, EventArgs> forward = OnEvent;
                _handler = Delegate.CreateDelegate(_event.EventHandlerType, forward.Target, forward.Method);
                _event.AddEventHandler(view, _handler);
            }
        }

        public override Type TargetValueType => typeof(ICommand);

        protected override void SetValueImpl(object target, object value)
        {
            if (_command != null)
                _command.CanExecuteChanged -= OnCanExecuteChanged;
            _command = value as ICommand;
            if (_command != null)
                _command.CanExecuteChanged += OnCanExecuteChanged;
            RefreshEnabled();
        }

        private void OnCanExecuteChanged(object sender, EventArgs e) => RefreshEnabled();

        private void RefreshEnabled()
        {
            var view = View;
            if (view != null)
                view.Enabled = _command == null || _command.CanExecute(null);
        }

        private void OnEvent(object sender, EventArgs e)
        {
            var command = _command;
            if (command != null && command.CanExecute(null))
                command.Execute(null);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                if (_command != null)
                    _command.CanExecuteChanged -= OnCanExecuteChanged;
                if (_event != null && View != null)
                    _event.RemoveEventHandler(View, _handler);
            }
            base.Dispose(isDisposing);
        }
    }

    /// <summary>Visible: a truthy value shows the view, otherwise it is Gone (Hidden: the other way round).</summary>
    public class MvxViewVisibleBinding : MvxAndroidTargetBinding
    {
        private readonly bool _inverted;

        public MvxViewVisibleBinding(View view, bool inverted) : base(view)
        {
            _inverted = inverted;
        }

        public override Type TargetValueType => typeof(bool);

        protected override object MakeSafeValue(object value) => value.ConvertToBoolean();

        protected override void SetValueImpl(object target, object value)
        {
            var visible = (bool)value ^ _inverted;
            ((View)target).Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
        }
    }

    /// <summary>A view's background colour (an Android Color; other colour types arrive through the automatic converters).</summary>
    public class MvxViewBackgroundColorBinding : MvxAndroidTargetBinding
    {
        public MvxViewBackgroundColorBinding(View view) : base(view)
        {
        }

        public override Type TargetValueType => typeof(global::Android.Graphics.Color);

        protected override void SetValueImpl(object target, object value)
        {
            if (value is global::Android.Graphics.Color color)
                ((View)target).SetBackgroundColor(color);
        }
    }

    /// <summary>A text view's text colour (an Android Color).</summary>
    public class MvxTextViewTextColorBinding : MvxAndroidTargetBinding
    {
        public MvxTextViewTextColorBinding(TextView view) : base(view)
        {
        }

        public override Type TargetValueType => typeof(global::Android.Graphics.Color);

        protected override void SetValueImpl(object target, object value)
        {
            if (value is global::Android.Graphics.Color color)
                ((TextView)target).SetTextColor(color);
        }
    }

    /// <summary>Sets the DataContext of a view that owns a binding context: its own DataContext property where it has one (as MvvmCross binds it, so its setter runs), else its context's.</summary>
    public class MvxDataContextTargetBinding : MvxTargetBinding
    {
        public MvxDataContextTargetBinding(IMvxBindingContextOwner owner) : base(owner)
        {
        }

        public override Type TargetValueType => typeof(object);

        public override void SetValue(object value)
        {
            var property = Target == null ? null : MvvmCross.Binding.Bindings.SourceSteps.MvxSourcePath.FindProperty(Target.GetType(), MvvmCross.Binding.Resources.MvxBindingNames.DataContext);
            if (property != null && property.CanWrite)
                property.SetValue(Target, value);
            else if (Target is IMvxBindingContextOwner owner && owner.BindingContext != null)
                owner.BindingContext.DataContext = value;
        }
    }

    /// <summary>
    /// A property written by reflection whose change event (found by name) is read back, so the
    /// binding is two-way by default when the view has that event.
    /// </summary>
    public class MvxReflectionTwoWayTargetBinding : MvxAndroidTargetBinding
    {
        private readonly PropertyInfo _property;
        private readonly EventInfo _event;
        private Delegate _handler;

        public MvxReflectionTwoWayTargetBinding(View view, string propertyName, string eventName) : base(view)
        {
            _property = MvvmCross.Binding.Bindings.SourceSteps.MvxSourcePath.FindProperty(view.GetType(), propertyName);
            _event = view.GetType().GetEvent(eventName);
        }

        public override Type TargetValueType => _property?.PropertyType ?? typeof(object);

        public override MvvmCross.Binding.MvxBindingMode DefaultMode =>
            _event != null ? MvvmCross.Binding.MvxBindingMode.TwoWay : MvvmCross.Binding.MvxBindingMode.OneWay;

        public override void SubscribeToEvents()
        {
            if (_event == null || View == null || _handler != null)
                return;
            Action<object, EventArgs> forward = OnChanged;
            _handler = Delegate.CreateDelegate(_event.EventHandlerType, forward.Target, forward.Method);
            _event.AddEventHandler(View, _handler);
        }

        private void OnChanged(object sender, EventArgs e)
        {
            if (View != null && _property != null)
                FireValueChanged(_property.GetValue(View));
        }

        protected override void SetValueImpl(object target, object value)
        {
            if (_property == null || !_property.CanWrite)
                return;
            var current = _property.GetValue(target);
            if (!Equals(current, value))
                _property.SetValue(target, value);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && _handler != null && View != null)
                _event.RemoveEventHandler(View, _handler);
            base.Dispose(isDisposing);
        }
    }
}

namespace MvvmCross.Platforms.Android.Binding.Target
{
    /// <summary>A seek bar's progress, two-way: a change the user makes (dragging) updates the source.</summary>
    public class MvxSeekBarProgressTargetBinding : MvxAndroidTargetBinding
    {
        private bool _subscribed;

        public MvxSeekBarProgressTargetBinding(SeekBar seekBar) : base(seekBar)
        {
        }

        protected SeekBar SeekBar => Target as SeekBar;

        public override Type TargetValueType => typeof(int);

        public override MvvmCross.Binding.MvxBindingMode DefaultMode => MvvmCross.Binding.MvxBindingMode.TwoWay;

        public override void SubscribeToEvents()
        {
            var seekBar = SeekBar;
            if (seekBar == null || _subscribed)
                return;
            seekBar.ProgressChanged += OnProgressChanged;
            _subscribed = true;
        }

        private void OnProgressChanged(object sender, SeekBar.ProgressChangedEventArgs e)
        {
            if (e.FromUser)
                FireValueChanged(e.Progress);
        }

        protected override void SetValueImpl(object target, object value) => ((SeekBar)target).Progress = (int)value;

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && _subscribed && SeekBar != null)
                SeekBar.ProgressChanged -= OnProgressChanged;
            base.Dispose(isDisposing);
        }
    }

    /// <summary>The query text of an AppCompat SearchView, two-way: typing updates the source.</summary>
    public class MvxAppCompatSearchViewQueryTextTargetBinding : MvxAndroidTargetBinding
    {
        private bool _subscribed;

        public MvxAppCompatSearchViewQueryTextTargetBinding(object target) : base(target)
        {
        }

        protected AndroidX.AppCompat.Widget.SearchView SearchView => Target as AndroidX.AppCompat.Widget.SearchView;

        public override Type TargetValueType => typeof(string);

        public override MvvmCross.Binding.MvxBindingMode DefaultMode => MvvmCross.Binding.MvxBindingMode.TwoWay;

        public override void SubscribeToEvents()
        {
            var searchView = SearchView;
            if (searchView == null || _subscribed)
                return;
            searchView.QueryTextChange += OnQueryTextChange;
            _subscribed = true;
        }

        private void OnQueryTextChange(object sender, AndroidX.AppCompat.Widget.SearchView.QueryTextChangeEventArgs e) => FireValueChanged(e.NewText);

        protected override void SetValueImpl(object target, object value)
        {
            var searchView = (AndroidX.AppCompat.Widget.SearchView)target;
            var text = value as string ?? string.Empty;
            if (searchView.Query != text)
                searchView.SetQuery(text, false);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && _subscribed && SearchView != null)
                SearchView.QueryTextChange -= OnQueryTextChange;
            base.Dispose(isDisposing);
        }
    }
}
