/*
 * Lets the user rename a program: it inflates the edit layout, binds the background, header, card
 * colour, image, clear icon and error label to an EditProgramViewModel, and keeps the text field
 * and the view model's Name in sync both ways. After binding, the cursor is moved to the end of
 * the name. Tapping the clear icon empties the name through the view model.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Shared.ViewControls;
using MvvmCross.Binding.BindingContext;
using Gandalf.ViewModels;
using Gandalf.AppVariant;
using Gandalf.Droid.Cross;
using Gandalf.Droid.Cross.Handlers;
using MvvmCross;
using Gandalf.Extensions;
using MvvmCross.Base;
using CyveZo.App.Common.Helpers;
using AndroidX.CardView.Widget;
using Gandalf.Droid.Cross.Converters;
using Gandalf.Droid.Extensions;

namespace Gandalf.Droid.Areas.Home.ProgramOverview
{
	[Activity(Name = "Gn.Droid.Areas.Home.ProgramOverview.EditProgramView")]
	public class EditProgramActivity : GNBaseActivity<EditProgramViewModel>
	{
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			this.SetContentView(Resource.Layout.edit_program_view);

			RelativeLayout rlmain = FindViewById<RelativeLayout>(Resource.Id.rlBackgroundEditProgram);
			CardView cvCardViewEditingProgram = FindViewById<CardView>(Resource.Id.cvCardViewEdit);
			HeaderControl headerEditProgram = FindViewById<HeaderControl>(Resource.Id.editProgramHC);
			ImageView imgEditProgram = this.FindViewById<ImageView>(Resource.Id.imgEdit);
			EditText txtEditProgram = this.FindViewById<EditText>(Resource.Id.txtEdit);
			LabelControl lbEditBottomText = FindViewById<LabelControl>(Resource.Id.lbEditProgramText);
			ImageControl ctlEdit = FindViewById<ImageControl>(Resource.Id.ctlEdit);


			#region Bindings

			var set = this.CreateBindingSet<EditProgramActivity, EditProgramViewModel>();

			// Only the page background goes through a converter that turns the view model's colour
			// value into an Android colour; the card colour at the next binding is passed on
			// unconverted.
			set.Bind(rlmain).For("BackgroundColor").To(vm => vm.PageBackgroundColor).WithConversion(new DroidColorFromColorValueConverter());
			set.Bind(headerEditProgram).To(vm => vm.Header);
			set.Bind(cvCardViewEditingProgram).For("CardBackgroundColor").To(vm => vm.CardViewBackgroundColor);
			// Two-way, so typing updates Name and any change to Name, including the clear icon
			// below, is pushed back into the field.
			set.Bind(txtEditProgram).For(et => et.Text).To(vm => vm.Name).TwoWay();

			set.Bind(imgEditProgram).For("ImageSrc").To(vm => vm.ImageName);
			set.Bind(imgEditProgram).For("Tint").To(vm => vm.ImageColor);

			set.Bind(ctlEdit).To(vm => vm.ClearTextIcon);
			set.Bind(lbEditBottomText).To(vm => vm.ErrorLabel);

			set.Apply();

			#endregion


			// This runs after Apply, so the field already holds the bound name; selecting at its
			// length puts the cursor after the last character, for example at 7 for a seven-letter
			// name.
			txtEditProgram.SetSelection(txtEditProgram.Length());
			txtEditProgram.SetTextStyle(SharedThemeManager.LightTheme.FontStyles.CardTitle1EditActive);

			ctlEdit.Click += (sender, e) =>
			{
				// The field is not edited directly: the empty Name flows back to it through the
				// two-way binding above.
				ViewModel.Name = string.Empty;
			};
		}
	}
}
