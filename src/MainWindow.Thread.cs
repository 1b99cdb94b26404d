/*
 * Serial request and response loop. TxdRequestFrame starts the BackgroundWorker with one frame.
 * BackgroundWorker_DoWork writes the frame on the worker thread, reads a reply ending in a
 * carriage return and returns a CommResult. BackgroundWorker_RunWorkerCompleted treats the result
 * as a break, a timeout, a port error or a reply: it hands replies to TreatRcvFrame, logs frames
 * when logging is on, and calls SendCommRequest. SendCommRequest sends the next queued frame or
 * continues the automatic telemeter and telestate alternation through freshDelayTimer. Only one
 * exchange runs at a time, since frames offered while the worker is busy are not sent.
 */
using System;
using System.Data;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.ComponentModel;
using System.IO.Ports;
using Microsoft.Win32;
using DevExpress.Xpf.Core;

namespace BatteryMonitor
{
    public partial class MainWindow
    {
        #region private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread and returns every outcome as a CommResult. An empty
            // ReceiveStr with an empty ErrMsg counts as a timeout; an empty ReceiveStr with a
            // message counts as any other failure.
            BackgroundWorker worker = sender as BackgroundWorker;
            //得到参数
            DataFrame txdFrame = (DataFrame)e.Argument;

            string recStr;
            try
            {
                // Drops stale bytes from an earlier exchange, so the text read next belongs to
                // this request.
                serialPort1.DiscardInBuffer();//清除接收缓冲

                /*组成发送缓冲区的数据*/
                string txdStr = txdFrame.ToTxdString();
                serialPort1.Write(txdStr);//慢设备也可部分发送，接收也类似

                //其间如果close端口将导致读取异常
                recStr = serialPort1.ReadTo("\r");//丢弃换行符
                // ReadTo removes the "\r" delimiter, so it is appended again; the text then
                // matches the sent frame and DataFrame.Parse gets a whole frame. A bare "\r" reply
                // stays empty and is later treated like a timeout.
                if (recStr != string.Empty) recStr += "\r";//再加上回车符作为字符串结尾
                // If the first line equals the sent frame, the request itself was read back, so
                // the reply is the next line.
                if (recStr == txdStr)//仍然是发送数据
                {
                    recStr = serialPort1.ReadTo("\r");
                    if (recStr != string.Empty) recStr += "\r";
                }
                e.Result = new CommResult(txdFrame, recStr, "");
            }

            catch (TimeoutException)
            {
                // A timeout leaves ErrMsg empty, which RunWorkerCompleted counts as a timeout.
                recStr = string.Empty;
                e.Result = new CommResult(txdFrame, recStr, "");
            }
            catch (Exception ex)
            {
                recStr = string.Empty;
                // Other errors, such as the port closing during the read, carry their message, and
                // RunWorkerCompleted then ends the link.
                e.Result = new CommResult(txdFrame, recStr, ex.Message);
            }
            // Cancellation is checked only after the serial calls return, so a break waits for the
            // current read or its timeout.
            if (worker.CancellationPending)
            {
                e.Cancel = true;
            }
        }
        #endregion
        #region private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread. A worker exception or a break in progress ends the link: the
            // port is closed, the state becomes LINK_OFF and the animation stops. By the time this
            // handler runs the worker no longer reports busy, so the calls below can start the
            // next exchange.
            if (e.Error != null || studioCtrl.LinkStatus == LinkStatusEnum.BREAKING)   //pc机强制关闭调用
            {
                //非正常情况下直接关闭端口
                serialPort1.Close();
                studioCtrl.LinkStatus = LinkStatusEnum.LINK_OFF;
                linkStatusStoryBoard.Stop();
                CommandManager.InvalidateRequerySuggested();
            }
            else
            {
                if (e.Cancelled)
                {

                }
                // The CommResult built by DoWork, holding the request frame and the reply text or
                // error.
                CommResult rcvResult = (CommResult)e.Result;
                //接收错误
                if (rcvResult.ReceiveStr == string.Empty)
                {
                    if (rcvResult.ErrMsg == string.Empty)//timeout
                    {
                 
                        // Timeout: the failure is reported according to the request type.
                        TreatReceiveError("Timeout", rcvResult.RequestFrame);
                        BlinkCommStatus(CommunicationStatus.RcvError);

                        // Up to three timeouts in a row are only counted. From the fourth on, when
                        // no progress dialog is open, the addressed pack is marked offline, the
                        // display is zeroed and a non-blocking link retry starts. Only a good
                        // reply or a port error resets the counter.
                        if (studioCtrl.RcvTimeoutErrCount < 3)
                            studioCtrl.RcvTimeoutErrCount++;
                        else if (progressDialog == null)//only for auto flash
                        {
                            // The pack's summary is changed only when checkPack is unchecked and
                            // the index lies inside packInfoList.
                            if (!checkPack.IsChecked.Value
                                && studioCtrl.CurCommPackIndex >= 0
                                && studioCtrl.CurCommPackIndex < StudioCtrl.packInfoList.Count)
                                StudioCtrl.packInfoList[studioCtrl.CurCommPackIndex].PackState = "OFFLINE";
                            SetDefaultAllDisplayData();
                            TryBuildLinking(true);
                        }
                        // afterTimeout true lets a short refresh duty send the next request at
                        // once instead of waiting for the timer.
                        SendCommRequest(true);
                    }
                    else
                    {
                        // A failure that carries a message ends the link. SendCommRequest is not
                        // called, so the refresh cycle stops.
                        studioCtrl.RcvTimeoutErrCount = 0;
                        serialPort1.Close();
                        studioCtrl.LinkStatus = LinkStatusEnum.LINK_OFF;
                        linkStatusStoryBoard.Stop();
                        CommandManager.InvalidateRequerySuggested();
                    }
                    BlinkCommStatus(CommunicationStatus.RcvError);
                    // With logging on, the request row and an error row are added to the frame
                    // table; the error row's remark is "Time Out" or the error text.
                    if (studioCtrl.LogFrameEnable)
                    {
                        DataRow requestRow = studioCtrl.FrameRecordTable.NewRow();
                        requestRow["Direction"] = rcvResult.RequestFrame.Direction.ToString();
                        requestRow["Time"] = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
                        requestRow["Type"] = rcvResult.RequestFrame.Comment;
                        if (studioCtrl.IsHexDisplay)
                        {
                            requestRow["Format"] = "Hex";
                            requestRow["Data"] = rcvResult.RequestFrame.ToViewHexString();
                        }
                        else
                        {
                            requestRow["Format"] = "ASCII";
                            requestRow["Data"] = rcvResult.RequestFrame.ToViewAscString();
                        }
                        requestRow["Remarks"] = "Request Ok";
                        studioCtrl.FrameRecordTable.Rows.Add(requestRow);

                        DataRow responseRow = studioCtrl.FrameRecordTable.NewRow();
                        responseRow["Direction"] = "Response";
                        responseRow["Time"] = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
                        responseRow["Type"] = "Error";
                        if (studioCtrl.IsHexDisplay)
                        {
                            responseRow["Format"] = "Hex";
                            responseRow["Data"] = "";
                        }
                        else
                        {
                            responseRow["Format"] = "ASCII";
                            responseRow["Data"] = "";
                        }
                        responseRow["Remarks"] = rcvResult.ErrMsg == string.Empty ? "Time Out" : rcvResult.ErrMsg;
                        studioCtrl.FrameRecordTable.Rows.Add(responseRow);
                    }
                }
                else //类型正确
                {
                    // A reply arrived, so the consecutive-timeout count starts over.
                    studioCtrl.RcvTimeoutErrCount = 0;
                    /*根据响应内容构造数据帧*/
                    try
                    {
                        bool isReq = false;
                        // isReq false parses the text as a reply; CP_IgnoreCheckLEN comes from the
                        // protocol file.
                        DataFrame rcvFrame = DataFrame.Parse(rcvResult.ReceiveStr, isReq, studioCtrl.CP_IgnoreCheckLEN);
                        // A non-zero CID2 in a reply is a return code. Unless the protocol file
                        // sets ignoreCheckRTN, it is thrown with its text and handled below like a
                        // bad reply.
                        if (rcvFrame.CID2 != 0)//下发主机操作同步帧的ACK响应
                        {
                            if (!studioCtrl.CP_IgnoreCheckRTN)
                                throw new Exception(DataFrame.GetReturnMessage(rcvFrame.CID2));
                        }
                        //处理接收的内容
                        TreatRcvFrame(rcvResult.RequestFrame, rcvFrame);
                        // Reached only if TreatRcvFrame did not throw.
                        BlinkCommStatus(CommunicationStatus.RcvOk);
                        if (studioCtrl.LogFrameEnable)
                        {
                            DataRow requestRow = studioCtrl.FrameRecordTable.NewRow();
                            requestRow["Direction"] = rcvResult.RequestFrame.Direction.ToString();
                            requestRow["Time"] = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
                            requestRow["Type"] = rcvResult.RequestFrame.Comment;
                            if (studioCtrl.IsHexDisplay)
                            {
                                requestRow["Format"] = "Hex";
                                requestRow["Data"] = rcvResult.RequestFrame.ToViewHexString();
                            }
                            else
                            {
                                requestRow["Format"] = "ASCII";
                                requestRow["Data"] = rcvResult.RequestFrame.ToViewAscString();
                            }
                            requestRow["Remarks"] = "Request Ok";
                            studioCtrl.FrameRecordTable.Rows.Add(requestRow);

                            DataRow responseRow = studioCtrl.FrameRecordTable.NewRow();
                            // The reply is parsed again to build the log row.
                            DataFrame acceptFrame = DataFrame.Parse(rcvResult.ReceiveStr, false, studioCtrl.CP_IgnoreCheckLEN);
                            responseRow["Direction"] = acceptFrame.Direction.ToString();
                            responseRow["Time"] = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
                            responseRow["Type"] = acceptFrame.Comment;
                            if (studioCtrl.IsHexDisplay)
                            {
                                responseRow["Format"] = "Hex";
                                responseRow["Data"] = acceptFrame.ToViewHexString();
                            }
                            else
                            {
                                responseRow["Format"] = "ASCII";
                                responseRow["Data"] = acceptFrame.ToViewAscString();
                            }
                            responseRow["Remarks"] = "Response Ok";
                            studioCtrl.FrameRecordTable.Rows.Add(responseRow);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Parse failures, return codes and exceptions from TreatRcvFrame (for
                        // example a parameter count error) all end up here. The request's failure
                        // handling runs, and the cycle continues below.
                        TreatReceiveError(ex.Message, rcvResult.RequestFrame);
                        BlinkCommStatus(CommunicationStatus.RcvError);
                        if (studioCtrl.LogFrameEnable)
                        {
                            DataRow requestRow = studioCtrl.FrameRecordTable.NewRow();
                            requestRow["Direction"] = rcvResult.RequestFrame.Direction.ToString();
                            requestRow["Time"] = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
                            requestRow["Type"] = rcvResult.RequestFrame.Comment;
                            if (studioCtrl.IsHexDisplay)
                            {
                                requestRow["Format"] = "Hex";
                                requestRow["Data"] = rcvResult.RequestFrame.ToViewHexString();
                            }
                            else
                            {
                                requestRow["Format"] = "ASCII";
                                requestRow["Data"] = rcvResult.RequestFrame.ToViewAscString();
                            }
                            requestRow["Remarks"] = "Request Ok";
                            studioCtrl.FrameRecordTable.Rows.Add(requestRow);

                            DataRow responseRow = studioCtrl.FrameRecordTable.NewRow();
                            responseRow["Direction"] = "Response";
                            responseRow["Time"] = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
                            responseRow["Type"] = "Error";
                            if (studioCtrl.IsHexDisplay)
                            {
                                responseRow["Format"] = "Hex";
                                responseRow["Data"] = "";
                            }
                            else
                            {
                                responseRow["Format"] = "ASCII";
                                responseRow["Data"] = "";
                            }
                            responseRow["Remarks"] = ex.Message;
                            studioCtrl.FrameRecordTable.Rows.Add(responseRow);
                        }
                    }
                    // Both good and bad replies continue the cycle, without the timeout shortcut.
                    SendCommRequest(false);
                }
            }

        }
        #endregion

      
        /// <summary>
        /// Chooses the next exchange. A queued frame always goes first. With an empty queue, the
        /// cycle stops if auto refresh is off or the link is down. Otherwise the teleMeterFresh
        /// field picks the request (true for telemeter, false for telestate) and flips after each
        /// send.
        /// </summary>
        void SendCommRequest(bool afterTimeout)

        {
            if (commReqQueue.Count > 0)
            {
                TxdRequestFrame(commReqQueue.Dequeue());
               
                
            }
            else if (!studioCtrl.AutoFlash || studioCtrl.LinkOff)
                freshDelayTimer.Stop();
            else if (afterTimeout && studioCtrl.FreshDuty * 1000 < serialPort1.ReadTimeout
                    || studioCtrl.FreshMode == RemoteFreshMode.连续 && !teleMeterFresh)
            {
                // Sent at once when either afterTimeout is set and FreshDuty*1000 is below
                // ReadTimeout, or continuous mode is on and a telestate is due (&& binds tighter
                // than ||). In continuous mode a telestate therefore follows each telemeter reply
                // without delay, and the timer delay comes only before telemeter requests.
                TxdRequestFrame(teleMeterFresh ? ReqTelemeterFrame() : ReqTeleStateFrame());
                // After a telestate request, the addressed pack moves to the next enabled one,
                // unless checkPack holds the current pack.
                if (!teleMeterFresh)
                {
                    if (!checkPack.IsChecked.Value)
                        studioCtrl.CurCommPackIndex = GetNextPackIndex(studioCtrl.CurCommPackIndex);
                    else // 当checkpack选中的时候，不连续扫描，保持当前包
                        studioCtrl.CurCommPackIndex = studioCtrl.CurCommPackIndex;
                }
                teleMeterFresh = !teleMeterFresh;
            }
            else // 定时交替发送
            {
                // Timed mode: the timer restarts with the current duty, and its tick sends the
                // next request.
                freshDelayTimer.Stop();
                freshDelayTimer.Interval = studioCtrl.FreshDutyTimeSpan;
                freshDelayTimer.Start();
            }
        }
        void freshDelayTimer_Tick(object sender, EventArgs e)
        {
            // One-shot: the timer stops itself and fires again only when SendCommRequest restarts
            // it.
            freshDelayTimer.Stop();
            DataFrame dataFrame;
            if (teleMeterFresh)
            {

                dataFrame = ReqTelemeterFrame();

            }
            else
            {

                dataFrame = ReqTeleStateFrame();
            }

            // The flag flips before the send. The pack index is not advanced on this path.
            teleMeterFresh = !teleMeterFresh;
            TxdRequestFrame(dataFrame);

        }
        void TxdRequestFrame(DataFrame frame)
        {
            // If an exchange is already running, the frame is dropped rather than queued.
            // FramesEnterQueue avoids this by checking IsBusy before calling here.
            if (!backgroundWorker.IsBusy)
            {
                backgroundWorker.RunWorkerAsync(frame);
                BlinkCommStatus(CommunicationStatus.Txd);
            }
        }

    }
}
