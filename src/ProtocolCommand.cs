/*
 * Holds one byte code per protocol operation, each a public field whose operation is given in its
 * trailing comment.
 */
namespace BatteryMonitor
{
    /// <summary>
    /// The codes are instance fields, not constants, so code reads them through a ProtocolCommand
    /// instance, and changing a field on one instance leaves other instances unchanged.
    /// </summary>
    public class ProtocolCommand
    {
        public byte CID2_TeleMeter = 0x42;          //遥测 
        public byte CID2_TeleState = 0x44;          //遥测状态
        public byte CID2_GetAllParas = 0x47;        //获取全部参数
        public byte CID2_SetPara = 0x49;            //设置参数
        public byte CID2_Manufacture = 0x51;        //厂家信息
        public byte CID2_ProtocolVer = 0x4F;        //获取协议版本信息
        public byte CID2_GetTime = 0x4D;            //获取时间 
        public byte CID2_SetTime = 0x4E;            //设置时间        
        public byte CID2_GetHistoryData = 0x4B;     //读取历史数据
        public byte CID2_TeleCtrlExt = 0x45;        //扩展远程控制命令
        public byte CID2_Adjust = 0xA0;             //设置校准参数
        public byte CID2_SetAllParas = 0xA1;        //设置所有参数 
        public byte CID2_ScheduleRecord = 0xA2;     //请求调度记录
        public byte CID2_GetPacksNum = 0x90;        //获取并机数量
        public byte CID2_GetSN = 0xA2;              //获取SN      
        public byte CID2_SetSN = 0xA3;              //设置SN     
        public byte CID2_GetBatSN = 0xA4;           //获取电池SN  
        public byte CID2_SetBatSN = 0xA5;           //设置电池SN   

        public byte CID2_SetCanProtocol = 0xA6;     // 设置CAN协议   
        public byte CID2_Set485Protocol = 0xA7;     // 设置RS485协议   
    }

}
