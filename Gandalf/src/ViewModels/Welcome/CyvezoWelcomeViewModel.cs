/*
 * Builds, at construction, the ordered list of welcome-screen image parts, each paired with a
 * spacing width. List order is insertion order, running from part6 down to the full logo with zero
 * spacing. The list is a public field, not an observable collection.
 */
using System.Collections.Generic;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace Gandalf.ViewModels.Welcome
{
    public class CyvezoWelcomeViewModel : MvxViewModel
    {
        public readonly List<SoundbarElementViewModel> SoundbarElements = new List<SoundbarElementViewModel>();

        public CyvezoWelcomeViewModel()
        {
            AddSoundbarElement("logo_intro_part6", 17.5f);
            AddSoundbarElement("logo_intro_part5", 17.5f);
            AddSoundbarElement("logo_intro_part4", 15f);
            AddSoundbarElement("logo_intro_part3", 14.5f);
            AddSoundbarElement("logo_intro_part2", 13f);
            AddSoundbarElement("logo_intro_part1", 10.5f);
            AddSoundbarElement("logo_intro", 0f);
        }
        private void AddSoundbarElement(string imageName, float spaceWidth)
        {
            SoundbarElements.Add(new SoundbarElementViewModel { ImageName = imageName, SpaceWidth = spaceWidth });
        }
    }
}
