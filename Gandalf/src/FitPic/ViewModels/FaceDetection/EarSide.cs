/*
 * Holds the captured ear image for one hearing side and counts the side as captured once an image
 * is set, or at once when the side is not to be detected.
 */
using Gandalf.Classes;
using MvvmCross.ViewModels;
using CyveZo.App.Model;

namespace Gandalf.FitPic.ViewModels.FaceDetection
{
	public class EarSide : MvxNotifyPropertyChanged
	{
		byte[] _imageData;

		public EarSide(HearingInstrumentSide side, bool shouldDetect)
		{
			Side = side;
			ShouldDetect = shouldDetect;
		}

		public HearingInstrumentSide Side { get; }
		public bool ShouldDetect { get; }

		public string ShortText => Side == HearingInstrumentSide.Left ? Resources.Strings.ProgramItemTopLeftLetter : Resources.Strings.ProgramItemTopRightLetter;

		public byte[] ImageData
		{
			get => _imageData;
			set => SetProperty(ref _imageData, value);
		}

		public bool IsCaptured => !ShouldDetect || ImageData != null;

		/// <summary>
		/// Raises a change for ImageData without altering it, so bindings re-read the current
		/// image.
		/// </summary>
		public void NotifyLookingBack() => RaisePropertyChanged(() => ImageData);
	}
}
