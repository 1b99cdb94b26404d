/*
 * Enum of the link's states, from off through linking, on and breaking.
 */
namespace BatteryMonitor

{
	public enum LinkStatusEnum
	{
		LINK_OFF,
		LINKING,
		LINK_ON,
		BREAKING
	}
	
}
