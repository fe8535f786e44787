/*
 * Answers the device and permission questions the photo flows ask: whether camera access is
 * granted, which hearing instrument sides are in use, and whether any paired instrument has a
 * receiver-in-ear form factor.
 */
using Gandalf.Classes;
using Gandalf.FitPic.Interfaces;
using Gandalf.FitPic.Models;
using Gandalf.FitPic.ViewModels.FaceDetection;
using Gandalf.ViewModels.Common;
using Microsoft.Maui.ApplicationModel;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using CyveZo.App.Model;
using System;
using System.Threading.Tasks;

namespace Gandalf.FitPic 
{
    public class FitPicHelperFunctions : FenreVioPicHelperFunctions
    {
        private readonly ICrossPlatformPermissions _crossPlatformPermissions;
        private readonly IHearingModel _hearingModel;

        public FitPicHelperFunctions(ICrossPlatformPermissions crossPlatformPermissions, IHearingModel hearingModel)
        {
            _crossPlatformPermissions = crossPlatformPermissions ?? throw new ArgumentNullException(nameof(crossPlatformPermissions));
            _hearingModel = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));
        }

        public async Task<bool> AreCameraPermissionsAllowed()
        {
            // Only PermissionStatus.Granted counts; any other status yields false.
            return await _crossPlatformPermissions.CheckPermissionStatusAsync(GandalfPermissionEnums.Camera) == PermissionStatus.Granted;
        }

        /// <summary>
        /// Both side properties read the current hearing system on each call, so they reflect its
        /// state at that moment rather than at construction.
        /// </summary>
        public bool LeftHearingInstrumentIsInUse => _hearingModel.CurrentHearingSystem.Left.InUse;

        public bool RightHearingInstrumentIsInUse => _hearingModel.CurrentHearingSystem.Right.InUse;

        public bool HasRieDevice
        {
            get
            {
                // Returns true at the first paired instrument that matches. With no paired
                // instruments the loop does not run and the result is false.
                foreach (IHearingInstrument deviceSide in _hearingModel.CurrentHearingSystem.GetPairedHearingInstruments())
                {
                    if (IsRieDevice(deviceSide.Info.ProductInfo.FormFactor))
                        return true;
                }

                return false;
            }
        }

        private bool IsRieDevice(ProductInformationFormFactor formFactor)
        {
            return formFactor == ProductInformationFormFactor.ReceiverInEar ||
                   formFactor == ProductInformationFormFactor.ReceiverInEarLegacy;
        }
    }
}
