/*
 * States of a connection attempt; NotAvailable is the default zero value.
 */
namespace Gandalf.ConnectionProgress;

public enum ConnectionStatus
{
    NotAvailable,
    Connecting,
    ConnectionSucceeded,
    ConnectionProgress,
    ConnectionFailed
}
