using System.Collections.Generic;

namespace CyveZo.App.Model
{
	/// <summary>
	/// The hearing instrument checker settings (Resources.HearingInstrumentChecker.json): which
	/// cloud services are switched off and which hearing instruments this app or another app
	/// supports.
	/// </summary>
	public class Connectivity
	{
		public bool CloudDisabled { get; set; }

		public bool RSRDisabled { get; set; }

		public bool TSGVolumeDisabled { get; set; }

		/// <summary>Product names this app supports; empty means every product.</summary>
		public List<string> SupportedHIs { get; set; } = new List<string>();

		/// <summary>Product names this app supports but another app of the maker suits better.</summary>
		public List<string> SuggestedAppSupportedHIs { get; set; } = new List<string>();

		/// <summary>Product names only another app supports.</summary>
		public List<string> OtherAppSupportedHIs { get; set; } = new List<string>();
	}
}
