/*
 * Chooses display text for remote-optimization requests by type: RFT and RFU each have a title key
 * and share the apply button key. For an RFT whose status is AcceptedAndAppliedByApp, both title
 * and command text switch to the roll-back StringsIds built from UITestIDs.RollBack and the
 * literal "Roll back". Any other type throws IndexOutOfRangeException.
 */
using System;
using Gandalf.Classes;
using CyveZo.App.Cloud;

namespace Gandalf
{
    public static class RFXTypeExtensions
    {
        public static StringsIds ToLocalizedName(this RFXType t)
        {
            switch (t)
            {
                case RFXType.RFT:
                    return new StringsIds("RemoteOptimizationRFTUpdateTitle");
                case RFXType.RFU:
                    return new StringsIds("RemoteOptimizationRFUUpdateTitle");
                default:
                    throw new IndexOutOfRangeException(); 
            }
        }
    }
    
    public static class RFXInfoExtensions
    {
        /// <summary>
        /// Matches ToLocalizedName except for the roll-back case, e.g. an RFT with status SentToApp
        /// gets RemoteOptimizationRFTUpdateTitle.
        /// </summary>
        public static StringsIds GetLocalizedTitleText(this RFXInfo info)
        {
            switch (info.Type)
            {
                case RFXType.RFT:
                    // RFTStatus is read only for RFT requests; an RFU's RFTStatus never affects
                    // the text.
                    if (info.RFTStatus == RFTStatus.AcceptedAndAppliedByApp)
                        return new StringsIds(UITestIDs.RollBack, "Roll back");
                    return new StringsIds("RemoteOptimizationRFTUpdateTitle");
                case RFXType.RFU:
                    return new StringsIds("RemoteOptimizationRFUUpdateTitle");
                default:
                    throw new IndexOutOfRangeException(); 
            }
        }


        /// <summary>
        /// Both types get the apply button key; only an applied RFT offers roll back instead.
        /// </summary>
        public static StringsIds GetLocalizedCommandText(this RFXInfo info)
        {
            switch (info.Type)
            {
                case RFXType.RFT:
                    if (info.RFTStatus == RFTStatus.AcceptedAndAppliedByApp)
                        return new StringsIds(UITestIDs.RollBack, "Roll back");
                    return new StringsIds("RemoteOptimizationRFXDetailsButtonApply");
                case RFXType.RFU:
                    return new StringsIds("RemoteOptimizationRFXDetailsButtonApply");
                default:
                    throw new IndexOutOfRangeException(); 
            }
        }
    }
}
