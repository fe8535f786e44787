/*
 * Returns the device locale manager's country list, with the display name of the first entry whose
 * code upper-cases to TW replaced by a fixed string.
 */
using System.Collections.Generic;
using System.Linq;
using CyveZo.App.Model.DataTypes;
using CyveZo.App.Model.Managers;

namespace Gandalf.Helpers
{
    public static class DeviceLocaleHelper
    {
        public static IEnumerable<CountryInfo> GetCountryList(IDeviceLocaleManager deviceLocaleManager)
        {
            return MakeChinaHappy(deviceLocaleManager.GetCountryList());
        }

        private static IEnumerable<CountryInfo> MakeChinaHappy(IEnumerable<CountryInfo> countries)
        {
            // ToList materializes the sequence once, so the entry found below is part of the list
            // that is returned.
            List<CountryInfo> result = countries.ToList();
            var taiwan = result.FirstOrDefault(x => x.CountryCode.ToUpper().Equals("TW"));
            // If no entry has that code, the list comes back unchanged.
            if (taiwan != null)
            {
                taiwan.Name = "Taiwan, China";
            }
            return result;
        }
    }
}
