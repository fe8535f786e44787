using System;
using System.Linq;

namespace CyveZo.App.Model
{
	public enum ProductInformationBrand
	{
		CyveZo = 0,
		ObreNix,
		Fenlario,
	}

	/// <summary>Hardware platform generations, oldest first, so later ones compare greater.</summary>
	public enum ProductInformationPlatform
	{
		Unknown = 0,
		A,
		B,
		C,
		D,
		E,
		F,
		/// <summary>The "Pico" platform.</summary>
		P,
	}

	/// <summary>
	/// What a hearing instrument's advertised name tells about the product: the brand named in
	/// it and the platform generation given by its last word (a letter, optionally followed by
	/// digits, such as "D" or "E2").
	/// </summary>
	public class ProductInformation
	{
		public ProductInformation(string deviceName)
		{
			DeviceName = deviceName ?? string.Empty;

			Brand = Enum.GetValues(typeof(ProductInformationBrand)).Cast<ProductInformationBrand>()
				.Where(b => b != ProductInformationBrand.CyveZo)
				.FirstOrDefault(b => DeviceName.IndexOf(b.ToString(), StringComparison.OrdinalIgnoreCase) >= 0);

			var lastWord = DeviceName.Split(new[] { ' ', '-', '_' }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault();
			if (lastWord != null && lastWord.Length >= 1 && lastWord.Skip(1).All(char.IsDigit)
				&& Enum.TryParse(lastWord.Substring(0, 1).ToUpperInvariant(), out ProductInformationPlatform platform)
				&& platform != ProductInformationPlatform.Unknown)
			{
				Platform = platform;
				PlatformGeneration = lastWord.Length > 1 ? int.Parse(lastWord.Substring(1)) : 0;
			}

			// The price point is the first digit of the first word made of digits (for example
			// "9" in "ONE 961").
			var number = DeviceName.Split(' ').FirstOrDefault(w => w.Length > 0 && w.All(char.IsDigit));
			PricePointShortForm = number == null ? (int?)null : number[0] - '0';
		}

		public string DeviceName { get; }

		public ProductInformationBrand Brand { get; }

		public ProductInformationPlatform Platform { get; }

		/// <summary>The generation within the platform (2 for "D2"); 0 when not given.</summary>
		public int PlatformGeneration { get; }

		/// <summary>The price point digit of the product; null when the name has none.</summary>
		public int? PricePointShortForm { get; }

		public ProductInformationFormFactor FormFactor { get; set; }
	}
}
