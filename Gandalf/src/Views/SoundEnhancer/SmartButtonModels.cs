/*
 * Holds drawing parameters for the noise, speech and wind visuals, read from JSON through the
 * Newtonsoft property names given on each member. Members marked JsonIgnore are not read from JSON
 * and carry state set while the visual runs, such as the current Value. All three models implement
 * ISEModel. NoiseModel keeps its per-dot settings in a nested NoiseDotModel, and its Value reads
 * and writes that object's AlivePoint.
 */
using Newtonsoft.Json;

namespace Gandalf.Views.SoundEnhancer
{
    public class NoiseDotModel
    {
        /// <summary>
        /// Not loaded from JSON; it is the backing value for NoiseModel.Value.
        /// </summary>
        [JsonIgnore]
        public float AlivePoint { get; set; }

        [JsonProperty("damp")]
        public bool Damp { get; set; }

        [JsonProperty("radius")]
        public float Radius { get; set; }

        [JsonProperty("radiusrandom")]
        public float RadiusRandom { get; set; }

        [JsonProperty("startradius")]
        public float StartRadius { get; set; }

        [JsonProperty("endradius")]
        public float EndRadius { get; set; }

        [JsonProperty("echo")]
        public int Echo { get; set; }

        [JsonProperty("time")]
        public float Time { get; set; }

        [JsonIgnore]
        public float Factor { get; set; }
    }

    public class NoiseModel : ISEModel
    {
        [JsonProperty("spacingh")]
        public float SpacingHorizontal { get; set; }

        [JsonProperty("spacingv")]
        public float SpacingVertical { get; set; }

        [JsonProperty("randomh")]
        public float RandomHorizontal { get; set; }

        [JsonProperty("randomv")]
        public float RandomVertical { get; set; }

        [JsonProperty("cx")]
        public float CenterX { get; set; }

        [JsonProperty("cy")]
        public float CenterY { get; set; }

        /// <summary>
        /// Must be present before Value is used, since Value reads and writes through this object.
        /// </summary>
        [JsonProperty("dots")]
        public NoiseDotModel DotModel { get; set; }

        [JsonIgnore]
        public bool HasAutomatic { get; set; }

        /// <summary>
        /// Runtime count, not loaded from JSON.
        /// </summary>
        [JsonIgnore]
        public int ValueCount { get; set; }

        /// <summary>
        /// Has no storage of its own: setting it to 0.5 sets DotModel.AlivePoint to 0.5.
        /// </summary>
        public float Value
        {
            get { return DotModel.AlivePoint; }
            set { DotModel.AlivePoint = value; }
        }
    }

    public class SpeechModel : ISEModel
    {
        [JsonProperty("innerradius")]
        public float InnerRadius { get; set; }

        [JsonProperty("outerradius")]
        public float OuterRadius { get; set; }

        [JsonProperty("minangle")]
        public float MinAngle { get; set; }
        
        [JsonProperty("maxangle")]
        public float MaxAngle { get; set; }

        [JsonProperty("time")]
        public float Time { get; set; }

        [JsonProperty("backgroundalpha")]
        public float BackgroundAlpha { get; set; }

        [JsonProperty("foregroundalpha")]
        public float ForegroundAlpha { get; set; }

        [JsonProperty("radius")]
        public float Radius { get; set; }

        /// <summary>
        /// The JSON key here is "centerY" with a capital Y, unlike the lower-case keys around it.
        /// </summary>
        [JsonProperty("centerY")]
        public float CenterY { get; set; }

        [JsonProperty("strokewidth")]
        public float StrokeWidth { get; set; }

        [JsonProperty("strokealpha")]
        public float StrokeAlpha { get; set; }

        [JsonProperty("strokeEdgeWidth")]
        public float StrokeEdgeWidth { get; set; }

        [JsonProperty("strokeEdgeAlpha")]
        public float StrokeEdgeAlpha { get; set; }

        [JsonProperty("soundcenter")]
        public float SoundCenter { get; set; }

        /// <summary>
        /// Runtime value set by code, not loaded from JSON.
        /// </summary>
        [JsonIgnore]
        public float Value { get; set; }

        [JsonIgnore]
        public bool HasAutomatic { get; set; }
    }

    public class WindModel : ISEModel
    {
        [JsonProperty("strokeWidth")]
        public float StrokeWidth { get; set; }

        [JsonProperty("strokeAlpha")]
        public float StrokeAlpha { get; set; }

        [JsonProperty("scale")]
        public float Scale { get; set; }

        [JsonProperty("rotation")]
        public float Rotation { get; set; }

        [JsonProperty("translateX")]
        public float TranslateX { get; set; }

        [JsonProperty("translateY")]
        public float TranslateY { get; set; }

        /// <summary>
        /// Bound to the JSON key "amplitude" regardless of the property's spelling.
        /// </summary>
        [JsonProperty("amplitude")]
        public float Amplidute { get; set; }

        [JsonProperty("wave_horizontal")]
        public float WaveHorizontal { get; set; }

        [JsonProperty("wave_vertical")]
        public float WaveVertical { get; set; }

        [JsonProperty("wave_translate_count")]
        public float WaveTranslateCount { get; set; }

        [JsonProperty("translation_effect")]
        public float TranslationEffect { get; set; }
 
        [JsonProperty("time")]
        public float Time { get; set; }

        /// <summary>
        /// Runtime value set by code, not loaded from JSON.
        /// </summary>
        [JsonIgnore]
        public float Value { get; set; }
    }
}
