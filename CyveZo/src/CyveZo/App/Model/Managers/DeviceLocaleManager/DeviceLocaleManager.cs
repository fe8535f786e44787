/*
 * Works out the country in use from a fallback chain: the user's stored code, then the cloud's,
 * then the SIM country a platform subclass supplies, then the current region, and "US" when none
 * is usable. Each source passes through Normalize, so a blank value or one that is not two letters
 * long is skipped. Both stored codes live in the persistence manager's user settings. Setting
 * either code writes or deletes it, flushes, and raises CountryCodeChanged only when the resolved
 * code differs afterwards.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CyveZo.App.Model.DataTypes;
using Persistence;

namespace CyveZo.App.Model.Managers.DeviceLocaleManager
{
	/// <summary>
	/// Keeps the user's and the cloud's country in the settings and works out the country in use.
	/// Platforms give the SIM card's country.
	/// </summary>
	public class DeviceLocaleManager : IDeviceLocaleManager
	{
		public const string CountryCodeUserKey = "devicelocale.countrycode.user";
		public const string CountryCodeCloudKey = "devicelocale.countrycode.cloud";

		private readonly IPersistenceManager _persistenceManager;

		public DeviceLocaleManager(IPersistenceManager persistenceManager)
		{
			_persistenceManager = persistenceManager ?? throw new ArgumentNullException(nameof(persistenceManager));
		}

		public event EventHandler CountryCodeChanged;

		/// <summary>
		/// For example, a user code of "DEU" normalizes to null, so the cloud code is tried next.
		/// </summary>
		public string CountryCode =>
			Normalize(CountryCodeUser) ?? Normalize(CountryCodeCloud) ?? Normalize(GetSIMCountry()) ?? Normalize(GetRegionCountry()) ?? "US";

		public string CountryCodeUser
		{
			get => _persistenceManager.GetUserSettingAsString(CountryCodeUserKey);
			set => Store(CountryCodeUserKey, value);
		}

		public string CountryCodeCloud
		{
			get => _persistenceManager.GetUserSettingAsString(CountryCodeCloudKey);
			set => Store(CountryCodeCloudKey, value);
		}

		/// <summary>Every country .NET knows a region for, named in the app's language (English), sorted by that name.</summary>
		public IEnumerable<CountryInfo> GetCountryList() =>
			CultureInfo.GetCultures(CultureTypes.SpecificCultures)
				.Select(c =>
				{
					try
					{
						return new RegionInfo(c.Name);
					}
					catch (ArgumentException)
					{
						// A culture whose name gives no region is skipped rather than failing the
						// whole list.
						return null;
					}
				})
				.Where(r => r != null && r.TwoLetterISORegionName.Length == 2 && char.IsLetter(r.TwoLetterISORegionName[0]))
				.GroupBy(r => r.TwoLetterISORegionName)
				.Select(g => new CountryInfo(g.Key, g.First().EnglishName))
				.OrderBy(c => c.Name, StringComparer.CurrentCulture)
				.ToList();

		/// <summary>The SIM card's country; null where the platform has none.</summary>
		protected virtual string GetSIMCountry() => null;

		protected virtual string GetRegionCountry()
		{
			try
			{
				return RegionInfo.CurrentRegion.TwoLetterISORegionName;
			}
			catch (ArgumentException)
			{
				return null;
			}
		}

		private void Store(string key, string value)
		{
			// The code is resolved before the write so the event fires only on a real change.
			// Storing a cloud code while a user code is set leaves CountryCode unchanged and
			// raises nothing.
			var before = CountryCode;
			// Removing the setting for null or empty lets the chain fall through to the next
			// source.
			if (string.IsNullOrEmpty(value))
			{
				_persistenceManager.DeleteUserSetting(key);
			}
			else
			{
				_persistenceManager.SetUserSetting(key, value.ToUpperInvariant());
			}

			_persistenceManager.FlushUserSettings();
			if (before != CountryCode)
			{
				CountryCodeChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// The code is trimmed before the length check, so " gb " gives "GB", while "GBR" gives
		/// null.
		/// </summary>
		private static string Normalize(string code) =>
			string.IsNullOrWhiteSpace(code) || code.Trim().Length != 2 ? null : code.Trim().ToUpperInvariant();
	}
}
