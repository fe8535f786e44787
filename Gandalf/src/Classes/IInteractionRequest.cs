/*
 * Exposes only a Raised event with no payload for listeners to react to.
 */
using System;

namespace Gandalf.Classes;

public interface IInteractionRequest
{
    event EventHandler Raised;
}
