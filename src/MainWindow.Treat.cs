/*
 * Reply handling. TreatRcvFrame dispatches on the request's CID2, compared with the command codes
 * in studioCtrl.ProtocolCmd. Telemeter and telestate replies are decoded into the PX staging lists
 * using the block layout from the protocol file. A telestate reply whose address equals
 * CurDispPackIndex then copies the staged values into the displayed lists and the pack summary,
 * and completes the record row that the matching telemeter reply started. Setting and history
 * replies release the waiting prompt window; TreatReceiveError handles failed requests, and the
 * helpers compute cell statistics, decode value and bit blocks, and format log and record text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.IO.Ports;
using Microsoft.Win32;

using DevExpress.Xpf.Core;
using DevExpress.Xpf.Gauges;
using System.Windows.Markup;
using DevExpress.Xpf.Bars;

namespace BatteryMonitor
{
    public partial class MainWindow
    {
        #region //处理接收帧
        #region private void TreatRcvFrame(DataFrame request, DataFrame response)
        private void TreatRcvFrame(DataFrame request, DataFrame response)
        {
            //协议版本
            if (request.CID2 == studioCtrl.ProtocolCmd.CID2_ProtocolVer)
            {
                // The reply's VER becomes the version byte of every later request frame built from
                // RemoteProtocolVer.
                studioCtrl.RemoteProtocolVer = response.VER;//无法获得正确版本时为0xff
                // Only during a link attempt does the version reply finish linking: the first data
                // requests are queued, the progress dialog closes and the state becomes LINK_ON.
                if (studioCtrl.LinkStatus == LinkStatusEnum.LINKING)
                {
                    FramesEnterQueue(ReqManufactureFrame(), ReqTeleStateFrame(), ReqTelemeterFrame());
                    if (progressDialog != null)
                    {
                        progressDialog.Close();
                        progressDialog = null;
                    }
                    studioCtrl.LinkStatus = LinkStatusEnum.LINK_ON;
                    this.linkStatusStoryBoard.Begin();
                    CommandManager.InvalidateRequerySuggested();
                }

            }
            else if (request.CID2 == studioCtrl.ProtocolCmd.CID2_Manufacture)
            {
                // Reply data holds the module name at position 0 (length 10), the software version
                // at 10 (length 2) and the maker name at 12 (length 20).
                studioCtrl.RemoteModualName = response.GetTextData(0, 10);
                studioCtrl.RemoteSoftwareVer = response.GetIntData(10, 2);
                studioCtrl.RemoteFactureName = response.GetTextData(12, 20);
            }
            else if (request.CID2 == studioCtrl.ProtocolCmd.CID2_GetTime)
            {
                int offset = 0;
                // The year is a two-unit integer, followed by month, day, hour, minute and second
                // as single bytes. The text has no zero padding, so minute 5 shows as "5".
                int yearVar = response.GetIntData(offset, 2);
                offset += 2;
                int monthVar = response.GetByteData(offset); offset += 1;
                int dayVar = response.GetByteData(offset); offset += 1;
                int hourVar = response.GetByteData(offset); offset += 1;
                int minuteVar = response.GetByteData(offset); offset += 1;
                int secondVar = response.GetByteData(offset); offset += 1;
                studioCtrl.BoardDateTimeStr = string.Format("{0}-{1}-{2}  {3}:{4}:{5}", yearVar, monthVar, dayVar, hourVar, minuteVar, secondVar);
                // Marks the waiting prompt window as successful.
                if (operationPromptDialog != null) operationPromptDialog.Result = true;
            }
            else if (request.CID2 == studioCtrl.ProtocolCmd.CID2_GetSN)
            {
                // Trailing spaces that pad the fixed-length field are trimmed.
                studioCtrl.BoardSN = response.GetTextData(0, 30).TrimEnd(' ');
                if (operationPromptDialog != null) operationPromptDialog.Result = true;
            }
            else if (request.CID2 == studioCtrl.ProtocolCmd.CID2_GetBatSN)
            {
                studioCtrl.BatSN = response.GetTextData(0, 30).TrimEnd(' ');
                if (operationPromptDialog != null) operationPromptDialog.Result = true;
            }
            else if (request.CID2 == studioCtrl.ProtocolCmd.CID2_TeleMeter)
            {
                int offset = 0;//rcvFrame.DATA_INFO 解析数据逐项偏移量
                int  rcvDataFlag;
                // The leading data-flag and pack-count bytes are optional, as set in the protocol
                // file. When present they are read only to move the offset.
                if (!studioCtrl.CP_IgnoreTeleMeterDataFlag)
                    rcvDataFlag = response.GetByteData(offset++);
                //对方数量
                int rcvPackNum;
                if (!studioCtrl.CP_IgnoreTeleMeterPackNum)
                    rcvPackNum = response.GetByteData(offset++);
                else rcvPackNum = 1;
               
                int pkAdr = response.ADR;
                // A reply from the addressed pack makes that pack the displayed one, which the
                // telestate branch checks before copying to the display.
                if (studioCtrl.CurCommPackIndex == pkAdr)                    
                    {
                        studioCtrl.CurDispPackIndex = studioCtrl.CurCommPackIndex;

                    }

                // Blocks are read in protocol-file order. Each block may start with its own count
                // byte; otherwise its defined count is assumed.
                foreach (ProtoclMeterBlock block in teleMeterBlockList)
                {
                    int rcvNum;
                    if (block.NumFieldEnable)
                        rcvNum = response.GetByteData(offset++);
                    else
                        rcvNum = block.MeterNum;
                    List<DigitVar> teleDVarlist;
                    // Cell and temperature blocks fill their own staging lists; every other block
                    // type fills the other list.
                    if (block.MeterType == "Cell")
                    {
                        teleDVarlist = teleMeterCellListPX;
                    }
                    else if (block.MeterType == "Tmpr")
                    {
                        teleDVarlist = teleMeterTmprListPX;
                    }
                    else
                    {
                        teleDVarlist = teleMeterOtherListPX;
                    }
                    // Only as many values as both the reply and the protocol define are decoded,
                    // each taking its variable's own byte width.
                    for (int i = 0; i < Math.Min(rcvNum, block.MeterNum); i++)
                    {
                        int index = block.MeterStart + i;
                        teleDVarlist[index].ConvertFill(response.GetIntData(offset, teleDVarlist[index].VarByteNum), studioCtrl.CP_MeterTmprType);
                        // Capacity values named in the protocol file are multiplied by its
                        // capacityScale (default 1); for example, 1000 with scale 0.01 gives 10.
                        if (teleDVarlist[index].VarName == studioCtrl.CP_CurCapacityName
                            || teleDVarlist[index].VarName == studioCtrl.CP_TotalCapacityName)
                        {
                            teleDVarlist[index].VarValue *= studioCtrl.CP_CapacityScale;
                        }
                        // The variable named "SOC" also drives the battery SOC held by studioCtrl.
                        if (teleDVarlist[index].VarName.Equals("SOC"))
                        {
                            studioCtrl.BatSOCVar = teleDVarlist[index];
                            studioCtrl.BatterySOC = studioCtrl.BatSOCVar.VarValue;
                        }

                        offset += teleDVarlist[index].VarByteNum;
                    }
                    // Values beyond the defined count are skipped at two bytes each; for example,
                    // 18 received for 16 defined moves the offset 4 further.
                    if (rcvNum > block.MeterNum)
                    {
                        offset += ((rcvNum - block.MeterNum) * 2);
                    }
                    else if (rcvNum < block.MeterNum)
                    {
                        // Values missing from the reply are zeroed and marked "NormalOff".
                        for (int i = rcvNum; i < block.MeterNum; i++)
                        {
                            teleDVarlist[block.MeterStart + i].VarValue = 0;
                            teleDVarlist[block.MeterStart + i].VarPromptStatus = "NormalOff";
                        }
                    }
                    // 只对cell进行统计
                    if (block.MeterType == "Cell")
                        UpdateCellStatisticsInfo(rcvNum, teleDVarlist);
                }
                // While recording, a new row is started here but not yet added; the matching
                // telestate reply fills column 5 and stores it. Columns from 6 follow
                // realRecordDataDefList: cells, temperatures, others, then max, average and min
                // cell voltage. The date and time columns hold the same value and are formatted
                // separately on output.
                if (studioCtrl.DigitRecording)
                {

                    realRecordDataRow = realRecordDataTable.NewRow();

                    studioCtrl.DigitRecordCount++;
                    realRecordDataRow[0] = studioCtrl.DigitRecordCount;
                    realRecordDataRow[1] = studioCtrl.CurDispPackIndex;
                    realRecordDataRow[2] = DateTime.Now;
                    realRecordDataRow[3] = DateTime.Now;
                    realRecordDataRow[4] = studioCtrl.WorkModeText;

                    int i = 6;
                    foreach (DigitVar item in realRecordDataDefList)
                        realRecordDataRow[i++] = item.VarValue;
                }

            }//遥测数据
            else if (request.CID2 == studioCtrl.ProtocolCmd.CID2_TeleState)
            {
                string recWorkModeText = (string)Application.Current.Resources["BackGround_Undefine"];
                int offset = 0;//rcvFrame.DATA_INFO 解析数据逐项偏移量
                // Unlike telemeter replies, telestate replies always start with the data-flag and
                // pack-count bytes.
                int rcvDataFlag = response.GetByteData(offset++);
                int rcvPackNum = response.GetByteData(offset++);
              
                int pkAdr = response.ADR;
                if (studioCtrl.CurCommPackIndex == pkAdr)
                    {
                        studioCtrl.CurDispPackIndex = studioCtrl.CurCommPackIndex;

                    }
                // GB entries are numbered across all GB blocks, in file order.
                int gbStateIndex = 0;
                foreach (ProtoclStateBlock block in teleStateBlockList)
                {
                    int rcvNum;
                    if (block.NumFieldEnable)
                        rcvNum = response.GetByteData(offset++);
                    else rcvNum = block.ByteNum;
                    if (block.SignalType == "GB_Byte")
                    {
                        // Each GB byte is a status code that GetPromptStatus turns into a prompt
                        // status; the state itself is always set true.
                        for (int i = 0; i < Math.Min(rcvNum, block.ByteNum); i++)
                        {

                            StateVar itemPX = gbStateListPX[gbStateIndex++];
                            int warns = response.GetByteData(offset++);
                            itemPX.StateValue = true;
                            itemPX.VarPromptStatus = GetPromptStatus(warns);
                        }
                        // Extra GB bytes are skipped one byte each.
                        if (rcvNum > block.ByteNum)
                            offset += (rcvNum - block.ByteNum);
                    }
                    else if (block.SignalType == "Ext_Bit")
                    {
                        // The received byte count is corrected by the block's ByteNumAdjust from
                        // the protocol file before the bits are decoded.
                        int byteNum = rcvNum + block.ByteNumAdjust;
                        ExtractBitStateData(teleStateListPX, byteNum, response, ref offset);
                    }
                    else if (block.SignalType == "Mode_Byte")
                    {
                        // A mode byte that is not in the protocol's mode table shows as undefined.
                        int workMode = response.GetByteData(offset++);
                        if (modeTextDictionary.ContainsKey(workMode))
                            recWorkModeText = modeTextDictionary[workMode];
                        else
                            recWorkModeText = (string)Application.Current.Resources["BackGround_Undefine"];
                    }
                }
                // Staged data reaches the display only for the displayed pack. Replies from other
                // packs update the staging lists only.
                if (pkAdr == studioCtrl.CurDispPackIndex)
                {
                    studioCtrl.WorkModeText = recWorkModeText;

                    // GB states also pass their prompt status to a linked digit variable and to
                    // the matching gauge variable.
                    for (int i = 0; i < gbStateListPX.Count; i++)
                    {
                        gbStateList[i].StateValue = gbStateListPX[i].StateValue;
                        gbStateList[i].VarPromptStatus = gbStateListPX[i].VarPromptStatus;
                        if (gbStateList[i].LinkDigitVar != null)
                        {
                            gbStateList[i].LinkDigitVar.VarPromptStatus = gbStateList[i].VarPromptStatus;
                            UpdateGbWarnMask(gbStateList[i].LinkDigitVar.VarName, gbStateList[i].VarPromptStatus);
                        }
                    }
                    for (int i = 0; i < teleStateListPX.Count; i++)
                    {
                        teleStateList[i].StateValue = teleStateListPX[i].StateValue;
                        teleStateList[i].VarPromptStatus = teleStateListPX[i].VarPromptStatus;
                        if (teleStateList[i].LinkDigitVar != null)
                            teleStateList[i].LinkDigitVar.UpdateLinkStatus(teleStateList[i].StateType, teleStateListPX[i].StateValue);
                        if (teleStateList[i].LinkCtrlVar != null)
                        {
                            teleStateList[i].LinkCtrlVar.UpdateLinkStatus(teleStateListPX[i].StateValue);
                        }
                        // warnStateList holds the same StateVar objects as teleStateList, so the
                        // compact warning list sees the values just copied. The list is
                        // recalculated on every pass of this loop.
                        UpdateWarnOnStateData(warnOnList, warnStateList);
                    }
                    // Staging and display lists were built from the same protocol blocks, so their
                    // indexes match.
                    for (int i = 0; i < teleMeterCellListPX.Count; i++)
                    {
                        teleMeterCellList[i].VarValue = teleMeterCellListPX[i].VarValue;
                    }
                    for (int i = 0; i < teleMeterTmprListPX.Count; i++)
                    {
                        teleMeterTmprList[i].VarValue = teleMeterTmprListPX[i].VarValue;
                    }
                    for (int i = 0; i < teleMeterOtherListPX.Count; i++)
                    {
                        teleMeterOtherList[i].VarValue = teleMeterOtherListPX[i].VarValue;
                    }
                    cellMaxVoltDigit.VarValue = cellMaxVoltDigitPX.VarValue;
                    cellAvrVoltDigit.VarValue = cellAvrVoltDigitPX.VarValue;
                    cellMinVoltDigit.VarValue = cellMinVoltDigitPX.VarValue;
                    // CellVoltDiff is (max − min) divided by the VarScale of the max-cell
                    // variable.
                    studioCtrl.CellVoltDiff = (cellMaxVoltDigit.VarValue - cellMinVoltDigit.VarValue) / cellMaxVoltDigit.VarScale;

                    studioCtrl.MaxVoltCellHeader = MaxVoltCellHeaderPX;
                    studioCtrl.MinVoltCellHeader = MinVoltCellHeaderPX;
                    // Pack summaries are skipped when checkPack is checked or the address lies
                    // outside packInfoList.
                    if (!checkPack.IsChecked.Value && pkAdr >= 0 && pkAdr < StudioCtrl.packInfoList.Count)
                    {
                        StudioCtrl.packInfoList[pkAdr].PackIndex = pkAdr;
                        StudioCtrl.packInfoList[pkAdr].PackState = "NORMAL";
                        // The pack shows "WARN" if any warning state is active, otherwise
                        // "NORMAL".
                        bool warningFlag = false;
                        foreach (StateVar state in warnStateList)
                            if (state.StateValue)
                            { warningFlag = true; break; }
                        StudioCtrl.packInfoList[pkAdr].PackState = warningFlag ? "WARN" : "NORMAL";
                        StudioCtrl.packInfoList[pkAdr].PackVoltage = BatVoltDigitVar.VarValue;
                        StudioCtrl.packInfoList[pkAdr].PackCurrent = BatAmpDigitVar.VarValue;
                        StudioCtrl.packInfoList[pkAdr].CurCapacity = BatCurCapDigitVar.VarValue;
                        StudioCtrl.packInfoList[pkAdr].AllCapacity = BatAllCapDigitVar.VarValue;
                        StudioCtrl.packInfoList[pkAdr].AvrCellVolt = cellAvrVoltDigit.VarValue;
                        StudioCtrl.packInfoList[pkAdr].MaxCellVolt = cellMaxVoltDigit.VarValue;
                        StudioCtrl.packInfoList[pkAdr].MinCellVolt = cellMinVoltDigit.VarValue;
                        // The cell number is read after the last "C" of the header. A header
                        // without a cell number (no voltage data) gives 0.
                        StudioCtrl.packInfoList[pkAdr].MaxCellVoltIndex = int.TryParse(studioCtrl.MaxVoltCellHeader.Substring(studioCtrl.MaxVoltCellHeader.LastIndexOf("C") + 1), out int maxCellIndex) ? maxCellIndex : 0;
                        // For example, a header ending in "C7" gives cell 7.
                        StudioCtrl.packInfoList[pkAdr].MinCellVoltIndex = int.TryParse(studioCtrl.MinVoltCellHeader.Substring(studioCtrl.MinVoltCellHeader.LastIndexOf("C") + 1), out int minCellIndex) ? minCellIndex : 0;
                    }
                }
                if (studioCtrl.DigitRecording)
                {
                    // The row is stored only when it was started for this same pack, which pairs a
                    // telemeter reply with the telestate reply from that pack.
                    if (realRecordDataRow != null && pkAdr == (int)realRecordDataRow[1])
                    {
                        realRecordDataRow[4] = recWorkModeText;
                        realRecordDataRow[5] = getTeleStateWarnInfo(teleStateListPX);
                        // The table keeps at most 100000 rows, dropping the oldest first.
                        if (realRecordDataTable.Rows.Count >= 100000)
                            realRecordDataTable.Rows.RemoveAt(0);
                        realRecordDataTable.Rows.Add(realRecordDataRow);

                        #region  保存记录成cvs文件
                        // Appends the row to the file created when recording started, chosen by
                        // the row's pack number.
                        string fileName = string.Format(@"{0}_Pack_{1}.xls",
                            studioCtrl.DigitRecordSyncFileName, realRecordDataRow[1]);
                        File.AppendAllText(fileName, dataRowToCSV(realRecordDataRow), UnicodeEncoding.Default);
                        // Clearing the row keeps a second telestate reply from storing it twice.
                        realRecordDataRow = null;
                        #endregion
                    }
                }
            }
            else if (request.CID2 == studioCtrl.ProtocolCmd.CID2_GetAllParas)//读参数
            {
                // Layout: data flag, count of integer parameters and their values, count of byte
                // parameters and their values, count of bit bytes and the bit bytes, then the
                // module name.
                int offset = 0;//rcvFrame.DATA_INFO 解析数据逐项偏移量
                int rcvDataFlag = response.GetByteData(offset++);
                studioCtrl.IntParaCnt = response.GetByteData(offset++);
                // A reply with more parameters than the protocol defines is rejected;
                // RunWorkerCompleted handles the exception as a bad reply.
                if (studioCtrl.IntParaCnt > intParaList.Count)
                    throw new Exception("Parameter count error");

                for (int i = 0; i < studioCtrl.IntParaCnt; i++)
                {
                    intParaList[i].ConvertFill(response.GetIntData(offset, intParaList[i].VarByteNum), studioCtrl.CP_ParaTmprType);
                    offset += intParaList[i].VarByteNum;
                }
                // Byte parameters are stored in intParaList after the integer ones, each with its
                // own byte width.
                studioCtrl.ByteParaCnt = response.GetByteData(offset++);
                //数组处理
                for (int i = studioCtrl.IntParaCnt; i < Math.Min((studioCtrl.IntParaCnt + studioCtrl.ByteParaCnt), intParaList.Count); i++)
                {
                    intParaList[i].ConvertFill(response.GetIntData(offset, intParaList[i].VarByteNum), studioCtrl.CP_ParaTmprType);
                    offset += intParaList[i].VarByteNum;
                }
                // Byte parameters beyond the list are skipped one byte each.
                if ((studioCtrl.IntParaCnt + studioCtrl.ByteParaCnt) > intParaList.Count)
                    offset += (studioCtrl.IntParaCnt + studioCtrl.ByteParaCnt - intParaList.Count);
                //end数组处理
                studioCtrl.BitParaCnt = response.GetByteData(offset++);
                byte[] fileComBits = new byte[studioCtrl.BitParaCnt];
                for (int i = 0; i < studioCtrl.BitParaCnt; i++)
                    fileComBits[i] = (byte)response.GetByteData(offset++);//接收到的data_info字段

                // Bit parameters whose byte was not received keep their values.
                for (int i = 0; i < bitParaList.Count; i++)
                {
                    ParaBitVar para = bitParaList[i];
                    if (para.ByteIndex < studioCtrl.BitParaCnt)
                    {
                        if ((fileComBits[para.ByteIndex] & (1 << para.BitIndex)) != 0)
                            para.VarValue = true;
                        else
                            para.VarValue = false;
                    }
                }

                studioCtrl.RemoteModualName = response.GetStringData(offset, 10);
                this.studioCtrl.ParaModualName = string.Copy(studioCtrl.RemoteModualName);
                // Commands that depend on ParamLoaded are re-evaluated.
                studioCtrl.ParamLoaded = true;
                CommandManager.InvalidateRequerySuggested();
                // After an "upload all" request, the progress dialog is closed and the parameter
                // dialog opens with a fixed source label.
                if (studioCtrl.UploadingAllParas)
                {
                    if (progressDialog != null)
                    {
                        progressDialog.Close();
                        progressDialog = null;
                    }
                    studioCtrl.UploadingAllParas = false;
                    this.ShowParaManageDialog("上传");
                }
            }
            else if (request.CID2 == studioCtrl.ProtocolCmd.CID2_SetPara)
            {
                //设置成功后的提示信息，顺带读取补偿参数
                string sInfo = string.Format((string)Application.Current.Resources["BackGround_SetPackTips"]
                                              + "{0}" + (string)Application.Current.Resources["BackGround_SystemOneParam"] + "{1}" + (string)Application.Current.Resources["BackGround_Sucess"], request.GetByteData(0), request.GetByteData(1));
                // Byte 1 of the request is the parameter index (see SetIntParamFrame). When it
                // equals CP_BitParaStartIndex + CP_BitParaByteNum, a manufacturer request is
                // queued.
                int BitParaBeginIndex = studioCtrl.CP_BitParaStartIndex + studioCtrl.CP_BitParaByteNum;
                if (BitParaBeginIndex == request.GetByteData(1))
                {
                    FramesEnterQueue(ReqManufactureFrame());
                }
                if (operationPromptDialog != null) operationPromptDialog.Result = true;
            }
            else if (request.CID2 == studioCtrl.ProtocolCmd.CID2_SetAllParas)
            {
                // The text built here is not shown; the prompt window is marked successful and a
                // manufacturer request is queued.
                string sInfo = string.Format((string)Application.Current.Resources["BackGround_SetPackTips"] + "{0}" + (string)Application.Current.Resources["BackGround_SystemAllParam"] + (string)Application.Current.Resources["BackGround_Sucess"], request.GetByteData(0));
                if (operationPromptDialog != null) operationPromptDialog.Result = true;
                FramesEnterQueue(ReqManufactureFrame());
            }

            //请求历史数据
            else if (request.CID2 == studioCtrl.ProtocolCmd.CID2_GetHistoryData)
            {
                // An empty reply means there is no record: the upload stops and both dialogs are
                // released.
                if (response.LENGTH == 0)
                {
                    studioCtrl.NextHistoryWarn = false;
                    studioCtrl.UploadingAllHistoryWarn = false;
                    if (progressDialog != null)
                    {
                        progressDialog.Close();
                        progressDialog = null;
                    }
                    if (operationPromptDialog != null)
                    {
                        operationPromptDialog.Result = true;
                    }
                }
                else
                {
                    int offset = 0;
                    // Layout: index byte, found flag (0 means more records, 1 means last), 7-byte
                    // date and time, mode byte, a count of state bytes and the bytes, then a count
                    // of values and the values.
                    int index = response.GetByteData(offset++);
                    int foundFlag = response.GetByteData(offset++);
                    this.studioCtrl.NextHistoryWarn = foundFlag == 0x0;
                    CommandManager.InvalidateRequerySuggested();
                    DataRow historyRow = historyRecordDataTable.NewRow();
                    // Rows are numbered from 1 in arrival order.
                    historyRow[0] = historyRecordDataTable.Rows.Count + 1;
                    historyRow[1] = response.GetDateTime(offset, 7);
                    historyRow[2] = historyRow[1];
                    offset += 7;
                    int workModeValue = response.GetByteData(offset++);
                    if (modeTextDictionary.ContainsKey(workModeValue))
                        historyRow[3] = modeTextDictionary[workModeValue];
                    else
                        historyRow[3] = (string)Application.Current.Resources["BackGround_Undefine"];

                    //解析告警信息
                    int rcvNum = response.GetByteData(offset++);
                    // History states are decoded into the history template list, not the live
                    // state lists.
                    ExtractBitStateData(HistoryRecordStateList, rcvNum, response, ref offset);
                    StringBuilder sbState = new StringBuilder();
                    foreach (StateVar item in HistoryRecordStateList)
                    {
                        if (item.StateType != "Normal" && item.StateValue)
                        {
                            sbState.Append(item.StateName);
                            sbState.Append(' ');
                        }
                    }
                    if (sbState.Length > 0)
                        historyRow[4] = sbState.ToString();
                    else
                        historyRow[4] = (string)Application.Current.Resources["BackGround_None"];
                    rcvNum = response.GetByteData(offset++);
                    // Values fill the history template list, whose order matches the table's
                    // columns from 5 on.
                    ExtractTeleMeterData(historyRecordDigitList, 0, historyRecordDigitList.Count, rcvNum, response, ref offset);

                    int col = 5;
                    foreach (DigitVar item in historyRecordDigitList)
                        historyRow[col++] = item.VarValue;
                    historyRecordDataTable.Rows.Add(historyRow);


                    // During "read all", found flag 0 queues the next record and 1 ends the run.
                    // Any other value throws, and TreatReceiveError then asks for the current
                    // record again.
                    if (studioCtrl.UploadingAllHistoryWarn)
                    {
                        //up to last to stop progressDialog
                        if (foundFlag == 0)//not end
                        {
                            FramesEnterQueue(ReqHistoryWarnFrame(DataFrame.ReqWarnType.Next));
                        }
                        else if (foundFlag == 1)//get last
                        {
                            studioCtrl.UploadingAllHistoryWarn = false;
                            if (progressDialog != null)
                            {
                                progressDialog.Close();
                                progressDialog = null;
                            }
                        }
                        else
                        {
                            throw new Exception("Undefined Command type");
                        }
                    }

                    if (operationPromptDialog != null)
                    {
                        // Here the prompt window is closed rather than marked done.
                        operationPromptDialog.Close();
                    }
                }
            }
            else if (request.CID2 == studioCtrl.ProtocolCmd.CID2_Adjust ||      //请求数据调整
                    request.CID2 == studioCtrl.ProtocolCmd.CID2_TeleCtrlExt ||   //在线维护遥控
                    request.CID2 == studioCtrl.ProtocolCmd.CID2_ScheduleRecord||
                    request.CID2 == studioCtrl.ProtocolCmd.CID2_SetTime ||
                    request.CID2 == studioCtrl.ProtocolCmd.CID2_SetSN ||
                    request.CID2 == studioCtrl.ProtocolCmd.CID2_SetBatSN||
                    request.CID2 == studioCtrl.ProtocolCmd.CID2_Set485Protocol||
                    request.CID2 == studioCtrl.ProtocolCmd.CID2_SetCanProtocol
                    )
            {

                // These commands have no reply data to decode; the prompt window is only marked
                // successful.
                if (operationPromptDialog != null) operationPromptDialog.Result = true;
            }
        }
        #endregion
        #region void UpdatePackStatisticInfo(PackInfoVar pack)
        /// <summary>
        /// Fills a pack's summary from its own variables. Capacities are scaled in place, so the
        /// variables must hold freshly decoded values. SOC is 100 × current / total capacity,
        /// capped at 100, and 0 when total is 0; for example, 40 of 80 gives 50. Cell maxima and
        /// minima use 1-based indexes, and the temperature count is set to 8.
        /// </summary>
        void UpdatePackStatisticInfo(PackInfoVar pack)
        {
            //电池包的总电压、电流
            pack.PackVoltage = pack.voltDigitVar.VarValue;
            pack.PackCurrent = pack.ampDigitVar.VarValue;
            pack.curCapDigitVar.VarValue *= studioCtrl.CP_CapacityScale;
            pack.allCapDigitVar.VarValue *= studioCtrl.CP_CapacityScale;
            pack.CurCapacity = pack.curCapDigitVar.VarValue;
            pack.AllCapacity = pack.allCapDigitVar.VarValue;
            //SOC
            float soc = 0;
            if (pack.AllCapacity > 0)
            {
                soc = 100 * (pack.CurCapacity / pack.AllCapacity);
                if (soc > 100)
                    soc = 100;
            }
            pack.BatterySOC = soc;
            //各电池单体的最大、最小、平均电压
            if (pack.CellNum > 0)
            {
                float maxVol, minVol, avgVol;
                int maxIndex, minIndex;
                maxIndex = minIndex = 0;
                maxVol = float.MinValue;
                minVol = float.MaxValue;
                avgVol = 0;
                for (int i = 0; i < pack.CellNum; i++)
                {
                    if (i >= pack.teleMeterCellList.Count)
                        break;
                    float value = pack.teleMeterCellList[i].VarValue;
                    avgVol += value;
                    if (value > maxVol)
                    {
                        maxVol = value;
                        maxIndex = i;
                    }
                    if (value < minVol)
                    {
                        minVol = value;
                        minIndex = i;
                    }
                }
                pack.MaxCellVolt = maxVol;
                pack.MaxCellVoltIndex = maxIndex + 1;
                pack.MinCellVolt = minVol;
                pack.MinCellVoltIndex = minIndex + 1;
                pack.AvrCellVolt = avgVol / pack.CellNum;
            }
            //各个探头的温度
            pack.TmprNum = 8;
        }
        #endregion

        #region 更新模拟量Gauge告警蒙板颜色
        /// <summary>
        /// Sets the prompt status on the fixed display variable whose name matches. The first match
        /// in this order wins, and unknown names are ignored.
        /// </summary>
        void UpdateGbWarnMask(string varName, string warnMask)
        {
            if (varName == BatVoltDigitVar.VarName)
                BatVoltDigitVar.VarPromptStatus = warnMask;
            else if (varName == BatAmpDigitVar.VarName)
                BatAmpDigitVar.VarPromptStatus = warnMask;
            else if (varName == BatCurCapDigitVar.VarName)
                BatCurCapDigitVar.VarPromptStatus = warnMask;
            else if (varName == BatAllCapDigitVar.VarName)
                BatAllCapDigitVar.VarPromptStatus = warnMask;
            else if (varName == cellMaxVoltDigit.VarName)
                cellMaxVoltDigit.VarPromptStatus = warnMask;
            else if (varName == cellAvrVoltDigit.VarName)
                cellAvrVoltDigit.VarPromptStatus = warnMask;
            else if (varName == cellMinVoltDigit.VarName)
                cellMinVoltDigit.VarPromptStatus = warnMask;
            else if (varName == EnvirTmprDigit.VarName)
                EnvirTmprDigit.VarPromptStatus = warnMask;
            else if (varName == PowerTmprDigit.VarName)
                PowerTmprDigit.VarPromptStatus = warnMask;
            else if (varName == CyclesDigit.VarName)
                CyclesDigit.VarPromptStatus = warnMask;
          
           
        }
        #endregion
        #endregion
        #region //处理通讯故障
        #region private void TreatReceiveError(string errMsg, DataFrame reqFrame)
        /// <summary>
        /// A null request is ignored. Failed version requests are re-queued while linking, so a
        /// link attempt retries until it succeeds or is cancelled. Failed history requests are
        /// asked again during "read all". For history, parameter and setting requests, an open
        /// prompt window is marked failed, shown the error in parentheses and brought to the front.
        /// Other request types change nothing.
        /// </summary>
        private void TreatReceiveError(string errMsg, DataFrame reqFrame)
        {
            if (reqFrame == null)
            {
                return;
            }
            //请求帧类型
            string msg;
            if (reqFrame.CID2 == studioCtrl.ProtocolCmd.CID2_ProtocolVer)
            {
                msg = string.Format((string)Application.Current.Resources["BackGround_GetVersionFail"] + "{0}",
                                                errMsg);
                if (studioCtrl.Linking)
                    FramesEnterQueue(ReqProtocolVerFrame());
            }
            else if (reqFrame.CID2 == studioCtrl.ProtocolCmd.CID2_Manufacture)
            {
                msg = string.Format((string)Application.Current.Resources["BackGround_GetManufacturerInfoFail"] + "{0}",
                                                errMsg);

            }
            else if (reqFrame.CID2 == studioCtrl.ProtocolCmd.CID2_TeleMeter)
            {
                msg = string.Format((string)Application.Current.Resources["BackGround_GetTeleMeterDataFail"] + "{0}",
                                                        errMsg);
            }
            else if (reqFrame.CID2 == studioCtrl.ProtocolCmd.CID2_TeleState)
            {
                msg = string.Format((string)Application.Current.Resources["BackGround_GetTeleStateDataFail"] + "{0}",
                                                      errMsg);
            }
            else if (reqFrame.CID2 == studioCtrl.ProtocolCmd.CID2_GetHistoryData)
            {
                msg = string.Format((string)Application.Current.Resources["BackGround_GetHistoryWarnFail"] + "{0}",
                                                      errMsg);
                if (studioCtrl.UploadingAllHistoryWarn)
                {
                    FramesEnterQueue(ReqHistoryWarnFrame(DataFrame.ReqWarnType.ResendCurrent));
                }
                if (operationPromptDialog != null)
                {
                    operationPromptDialog.Result = false;
                    operationPromptDialog.ErrMsg = string.Format("({0})", errMsg);
                    operationPromptDialog.Activate();
                }
            }
            else if (reqFrame.CID2 == studioCtrl.ProtocolCmd.CID2_GetAllParas ||//参数获取
                    reqFrame.CID2 == studioCtrl.ProtocolCmd.CID2_SetPara ||//参数设置
                    reqFrame.CID2 == studioCtrl.ProtocolCmd.CID2_SetAllParas ||//设置所有参数
                    reqFrame.CID2 == studioCtrl.ProtocolCmd.CID2_TeleCtrlExt ||//在线维护遥控
                    reqFrame.CID2 == studioCtrl.ProtocolCmd.CID2_ScheduleRecord||
                    reqFrame.CID2 == studioCtrl.ProtocolCmd.CID2_SetTime
                     )//设置时间
            {
                if (operationPromptDialog != null)
                {
                    operationPromptDialog.Result = false;
                    operationPromptDialog.ErrMsg = string.Format("({0})", errMsg);
                    operationPromptDialog.Activate();
                }
            }
            else
            {
                msg = errMsg;
            }
        }
        #endregion
        #endregion

        private void addRecordFrame(DataFrame reqFrame, DataFrame ackFrame)
        {
            // Adds a success entry with the request's comment and both frames shown as text and as
            // hex.
            CommunicationRecord recordItem = new CommunicationRecord();
            recordItem.ReqInfoText = reqFrame.Comment;
            recordItem.RequestText = reqFrame.ToViewAscString() + "\n" + reqFrame.ToViewHexString();
            recordItem.ResponseText = ackFrame.ToViewAscString() + "\n" + ackFrame.ToViewHexString();

            recordItem.AckInfoText = "BMS response OK";
            recordItem.IsAckError = false;
            recordframeList.Add(recordItem);
        }
        private void addRecordFrame(DataFrame reqFrame, string ackText, string ackError)
        {
            // Adds an error entry. The received text is shown without its last character, followed
            // by each character's code as two hex digits; for example, "A" gives "41 ". This
            // overload keeps the list at 101 entries by dropping the oldest before adding.
            CommunicationRecord recordItem = new CommunicationRecord();
            if (reqFrame != null)
            {
                recordItem.ReqInfoText = reqFrame.Comment;
                recordItem.RequestText = reqFrame.ToViewAscString() + "\n" + reqFrame.ToViewHexString();
            }

            recordItem.AckInfoText = "BMS response Error : " + ackError;
            recordItem.IsAckError = true;
            if (ackText != null && ackText.Length > 1)
            {
                StringBuilder hexStr = new StringBuilder();
                hexStr.Append("\n");
                foreach (char item in ackText)
                {
                    // 不足两位，在前面补0 XX
                    hexStr.AppendFormat("{0:X2} ", (int)item);
                }
                recordItem.ResponseText = ackText.Substring(0, ackText.Length - 1) + hexStr.ToString();
            }
            //显示最大条数
            if (recordframeList.Count > 100)
            {
                recordframeList.RemoveAt(0);
            }
            recordframeList.Add(recordItem);
        }
        #region private string GetPromptStatus(int warnVal)
        private string GetPromptStatus(int warnVal)
        {
            string retStr;
            // Maps a GB status byte: 0 is normal, 1 under, 2 over, 0xf0 other, and any other value
            // protect.
            switch (warnVal)
            {
                case 0:
                    retStr = "NormalOn";
                    break;
                case 1:
                    retStr = "UnderOn";
                    break;
                case 2:
                    retStr = "OverOn";
                    break;
                case 0xf0:
                    retStr = "OtherOn";
                    break;
                default:
                    retStr = "ProtectOn";
                    break;
            }
            return retStr;
        }
        #endregion
        #region private void UpdateCellStatisticsInfo(int rcvCellNum, List<DigitVar> cellList)
        private void UpdateCellStatisticsInfo(int rcvCellNum, List<DigitVar> cellList)
        {
            //现在的电压
            float maxVol, minVol, avgVol;
            // Looks at the first min(rcvCellNum, list size) cells; on ties the lower index is
            // kept. A maximum or minimum of 0, or no cells at all, gives the header without a cell
            // number and a value of 0. Otherwise the header gets "C" and the 1-based cell number,
            // for example "C3". The average divides by the same count, so with no cells it is
            // 0f/0, which is NaN.
            maxVol = float.MinValue;
            minVol = float.MaxValue;
            avgVol = 0f;
            //统计电压
            int maxIndex = 0;
            int minIndex = 0;

            for (int i = 0; i < rcvCellNum; i++)
            {
                if (i >= cellList.Count)
                    break;
                //统计平均电压
                avgVol += cellList[i].VarValue;
                //统计最高电压值
                if (cellList[i].VarValue > maxVol)
                {
                    maxVol = cellList[i].VarValue;
                    maxIndex = i;
                }
                //统计最低电压值
                if (cellList[i].VarValue < minVol)
                {
                    minVol = cellList[i].VarValue;
                    minIndex = i;
                }
            }
            if (maxVol == float.MinValue || maxVol == 0)
            {
                maxVol = 0;
                MaxVoltCellHeaderPX = (string)Application.Current.Resources["BackGround_MaxVolt"];
            }
            else
                MaxVoltCellHeaderPX = string.Format((string)Application.Current.Resources["BackGround_MaxVolt"] + "C{0}", maxIndex + 1);
            if (minVol == float.MaxValue || minVol == 0)
            {
                minVol = 0;
                MinVoltCellHeaderPX = (string)Application.Current.Resources["BackGround_MinVolt"];
            }
            else
                MinVoltCellHeaderPX = string.Format((string)Application.Current.Resources["BackGround_MinVolt"] + "C{0}", minIndex + 1);
            cellMaxVoltDigitPX.VarValue = maxVol;
            cellMinVoltDigitPX.VarValue = minVol;
            cellAvrVoltDigitPX.VarValue = avgVol / Math.Min(rcvCellNum, cellList.Count);
        }
        #endregion
        #region private void ExtractTeleMeterData(List<DigitVar> teleMeterList, int start, int meterNum,...)
        private void ExtractTeleMeterData(List<DigitVar> teleMeterList, int start, int meterNum, int rcvNum, DataFrame rcvFrame, ref int offset)
        {
            // Same rules as the telemeter block decoding in TreatRcvFrame: decode min(rcvNum,
            // meterNum) values from start, skip extra values at two bytes each, and zero and mark
            // "NormalOff" the missing ones.
            int teleMeterIndex = 0;
            for (int i = 0; i < Math.Min(rcvNum, meterNum); i++)
            {
                teleMeterIndex = start + i;
                teleMeterList[teleMeterIndex].ConvertFill(rcvFrame.GetIntData(offset,
                                                                   teleMeterList[teleMeterIndex].VarByteNum), studioCtrl.CP_MeterTmprType);
                offset += teleMeterList[teleMeterIndex].VarByteNum;
            }
            if (rcvNum > meterNum)
            {
                offset += ((rcvNum - meterNum) * 2);
            }
            else if (rcvNum < meterNum)
            {
                for (int i = rcvNum; i < meterNum; i++)
                {
                    teleMeterList[start + i].VarValue = 0;
                    teleMeterList[start + i].VarPromptStatus = "NormalOff";
                }
            }
        }
        #endregion
        #region private void ExtractBitStateData(List<StateVar> normalStateList, int rcvByteNum,..)
        private void ExtractBitStateData(List<StateVar> normalStateList, int rcvByteNum, DataFrame rcvFrame, ref int offset)
        {
            // Reads rcvByteNum bytes, then sets each state whose byte was received from its bit;
            // states in bytes that were not received keep their values. A "WorkModel" entry
            // instead sets the mode text when its bit is set. Linked digit and control variables
            // are updated with the new state.
            if (rcvByteNum == 0) return;
            int[] bitArray = new int[rcvByteNum];
            for (int i = 0; i < rcvByteNum; i++) bitArray[i] = rcvFrame.GetByteData(offset++);
            for (int i = 0; i < normalStateList.Count; i++)
            {
                StateVar var = normalStateList[i];
                if (var.ByteIndex < rcvByteNum)
                {

                    //WorkModel控制
                    if (var.StateType == "WorkModel")
                    {
                        if ((bitArray[var.ByteIndex] & (1 << var.BitIndex)) != 0)
                            studioCtrl.WorkModeText = var.StateName;
                    }
                    else
                    {
                        //计算状态
                        if ((bitArray[var.ByteIndex] & (1 << var.BitIndex)) != 0)
                            var.StateValue = true;
                        else
                            var.StateValue = false;
                        if (var.LinkDigitVar != null)
                            var.LinkDigitVar.UpdateLinkStatus(var.StateType, var.StateValue);
                        //绑定到控制变量的状态
                        if (var.LinkCtrlVar != null)
                            var.LinkCtrlVar.UpdateLinkStatus(var.StateValue);
                    }
                }
            }
        }
        #endregion
        private string getTeleStateWarnInfo(List<StateVar> teleStateListData)
        {
            // Joins the names of active non-"Normal" states with spaces, or returns the "none"
            // text if there are none.
            StringBuilder sb = new StringBuilder();
            foreach (StateVar item in teleStateListData)
            {
                if (item.StateType != "Normal" && item.StateValue)
                {
                    sb.Append(item.StateName);
                    sb.Append(' ');
                }
            }

            string tempStr = sb.ToString();
            if (tempStr == string.Empty)
                tempStr = (string)Application.Current.Resources["BackGround_None"];
            return tempStr;
        }
        private string dataRowToCSV(DataRow dataRow)
        {
            // Writes one tab-separated line matching the header written when recording started:
            // pack, date, time, mode, warnings, then each value formatted from its variable's
            // scale. Column 0 is skipped, and columns from 6 on must hold floats, as set when the
            // row was started.
            StringBuilder builder = new StringBuilder();
            //使用Tab分隔
            string separator = "\t";
            string lineSeparator = "\r\n";
            var rowVals = dataRow.ItemArray;
            builder.Append((int)rowVals[1]);
            builder.Append(separator);
            builder.AppendFormat("{0:yyyy-MM-dd}", rowVals[2]);
            builder.Append(separator);
            builder.AppendFormat("{0:HH:mm:ss}", rowVals[3]);
            builder.Append(separator);
            builder.Append(rowVals[4]);
            builder.Append(separator);
            builder.Append(rowVals[5]);
            builder.Append(separator);
            int col = 6;
            foreach (DigitVar item in realRecordDataDefList)
            {
                float val = (float)rowVals[col++];
                string formatStr = RealTimeRecordDialog.GetStringFormat(item.VarScale, string.Empty);
                builder.AppendFormat(formatStr, val);
                builder.Append(separator);

            }
            builder.Append(lineSeparator);
            return builder.ToString();
        }
    }
}
