using Gandalf.Classes;

namespace Gandalf.Managers.StartupManager.Rules
{
    /// <summary>
    /// One rating detail of the NPS survey: its description and whether the user checked it.
    /// </summary>
    public class NPSOptions
    {
        public NPSOptions(bool selected, StringsIds descriptionId)
        {
            Selected = selected;
            DescriptionId = descriptionId;
        }

        public bool Selected { get; set; }

        public StringsIds DescriptionId { get; }
    }
}
