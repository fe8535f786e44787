/*
 * Holds the tone settings of a program: three band steps, cutoff and crossover selectors, and a
 * list of gain handles. It supports copying, resetting to neutral and comparing by value. Clone
 * gives the copy its own handle list, so adding or replacing handles in one object does not affect
 * the other. Equals compares the bands, the selectors and the handles in order, and GetHashCode
 * uses only the bands, so the two stay consistent.
 */
using System.Collections.Generic;
using System.Linq;
using CyveZo.App.HI.BaseTypes;

namespace CyveZo.App.Model
{
	/// <summary>
	/// The bass, middle and treble gain of the selected program, in steps between
	/// <see cref="MinValue"/> and <see cref="MaxValue"/>.
	/// </summary>
	public class GainInfo
	{
		public enum CutoffFrequencySelectorType
		{
			Auto = 0,
			Low,
			Medium,
			High,
		}

		public enum CrossoverFrequencySelectorType
		{
			Auto = 0,
			Low,
			Medium,
			High,
		}

		/// <summary>
		/// The range defaults to -6..6. The setters do not clamp Bass, Middle or Treble to it.
		/// </summary>
		public int MinValue { get; set; } = -6;
		public int MaxValue { get; set; } = 6;
		public int Bass { get; set; }
		public int Middle { get; set; }
		public int Treble { get; set; }
		public bool MiddleSupported { get; set; } = true;
		public bool IsDooku { get; set; }
		/// <summary>
		/// False when the list is null or empty.
		/// </summary>
		public bool GainHandlesSupported => GainHandles != null && GainHandles.Count > 0;
		public List<GainHandle> GainHandles { get; set; } = new List<GainHandle>();
		public bool CutoffFrequencySelectorSupported { get; set; }
		public bool CrossoverFrequencySelectorsSupported { get; set; }
		public CutoffFrequencySelectorType CutoffFrequencySelector { get; set; }
		public CrossoverFrequencySelectorType CrossoverFrequencyLowSelector { get; set; }
		public CrossoverFrequencySelectorType CrossoverFrequencyHighSelector { get; set; }

		/// <summary>
		/// The fitted (neutral) gain for an instrument: every band at zero.
		/// </summary>
		public static GainInfo Default(HearingInstrumentInfo info) => new GainInfo();

		/// <summary>
		/// This replaces an existing entry and never appends, so an index outside the list throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public void SetGainHandle(int index, GainHandle gainHandle)
		{
			GainHandles[index] = gainHandle;
		}

		/// <summary>Puts every band and handle back to neutral.</summary>
		public void Reset()
		{
			Bass = 0;
			Middle = 0;
			Treble = 0;
			CutoffFrequencySelector = CutoffFrequencySelectorType.Auto;
			CrossoverFrequencyLowSelector = CrossoverFrequencySelectorType.Auto;
			CrossoverFrequencyHighSelector = CrossoverFrequencySelectorType.Auto;
			// Each handle keeps its Frequency, and its other members go back to GainHandle
			// defaults. The range and the support flags are left as they are.
			for (var i = 0; i < GainHandles.Count; i++)
			{
				GainHandles[i] = new GainHandle { Frequency = GainHandles[i].Frequency };
			}
		}

		public GainInfo Clone()
		{
			// MemberwiseClone copies every field, so without the next line both objects would
			// share one GainHandles list.
			var clone = (GainInfo)MemberwiseClone();
			clone.GainHandles = GainHandles?.ToList();
			return clone;
		}

		/// <summary>
		/// The range, MiddleSupported, IsDooku and the support flags are not compared. A null
		/// handle list counts as equal to an empty one, and handles are compared in order.
		/// </summary>
		public override bool Equals(object obj) =>
			obj is GainInfo other && other.Bass == Bass && other.Middle == Middle && other.Treble == Treble
			&& other.CutoffFrequencySelector == CutoffFrequencySelector
			&& other.CrossoverFrequencyLowSelector == CrossoverFrequencyLowSelector
			&& other.CrossoverFrequencyHighSelector == CrossoverFrequencyHighSelector
			&& (other.GainHandles ?? new List<GainHandle>()).SequenceEqual(GainHandles ?? new List<GainHandle>());

		/// <summary>
		/// Only the three bands are hashed, so equal objects always hash alike. Objects that differ
		/// only in selectors or handles share a hash.
		/// </summary>
		public override int GetHashCode() => (Bass, Middle, Treble).GetHashCode();
	}
}
