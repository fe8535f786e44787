/*
 * Fills the deprecation model's texts and store identifiers during construction, picking one of
 * two redirect sets from the hearing instrument that is currently paired. GetRedirectionType
 * inspects the paired instrument's info and device name, and SetupStrings copies the matching set
 * into the inherited properties. The two sets share the title, button and notification texts; they
 * differ in the store identifiers and the dialog body.
 */
using System;
using CyveZo.App.Model;
using CyveZo.XPlatform.BleIdentifier;

namespace Gandalf.AppDeprecation.Specializations
{
    public class ElvoTorAppDeprecatedSpecialization : AppDeprecationModel
    {
        /// <summary>
        /// The hearing model is used only here and is not stored, so the strings reflect the paired
        /// instrument at the moment the model is built.
        /// </summary>
        public ElvoTorAppDeprecatedSpecialization(IHearingModel hearingModel)
        {
            SetupStrings(hearingModel);
        }
        
        private void SetupStrings(IHearingModel hearingModel)
        {
            var redirectionType = GetRedirectionType(hearingModel);
            switch (redirectionType)
            {
                case RedirectType.FenlarioEnhancePro:
                    RedirectAndroidStoreId = "com.example.proapp";
                    RedirectAppleStoreId = "https://apps.apple.com/us/app/id0000000001";
                    
                    DialogTitle = "New App Available";
                    DialogContent = "Lively is thrilled to join forces with Fenlario and announce our new app name: Fenlario Enhance Pro. Starting December 1st, the ElvoTor app will no longer be available or supported. To continue getting the same great app service and support from Fenlario Enhance, please download the Fenlario Enhance Pro app before December 1st.";
                    DialogOkButton = "Download"; 
                    DialogCancelButton = "Not Now";
                    
                    NotificationContent = "Lively is thrilled to join forces with Fenlario and announce our new name: Fenlario Enhance. Tap to learn more.";
                    
                    break;
                case RedirectType.FenlarioEnhanceSelect:
                    RedirectAndroidStoreId = "com.example.selectapp";
                    RedirectAppleStoreId = "https://apps.apple.com/us/app/id0000000002";
                    
                    DialogTitle = "New App Available";
                    DialogContent = "Lively is thrilled to join forces with Fenlario and announce our new app name: Fenlario Enhance Select. Starting December 1st, the ElvoTor app will no longer be available or supported. To continue getting the same great app service and support from Fenlario Enhance, please download the Fenlario Enhance Select app before December 1st.";
                    DialogOkButton = "Download"; 
                    DialogCancelButton = "Not Now";
                    
                    NotificationContent = "Lively is thrilled to join forces with Fenlario and announce our new name: Fenlario Enhance. Tap to learn more.";
                    break;
                default:
                    throw new NotImplementedException("App");
            }
        }
        
        private enum RedirectType
        {
            FenlarioEnhancePro,
            FenlarioEnhanceSelect,
        }

        /// <summary>
        /// Falls back to the Pro set when nothing is paired; otherwise the Select check decides.
        /// For example, no paired instrument gives Pro, an IsD2 instrument gives Select, and an
        /// IsD1 instrument with a price point outside the four listed gives Pro.
        /// </summary>
        private RedirectType GetRedirectionType(IHearingModel hearingModel)
        {
            // CurrentHearingSystem must be set. Only the paired instrument itself may be null, and
            // that case is handled below.
            var primaryHearingInstrument = hearingModel.CurrentHearingSystem.GetPairedHearingInstrument();

            if (primaryHearingInstrument == null)
            {
                return RedirectType.FenlarioEnhancePro;
            }

            var isFenlarioEnhanceSelectRedirect = IsFenlarioEnhanceSelectRedirect(primaryHearingInstrument);
            if (isFenlarioEnhanceSelectRedirect == false)
            {
                return RedirectType.FenlarioEnhancePro;
            }

            return RedirectType.FenlarioEnhanceSelect;
        }

        /// <summary>
        /// Select applies to any IsD2 instrument. It also applies to an IsD1 instrument whose price
        /// point, read from a BleIdentifier built from the device name, is Standard, Premium, Super
        /// or Advanced. An instrument that is neither D2 nor D1 returns false.
        /// </summary>
        private static bool IsFenlarioEnhanceSelectRedirect(IHearingInstrument hearingInstrument)
        {
            var bleIdentifier = new BleIdentifier(hearingInstrument.Info.DeviceName);
            
            var isFenlarioEnhanceDnaRedirect = hearingInstrument.Info.IsD2;
            var isFenlarioEnhanceRieRedirect = hearingInstrument.Info.IsD1
                                            && (bleIdentifier.PricePoint == PricePoint.Standard
                                            || bleIdentifier.PricePoint == PricePoint.Premium
                                            || bleIdentifier.PricePoint == PricePoint.Super
                                            || bleIdentifier.PricePoint == PricePoint.Advanced);
                
            return isFenlarioEnhanceDnaRedirect || isFenlarioEnhanceRieRedirect;
        }
    }
}
