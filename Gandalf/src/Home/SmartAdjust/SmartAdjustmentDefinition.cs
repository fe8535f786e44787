/*
 * Data for one smart-adjust option: target feature settings, volume and tone values, and the rules
 * that say which price points, features and input modes it applies to.
 */
using System.Collections.Generic;
using CyveZo.App.Model;

namespace Gandalf.Home.SmartAdjust;

public class SmartAdjustmentDefinition
{
    public int EnvironmentId { get; set; }

    public string Key { get; set; }

    /// <summary>
    /// Id is an alias of Key, so both always return the same string.
    /// </summary>
    public string Id => Key;

    public string NoiseReduction { get; set; }
            
    public string SpeechFocus { get; set; }
            
    public string WindNoiseReduction { get; set; }

    /// <summary>
    /// The volume and tone values default to NaN, so every numeric comparison against them is false
    /// until a value is assigned.
    /// </summary>
    public float MicrophoneVolume { get; set; } = float.NaN;

    public float StreamerVolume { get; set; } = float.NaN;

    public int NudgeItem { get; set; }

    public float Treble { get; set; } = float.NaN;

    public float Middle { get; set; } = float.NaN;

    public float Bass { get; set; } = float.NaN;

    /// <summary>
    /// The lists start empty rather than null, so they can be enumerated without a null check
    /// unless a caller assigns null.
    /// </summary>
    public List<string> PricePointSupport { get; set; } = new();

    public List<string> RequiresFeaturesToBePresent { get; set; } = new();
    public List<string> RequiresFeaturesToBeAbsent { get; set; } = new();

    public List<ProgramInputMode> EnabledWithInputModes { get; set; } = new();

    public List<ProgramInputMode> DisabledWithInputModes { get; set; } = new();
}
