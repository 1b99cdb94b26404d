/*
 * Enums for function switch state, refresh mode, history request type and frame direction.
 */
namespace BatteryMonitor

{
	public enum FunSwitchStatus
	{
		开启   = 0,
		关闭 =  1
	}
	public enum RemoteFreshMode
	{
		交错  =  0,
		连续 =  1
	}
	public enum RequestHistoryWarnType
	{
		First, 
		Next, 
		All, 
		Closing
	}
	public enum FrameDirection {
		Request,
		Response
	}
	
}
