/*
 * JSON model of a program entry with its names, smart button keys and icon variants. Equality has
 * two modes: entries without favourites match on Index and EnvironmentId, while if either has a
 * Favorite both must have one with the same Id. GetHashCode follows the same split so equal
 * entries hash alike.
 */
using Gandalf.Favorites;
using Newtonsoft.Json;

namespace Gandalf
{
    public class ProgramInformation
    {
        [JsonProperty("environmentid")]
        public uint EnvironmentId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        public Favorite Favorite { get; set; }

        [JsonProperty("smartButton1Key")]
        public string Smartbutton1Key { get; set; }

        [JsonProperty("smartButton2Key")]
        public string Smartbutton2Key { get; set; }

        [JsonProperty("smartButton3Key")]
        public string Smartbutton3Key { get; set; }

        public string NameHi { get; set; }

        [JsonProperty("icon")]
        public string Icon { get; set; }

        [JsonProperty("iconselected")]
        public string IconSelected { get; set; }

        [JsonProperty("iconlarge")]
        public string IconLarge { get; set; }

        [JsonProperty("iconlargeselected")]
        public string IconLargeSelected { get; set; }

        [JsonProperty("iconsmall")]
        public string IconSmall { get; set; }

        [JsonProperty("iconextrasmall")]
        public string IconExtraSmall { get; set; }

        /// <summary>
        /// Replaces every "xs" in the extra-small icon name with "vs", e.g. "prog_xs" becomes
        /// "prog_vs"; a blank name gives an empty string.
        /// </summary>
        public string IconVerySmall => !string.IsNullOrWhiteSpace(IconExtraSmall) ? IconExtraSmall.Replace("xs", "vs") : string.Empty;

        public ushort Index { get; set; }
        
        [JsonProperty("iconbackground")]
        public string IconBackground { get; set; }

        [JsonProperty("icondisabled")]
        public string IconDisabled { get; set; }

        [JsonProperty("iconmuted")]
        public string IconMuted { get; set; }

        public override bool Equals(object obj)
        {
            var programInformation = obj as ProgramInformation;

            if (programInformation == null)
            {
                return false;
            }
            
            // An entry with a Favorite never equals one without, even with the same Index and
            // EnvironmentId.
            if (Favorite == null && programInformation.Favorite == null)
            {
                return Index == programInformation.Index && EnvironmentId == programInformation.EnvironmentId;
            }
            else
            {
                return programInformation.Favorite != null && Favorite != null && programInformation.Favorite.Id == Favorite.Id;
            }
        }

        /// <summary>
        /// Hashes by favourite Id when a favourite is set, otherwise by Index and EnvironmentId,
        /// matching Equals.
        /// </summary>
        public override int GetHashCode()
        {
            if (Favorite != null)
            {
                // Boxing lets the null check work whatever the type of Id; a null Id hashes to 0.
                return ((object)Favorite.Id)?.GetHashCode() ?? 0;
            }

            unchecked
            {
                // For Index 2 and EnvironmentId 5 this is 794 XOR 5 = 799; unchecked keeps
                // overflow from throwing in a checked build.
                return (Index.GetHashCode() * 397) ^ EnvironmentId.GetHashCode();
            }
        }
    }
}
