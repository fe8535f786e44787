/*
 * Carries the values passed to every pairing-flow screen and derives the instrument type from a
 * connected device's traits.
 */
using static Gandalf.Brands.CommonCheckerJSON;
using CyveZo.XPlatform.BleIdentifier;

namespace Gandalf.PairingFlow.ViewModels
{
    public class PairingFlowViewModelParameters
    {
        public enum PairingFlowMfiSide
        {
            Left,
            Right,
            Both
        }
        public string HearingInstrumentName { get; set; }
        public PairingFlowHearingInstrumentType HearingInstrumentType { get; set; }
        public PairingFlowMfiSide MfiSide { get; set; }
        /// <summary>
        /// Non-rechargeable always gives Replaceable, whatever the form factor. For a rechargeable
        /// device, the form factor matters only when the brand's restart guide includes in-the-ear
        /// aids.
        /// </summary>
        public void SetHearingInstrumentType(bool isRechargeable, FormFactor? formFactor)
        {  
            if (!isRechargeable)
            {
                HearingInstrumentType = PairingFlowHearingInstrumentType.Replaceable;
                return;
            }
            
            // With the brand flag off, every rechargeable device is treated as behind-the-ear.
            if (!CommonBrandData.RestartGuideIncludesInTheEarHearingAids)
            {              
                HearingInstrumentType = PairingFlowHearingInstrumentType.RechargeableBehindTheEar;
                return;
            }

            switch (formFactor) 
            {
                // For example, rechargeable with the brand flag on and form factor RIC gives
                // RechargeableInTheEar.
                case
                    FormFactor.RITE or
                    FormFactor.RIC or
                    FormFactor.CIC or                    
                    FormFactor.ITE or
                    FormFactor.HS or
                    FormFactor.ITC or
                    FormFactor.ITE_BTE:

                    HearingInstrumentType = PairingFlowHearingInstrumentType.RechargeableInTheEar;
                    break;
                // Any other form factor, including null, gives RechargeableBehindTheEar.
                default:

                    HearingInstrumentType = PairingFlowHearingInstrumentType.RechargeableBehindTheEar;
                    break;
            }
        }


    }
}
