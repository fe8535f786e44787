/*
 * Lists cloud environments by short code; PRD is first, so it is the default zero value.
 */
namespace Gandalf.CloudEnvironment;

public enum CloudEnvironmentEnum
{
	PRD,
	ALP,
	VER,
	EVL,
	INT,
	STG,
	TST,
	EDU,
	DEV
}
