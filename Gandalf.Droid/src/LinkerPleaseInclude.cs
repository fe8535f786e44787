/*
 * Each Include method statically touches constructors, events, properties or methods of a type
 * that bindings only reach by reflection, so the linker sees them as used and keeps them. The
 * Preserve attribute with AllMembers keeps the Include methods themselves. None of the bodies do
 * useful work; only the members they mention matter.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Input;

using Android.App;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using Android.Runtime;
using Android.Text;

namespace Gandalf.Droid
{
    // This class is never actually executed, but when Xamarin linking is enabled it does how to ensure types and properties
    // are preserved in the deployed app
    [Android.Runtime.PreserveAttribute(AllMembers = true)]
    public class LinkerPleaseInclude
    {
        public void Include(MvxPropertyInjector injector)
        {
            // Keeps the parameterless constructor.
            injector = new MvxPropertyInjector();
        }

        public void Include(Button button)
        {
            // Reading and writing Text inside a Click handler keeps the event and both property
            // accessors.
            button.Click += (s, e) => { button.Text = $"{button.Text}"; };
        }

        public void Include(CheckBox checkBox)
        {
            // Toggling Checked keeps the CheckedChange event and the Checked getter and setter.
            checkBox.CheckedChange += delegate(object sender, CompoundButton.CheckedChangeEventArgs args)
                {
                    checkBox.Checked = !checkBox.Checked;
                };
        }

        public void Include(Switch @switch)
        {
            @switch.CheckedChange += delegate(object sender, CompoundButton.CheckedChangeEventArgs args)
                {
                    @switch.Checked = !@switch.Checked;
                };
        }

        public void Include(View view)
        {
            // Keeps Click plus both ContentDescription accessors.
            view.Click += (sender, e) => { view.ContentDescription = $"{view.ContentDescription}"; };
        }

        public void Include(TextView text)
        {
            text.AfterTextChanged += (sender, args) => { text.Text = $"{text.Text}"; };
            // Keeps AfterTextChanged and both accessors of Text and Hint.
            text.Hint = $"{text.Hint}";
        }

        public void Include(CheckedTextView text)
        {
            text.AfterTextChanged += (sender, args) => { text.Text = $"{text.Text}"; };
            text.Hint = $"{text.Hint}";
        }

        public void Include(CompoundButton cb)
        {
            cb.CheckedChange += (sender, e) => { cb.Checked = !cb.Checked; };
        }

        public void Include(SeekBar sb)
        {
            // Keeps ProgressChanged and both Progress accessors.
            sb.ProgressChanged += (sender, args) => { sb.Progress = sb.Progress + 1; };
        }

        public void Include(RadioGroup radioGroup)
        {
            // Keeps CheckedChange, the CheckedId argument property and the Check method.
            radioGroup.CheckedChange += (sender, args) => { radioGroup.Check(args.CheckedId); };
        }

        public void Include(RadioButton radioButton)
        {
            radioButton.CheckedChange += (sender, args) => { radioButton.Checked = args.IsChecked; };
        }

        public void Include(RatingBar ratingBar)
        {
            // Keeps RatingBarChange and both Rating accessors.
            ratingBar.RatingBarChange += (sender, args) => { ratingBar.Rating = 0 + ratingBar.Rating; };
        }

        public void Include(Activity act)
        {
            act.Title = $"{act.Title}";
        }

        public void Include(INotifyCollectionChanged changed)
        {
            changed.CollectionChanged += (s, e) =>
                {
                    // The interpolation reads every property of the event arguments so all of
                    // their getters survive linking.
                    var ss = $"{e.Action}{e.NewItems}{e.NewStartingIndex}{e.OldItems}{e.OldStartingIndex}";
                };
        }

        public void Include(ICommand command)
        {
            // Keeps CanExecuteChanged, CanExecute and Execute, the three members command bindings
            // use.
            command.CanExecuteChanged += (s, e) => { if (command.CanExecute(null)) command.Execute(null); };
        }

        public void Include(INotifyPropertyChanged changed)
        {
            // Keeps PropertyChanged and the PropertyName getter that bindings read.
            changed.PropertyChanged += (sender, e) => { var s = e.PropertyName; };
        }

        public void Include(MvxTaskBasedBindingContext context)
        {
            // Keeps Dispose and the parameterless constructor.
            context.Dispose();
            new MvxTaskBasedBindingContext().Dispose();
        }

        public void Include(MvxNavigationService service, IMvxViewDispatcher viewDispatcher,
                            IMvxViewModelLoader loader, IMvxIoCProvider mvxIoCProvider)
        {
            // Keeps the three-argument constructor.
            service = new MvxNavigationService(loader, viewDispatcher, mvxIoCProvider);
        }

        public void Include(System.ConsoleColor color)
        {
            // Keeps Write, WriteLine and both ForegroundColor accessors, plus the listed color
            // values.
            System.Console.Write("");
            System.Console.WriteLine("");

            color = System.Console.ForegroundColor;
            System.Console.ForegroundColor = System.ConsoleColor.Red;
            System.Console.ForegroundColor = System.ConsoleColor.Yellow;
            System.Console.ForegroundColor = System.ConsoleColor.Magenta;
            System.Console.ForegroundColor = System.ConsoleColor.White;
            System.Console.ForegroundColor = System.ConsoleColor.Gray;
            System.Console.ForegroundColor = System.ConsoleColor.DarkGray;
        }
    }
}
