namespace CyveZo.App.Model.DataTypes
{
	/// <summary>
	/// A country the user can choose: its ISO 3166 code and shown name.
	/// </summary>
	public class CountryInfo
	{
		public CountryInfo(string countryCode, string name)
		{
			CountryCode = countryCode;
			Name = name;
		}

		public string CountryCode { get; }

		public string Name { get; set; }

		public override string ToString() => $"{CountryCode} {Name}";
	}
}
