/*
 * Tells how consent should be presented and whether its grace period has expired at a given time.
 */
using System;

namespace Gandalf.Consent;

public enum ConsentPresentationType
{
	Default,
	Dialog,
	ViewModel
}

public interface IConsentGracePeriodHandler
{
	ConsentPresentationType PresentationType { get; }


	/// <summary>
	/// The current time is passed in, so the check can be evaluated at any chosen instant.
	/// </summary>
	bool HasExpired(DateTime currentTime);
}
