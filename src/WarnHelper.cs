/*
 * Callback that takes prompt text, and a struct holding an integer value with its byte count.
 */
namespace BatteryMonitor

{
	public delegate void OpenPromptDialogEvent(string text);

	public struct ParaInfo
	{
		public int Value;
		public int ByteNum;
	}


}
