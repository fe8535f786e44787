/*
 * Finds an ear in camera frames and turns the first good match into a saved fit photo plus a
 * cropped ear image. Each frame enters through RunEarDetection, which skips it while an earlier
 * detection is still running. DetectEarAsync checks the detection against the confidence
 * threshold, may re-capture at higher resolution, and then CaptureEar saves the full photo and
 * hands the cropped ear to the view model. The cancellation source serves as the busy flag, and it
 * is cancelled when the view model reports EarDetectionFailed.
 */
using Gandalf.Extensions;
using Gandalf.FitPic.Interfaces;
using Gandalf.FitPic.Models;
using Gandalf.Helpers.Graphics;
using MvvmCross;
using MvvmCross.Logging;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Gandalf.FitPic.ViewModels.FaceDetection
{
	public class EarDetector
	{
		/// <summary>
		/// A detection scoring 0.30 is logged as too low and the frame is dropped; a score of 0.35
		/// or more passes.
		/// </summary>
		private const float DetectionThreshold = 0.35f;
		/// <summary>
		/// Passed to CropImage as extra margin around the normalized bounding box.
		/// </summary>
		private const float PaddingAroundEar = 0.3f;
		private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<EarDetector>();

		private readonly IEarDetection _platformEarDetector;
		private readonly IGraphicsHelper _graphicsHelper;
		private readonly FitPicFaceDetectionViewModel _viewModel;
		CancellationTokenSource _photoCaptureCancelled;

		/// <summary>
		/// True from the start of DetectEarAsync until its finally block clears the source.
		/// </summary>
		public bool IsProcessing => _photoCaptureCancelled != null;

		public EarDetector(FitPicFaceDetectionViewModel viewModel)
		{
			_viewModel = viewModel;
			_viewModel.PropertyChanged += ViewModelPropertyChanged;

			_platformEarDetector = Mvx.IoCProvider.Resolve<IEarDetection>();
			_graphicsHelper = Mvx.IoCProvider.Resolve<IGraphicsHelper>();
		}

		private void ViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(_viewModel.CaptureState) && _viewModel.CaptureState == CaptureState.EarDetectionFailed)
			{
				// Cancels a high-resolution capture that is still running. This also fires when
				// DetectEarAsync itself sets EarDetectionFailed, while the source is still set.
				_photoCaptureCancelled?.Cancel();
			}
		}

		public void RunEarDetection(byte[] imageBytes)
		{
			// The source is assigned before DetectEarAsync reaches its first await, so a frame
			// that arrives after this call returns is already skipped.
			if (!IsProcessing)
			{
				DetectEarAsync(imageBytes).FireAndForgetSafeAsync();
			}
		}

		private async Task DetectEarAsync(byte[] imageBytes)
		{
			try
			{
				_photoCaptureCancelled = new CancellationTokenSource();
				var result = await _platformEarDetector.IdentifyEarAsync(imageBytes);
				if (!result.EarDetected)
				{
					Logger.Trace("Process frame: Ear not detected");
					return;
				}

				if (result.ConfidenceScore < DetectionThreshold)
				{
					Logger.Trace("Process frame: Ear detected, but confidence too low ({0:P2})", result.ConfidenceScore);
					return;
				}

				Logger.Trace("Process frame: Ear detected ({0:P2})", result.ConfidenceScore);

				// determine which ear side this should be indicated as
				var side = _viewModel.CurrentEarSide;
				// The side is read before any await, so the photo is filed under the side that was
				// current when the low-resolution frame matched.
				if (Mvx.IoCProvider.TryResolve(out IHiResImageHelper hiResHelper))
				{
					// we now have a final image frame that has our ear aligned -restart at a higher resolution for clarity
					await hiResHelper.PrepareAsync();
					var hiresImageBytes = await hiResHelper.CaptureAsync(null, _photoCaptureCancelled.Token);
					// If the capture yields null, the original frame and its result are kept and
					// saved instead.
					if (hiresImageBytes is not null)
					{
						var hiresResult = await _platformEarDetector.IdentifyEarAsync(hiresImageBytes);
						if (!hiresResult.EarDetected || hiresResult.ConfidenceScore < DetectionThreshold)
						{
							// A high-resolution frame that fails either check ends the attempt
							// without saving, and the earlier low-resolution match is discarded.
							_viewModel.CaptureState = CaptureState.EarDetectionFailed;
							return;
						}

						imageBytes = hiresImageBytes;
						result = hiresResult;
						Logger.Trace("High resolution image process: Ear detected ({0:P2})", result.ConfidenceScore);
					}
				}

				CaptureEar(side, imageBytes, result);
				_viewModel.CaptureState = CaptureState.PostCapture;
			}
			finally
			{
				// Cleared on every exit, including early returns and exceptions, so the next frame
				// can start a new detection.
				_photoCaptureCancelled = null;
			}
		}

		private void CaptureEar(HearingInstrumentSide side, byte[] imageBytes, EarDetectionResult earDetectionResult)
		{
			Logger.Trace("Capture ear (save photo)");

			var fitInfo = new FitInfo(imageBytes, _graphicsHelper.ImageSizeFromBytes(imageBytes), earDetectionResult);
			SavePhoto(side, fitInfo);

			// The crop uses the bounding box from the detection that belongs to imageBytes, which
			// is the high-resolution one when that path ran.
			var croppedEarBytes = CropFitInfoImageDataToEar(fitInfo, PaddingAroundEar);

			_viewModel.SetEarData(side, croppedEarBytes);
		}

		private byte[] CropFitInfoImageDataToEar(FitInfo fitInfo, float paddingAroundEarInPercent)
		{
			return _graphicsHelper.CropImage(fitInfo.ImageData, fitInfo.EarDetectionResult.NormalizedBoundingBox.Value, paddingAroundEarInPercent);
		}

		private string SavePhoto(HearingInstrumentSide side, FitInfo fitInfo)
		{
			return _viewModel.FitPicManager.SaveFitInfo(side, _viewModel.FitType, fitInfo);
		}
	}
}
