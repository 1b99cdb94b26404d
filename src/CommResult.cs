namespace BatteryMonitor
{
    // 通信结果存储在队列里，在主线程中逐一读取
    public class CommResult
    {
        public DataFrame RequestFrame;
        public string RecieveStr;
        public string ErrMsg;

        /// <summary>
        /// errMsg defaults to empty when no error is given.
        /// </summary>
        public CommResult(DataFrame request, string rcecieve, string errMsg = "")
        {
            this.RequestFrame = request;
            this.RecieveStr = rcecieve;
            this.ErrMsg = errMsg;
        }
    }
}
