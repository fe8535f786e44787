using System;
using System.Collections.Generic;
using CyveZo.App.Model.DataTypes;

namespace CyveZo.App.Model.Managers
{
	/// <summary>
	/// The user's country: chosen by the user, else known to the cloud, else from the SIM card,
	/// else from the phone's region.
	/// </summary>
	public interface IDeviceLocaleManager
	{
		event EventHandler CountryCodeChanged;

		/// <summary>The country in use, as an upper-case ISO 3166 code.</summary>
		string CountryCode { get; }

		/// <summary>The country the user chose; null when none was chosen.</summary>
		string CountryCodeUser { get; set; }

		/// <summary>The country the cloud registration holds; null when unknown.</summary>
		string CountryCodeCloud { get; set; }

		IEnumerable<CountryInfo> GetCountryList();
	}
}
