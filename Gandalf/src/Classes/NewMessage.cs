/*
 * Delegate for a text message arriving on a given data channel.
 */
using Gandalf.OpenTok.SignalProtocol;

namespace Gandalf.Classes;

public delegate void NewMessage(DataChannel channel, string message);
