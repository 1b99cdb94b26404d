/*
 * Holds one request frame with the text received for it and an error message, which is empty when
 * omitted.
 */
namespace BatteryMonitor
{
    // 通信结果存储在队列里，在主线程中逐一读取
    public class CommResult
    {
        public DataFrame RequestFrame;
        public string ReceiveStr;
        public string ErrMsg;

        public CommResult(DataFrame request, string receive, string errMsg = "")
        {
            this.RequestFrame = request;
            this.ReceiveStr = receive;
            this.ErrMsg = errMsg;
        }
    }
}
