/*
 * Relays the Auracast introductory flag to subscribers of OnAuracastIntroductoryChanged. It keeps
 * no state, so a call with no subscribers has no effect.
 */
using System;

namespace Gandalf.Auracast
{
    public class AuracastIntroductoryManager : IAuracastIntroductoryManager
    {
        public event EventHandler<bool> OnAuracastIntroductoryChanged;

        public void SetAuracastIntroductory(bool auracastIntroductory)
        {
            OnAuracastIntroductoryChanged?.Invoke(this, auracastIntroductory);
        }
    }
}
