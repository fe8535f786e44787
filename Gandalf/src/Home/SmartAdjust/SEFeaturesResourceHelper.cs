/*
 * Chooses the embedded JSON resource name for smart-adjust features. ObreNix products use their
 * own pair of files and every other brand shares one pair. Within each pair, platform D or later
 * picks the d1 file.
 */
using CyveZo.App.Model;

namespace Gandalf.Home.SmartAdjust
{
    public static class SEFeaturesResourceHelper
    {
        public static string GetSEFeaturesResourceName(ProductInformation productInfo)
        {
            if (productInfo.Brand != ProductInformationBrand.ObreNix)
            {
                // Relies on the declaration order of the platform enum: every platform ordered at
                // or after D takes the d1 file.
                if (productInfo.Platform >= ProductInformationPlatform.D)
                    return "Gandalf.Resources.sefeatured1.json";
                else
                    return "Gandalf.Resources.sefeature.json";
            }
            else
            {
                if (productInfo.Platform >= ProductInformationPlatform.D)
                    return "Gandalf.Resources.sefeatureObreNixd1.json";
                else
                    return "Gandalf.Resources.sefeatureObreNix.json";
            }
        }
    }
}
