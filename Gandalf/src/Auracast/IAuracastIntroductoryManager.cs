/*
 * Sets a boolean introductory flag and announces changes through an event carrying the new value.
 */
using System;

namespace Gandalf.Auracast;

public interface IAuracastIntroductoryManager
{
    void SetAuracastIntroductory(bool auracastIntroductory);
    event EventHandler<bool> OnAuracastIntroductoryChanged;

}
