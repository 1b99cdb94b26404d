/*
 * Runs a dialog that shows one pack's parameters and turns them into outgoing protocol frames or
 * an XML file. The owner fills intParaList, bitParaList, bitParaGroupList, paraSource and
 * studioCtrl before the window loads, because Loaded binds the grid and list box to them and sets
 * the title. Routed command handlers check the link, load and administrator flags on studioCtrl.
 * They build a DataFrame through one of the frame builders and hand it to the owner through
 * requestSendEvent, then raise openPromptDialogEvent with the frame's comment. Saving writes the
 * list to disk and sends nothing to the device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Xml;
using DevExpress.Xpf.Core;
using Microsoft.Win32;
using System.Collections.ObjectModel;
using DevExpress.Xpf.Bars;

namespace BatteryMonitor
{
    /// <summary>
    /// ParaManageDialog.xaml 的交互逻辑
    /// </summary>
    public partial class ParaManageDialog : DXWindow
    {
        public ParaManageDialog()
        {
            InitializeComponent();
        }
        public ObservableCollection<ParaIntVar> intParaList;
        public ObservableCollection<ParaBitVar> bitParaList;
        public ObservableCollection<ParaIntVar> bitParaGroupList;
        public string paraSource;
        /// <summary>
        /// 参数和设备通讯协议，由主窗体设置
        /// </summary>
        public StudioCtrl studioCtrl;
        //通过事件通知主菜单发送指令
        public delegate void infoevent(object sender, RequestSendEventArgs e);
        /// <summary>
        /// Handlers receive the finished frame. The dialog does not transmit anything itself.
        /// </summary>
        public event infoevent requestSendEvent;
        //通过事件通知主菜单合件打开及等待收到回应
        public event OpenPromptDialogEvent openPromptDialogEvent;
        /// <summary>
        /// Closes the dialog; nothing is saved or sent on this path.
        /// </summary>
        private void BarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            Close();
        }
        #region "setting↓"
        /// <summary>
        /// Runs once the window has loaded, so the owner must set the list fields and studioCtrl
        /// before showing it.
        /// </summary>
        private void DXWindow_Loaded(object sender, RoutedEventArgs e)
        {
            intParaDataGrid.ItemsSource = intParaList;
            bitParaListBox.ItemsSource = bitParaList;
            mainDock.DataContext = studioCtrl;
            SetTitle(paraSource);
        }
        /// <summary>
        /// Joins the localized title resource and the given text with a dash, for example the
        /// source name or the saved file name.
        /// </summary>
        private void SetTitle(string postMsg)
        {
            Title = (string)Application.Current.Resources["ParaManageForm_Title"] + " - " + postMsg;
        }
        /// <summary>
        /// 发送参数设置帧
        /// </summary>
        private void SendOnePara_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command parameter names the active tab; without it, no send is allowed.
            if (e.Parameter == null)
            {
                e.CanExecute = false;
            }
            else
            {
                string tabItemName = (e.Parameter as String);
                // Every send needs a live link, loaded parameters and administrator rights. The
                // bit and parameters tabs also need a selected item.
                bool preCondition = studioCtrl.LinkOn && studioCtrl.ParamLoaded && studioCtrl.Administrator;
                // A bit send needs a list box selection, the module type tab needs no selection,
                // and any other tab needs a selected grid row.
                if (tabItemName=="BitPara")
                {
                    e.CanExecute = (preCondition && bitParaListBox.SelectedItem != null);
                }
                else if (tabItemName=="ModualType")
                {
                    e.CanExecute = preCondition;
                }
                else
                {
                    // A null grid disables the command instead of being dereferenced.
                    if (intParaDataGrid != null) e.CanExecute = preCondition && intParaDataGrid.SelectedItem != null;
                    else e.CanExecute = false;
                }
            }
        }
        /// <summary>
        /// 建立帧去通知主窗体发送
        /// </summary>
        private void SendOnePara_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DataFrame sendFrame;
            // Uses the same tab names as the CanExecute handler to choose which builder makes the
            // frame.
            string tabItemName = (e.Parameter as String);
            if (tabItemName == "BitPara")
            {
                ParaBitVar para = bitParaListBox.SelectedItem as ParaBitVar;
                sendFrame = SetBitParamFrame(para);
            }
            else if (tabItemName == "ModualType")
            {
                sendFrame = SetModualTypeParamFrame(studioCtrl.ParaModualName);
            }
            else
            {
                ParaIntVar para = intParaDataGrid.SelectedItem as ParaIntVar;
                sendFrame = SetIntParamFrame(para);
            }
            // Both notifications go out only when requestSendEvent has a handler. The prompt
            // receives the frame's comment text.
            if (requestSendEvent != null)
            {
                requestSendEvent(this, new RequestSendEventArgs(sendFrame));
                openPromptDialogEvent(sendFrame.Comment);
            }
        }
        private void DownLoadAllParams_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Unlike the single send, this needs no selection, because the whole list goes into
            // one frame.
            if (studioCtrl != null && intParaDataGrid != null) e.CanExecute = studioCtrl.LinkOn && studioCtrl.ParamLoaded && studioCtrl.Administrator;
            else e.CanExecute = false;
        }
        private void DownLoadAllParams_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (requestSendEvent != null)
            {
                // Builds one frame that holds every parameter, not one frame per parameter.
                DataFrame sendFrame = SetAllParamsFrame();
                requestSendEvent(this, new RequestSendEventArgs(sendFrame));
                openPromptDialogEvent(sendFrame.Comment);
            }
        }
        private void SaveParamFile_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Saving needs only loaded parameters, not a link or administrator rights, because it
            // just writes a file.
            if (studioCtrl != null && intParaDataGrid != null) e.CanExecute = studioCtrl.ParamLoaded;
            else e.CanExecute = false;
        }
        private void SaveParamFile_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Title = (string)Application.Current.Resources["ParaManageForm_ParamSaveAs"];
            saveFileDialog.Filter = (string)Application.Current.Resources["ParaManageForm_FileFilter"];
            // A source that contains a dot is reused as the file name. Otherwise the name is the
            // localized prefix plus the current time in yyyyMMdd_HHmm form.
            if (paraSource.Contains(".")) saveFileDialog.FileName = paraSource;
            else saveFileDialog.FileName = string.Format((string)Application.Current.Resources["ParaManageForm_Param"] + " {0:yyyyMMdd_HHmm}", DateTime.Now);
            bool? isSave = saveFileDialog.ShowDialog();
            // ShowDialog returns a nullable bool, so only an explicit true saves; a cancelled
            // dialog gives false.
            if (isSave == true)
            {
                //创建XML文档储存参数
                SaveParamFile(saveFileDialog.FileName, intParaList.ToList<ParaIntVar>());
                // The title then shows the file name without its folder.
                SetTitle(saveFileDialog.SafeFileName);
                MessageBox.Show((string)Application.Current.Resources["ParaManageForm_SaveSucess"], (string)Application.Current.Resources["ParaManageForm_MsgBoxTip"], MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }
        #endregion
        #region "Dealing with file↓"
        /// <summary>
        /// SaveParamFile
        /// 生成参数文件
        /// </summary>
        private void SaveParamFile(string fileName, List<ParaIntVar> paraList)
        {
            //创建XML文档储存参数
            XmlDocument xmlDoc = new XmlDocument();
            // The declaration is created here but is inserted before the root only at the end,
            // once the root is in the document.
            XmlNode node = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement paraGroup = xmlDoc.CreateElement("paraGroup");
            //文件类型
            XmlElement fileComment = xmlDoc.CreateElement("filetype");
            XmlText fileCommentData = xmlDoc.CreateTextNode("Parameter");
            fileComment.AppendChild(fileCommentData);
            // Children are appended in this order: filetype, modualName, one parameter element per
            // list entry, then one param_bit_group per group.
            paraGroup.InsertAfter(fileComment, paraGroup.LastChild);
            //模块类型
            XmlElement modualComment = xmlDoc.CreateElement("modualName");
            XmlText modualCommentData = xmlDoc.CreateTextNode(studioCtrl.ParaModualName);
            modualComment.AppendChild(modualCommentData);
            paraGroup.InsertAfter(modualComment, paraGroup.LastChild);

            foreach (ParaIntVar para in paraList)
            {
                //行节点
                XmlElement parameter = xmlDoc.CreateElement("parameter");
                //列节点
                XmlElement paraName = xmlDoc.CreateElement("Name");
                XmlElement paraValue = xmlDoc.CreateElement("Value");
                XmlElement paraUnit = xmlDoc.CreateElement("Unit");
                //数据节点
                XmlText paraNameData = xmlDoc.CreateTextNode(para.VarName);
                string paraValueString;
                // The scale picks the number of decimal places. 0.001 uses F3, so 3.6 becomes
                // 3.600; 0.01 and 0.1 give two places and one place. Any other scale casts to int,
                // which drops the fraction, so 12.7 becomes 12.
                if (para.VarScale == 0.001M) paraValueString = para.VarValue.ToString("F3");
                else if (para.VarScale == 0.01M) paraValueString = para.VarValue.ToString("F2");
                else if (para.VarScale == 0.1M) paraValueString = para.VarValue.ToString("F1");
                else paraValueString = ((int)para.VarValue).ToString();
                XmlText paraValueData = xmlDoc.CreateTextNode(paraValueString);
                XmlText paraUnitData = xmlDoc.CreateTextNode(para.VarUnit);
                //行节点下添加列节点
                paraName.AppendChild(paraNameData);
                paraValue.AppendChild(paraValueData);
                paraUnit.AppendChild(paraUnitData);
                //行节点添加进列节点
                parameter.AppendChild(paraName);
                parameter.AppendChild(paraValue);
                parameter.AppendChild(paraUnit);
                paraGroup.InsertAfter(parameter, paraGroup.LastChild);
            }
            //添加独立的组参数
            foreach (ParaIntVar para in bitParaGroupList)
            {
                //行节点
                XmlElement bitParaGroup = xmlDoc.CreateElement("param_bit_group");
                //列节点
                XmlElement paraName = xmlDoc.CreateElement("Name");
                XmlElement paraValue = xmlDoc.CreateElement("Value");
                //数据节点
                XmlText paraNameData = xmlDoc.CreateTextNode(para.VarName);
                // GroupData is written as uppercase hex with at least two digits, so 10 becomes
                // 0A.
                XmlText paraValueData = xmlDoc.CreateTextNode(para.GroupData.ToString("X2"));
                //行节点下添加列节点
                paraName.AppendChild(paraNameData);
                paraValue.AppendChild(paraValueData);
                //行节点添加进列节点
                bitParaGroup.AppendChild(paraName);
                bitParaGroup.AppendChild(paraValue);
                paraGroup.InsertAfter(bitParaGroup, paraGroup.LastChild);
            }
            // InsertAfter with a null reference node places the root at the start of the empty
            // document. The declaration then goes before it.
            xmlDoc.InsertAfter(paraGroup, xmlDoc.LastChild);
            xmlDoc.InsertBefore(node, paraGroup);
            //save
            xmlDoc.Save(fileName);
        }
        #endregion
        #region "setParaFrame"
        /// <summary>
        /// Builds a set-parameter frame with three fields: one byte for the displayed pack index,
        /// one byte for the parameter index, and two bytes for the value from ConvertBack given
        /// CP_ParaTmprType. The pack index is also the frame address.
        /// </summary>
        private DataFrame SetIntParamFrame(ParaIntVar srcPara)
        {
            ParaInfo paraNumInfo;
            paraNumInfo.ByteNum = 1;
            paraNumInfo.Value = studioCtrl.CurDispPackIndex;
            int address = studioCtrl.CurDispPackIndex;
            ParaInfo paraIndexInfo;
            paraIndexInfo.ByteNum = 1;
            paraIndexInfo.Value = srcPara.ParaIndex;
            ParaInfo paraValueInfo;
            paraValueInfo.ByteNum = 2;
            paraValueInfo.Value = srcPara.ConvertBack(studioCtrl.CP_ParaTmprType);
            DataFrame sendFrame = new DataFrame(studioCtrl.RemoteProtocolVer, studioCtrl.ProtocolCmd.CID2_SetPara, address, new ParaInfo[] { paraNumInfo, paraIndexInfo, paraValueInfo });
            sendFrame.Comment = string.Format((string)Application.Current.Resources["DataFrame_SetIntParam"], studioCtrl.CurDispPackIndex, srcPara.VarName, srcPara.VarValue);
            return sendFrame;
        }
        /// <summary>
        /// Sends the whole group byte that holds this bit, addressed by the group's parameter
        /// index, so a one-bit edit rewrites every bit in that group. The value field here is one
        /// byte, where integer parameters use two.
        /// </summary>
        private DataFrame SetBitParamFrame(ParaBitVar srcPara)
        {
            ParaInfo paraNumInfo;
            paraNumInfo.ByteNum = 1;
            paraNumInfo.Value = studioCtrl.CurDispPackIndex;
            int address = studioCtrl.CurDispPackIndex;
            ParaInfo paraIndexInfo;
            paraIndexInfo.ByteNum = 1;
            paraIndexInfo.Value = srcPara.GroupParaVar.ParaIndex;
            ParaInfo paraValueInfo;
            paraValueInfo.ByteNum = 1;
            paraValueInfo.Value = srcPara.GroupParaVar.GroupData;
            DataFrame sendFrame = new DataFrame(studioCtrl.RemoteProtocolVer, studioCtrl.ProtocolCmd.CID2_SetPara, address, new ParaInfo[] { paraNumInfo, paraIndexInfo, paraValueInfo });
            sendFrame.Comment = string.Format((string)Application.Current.Resources["DataFrame_SetBitParam"], studioCtrl.CurDispPackIndex, srcPara.VarName, srcPara.VarValue);
            return sendFrame;
        }
        /// <summary>
        /// 设置所有参数帧
        /// </summary>
        private DataFrame SetAllParamsFrame()
        {
            // The size is the list count plus the group count, plus four one-byte slots (the pack
            // index and three counts), plus ten name bytes. Example: five list entries and two
            // groups give 5 + 2 + 14 = 21 slots.
            ParaInfo[] setList = new ParaInfo[intParaList.Count + bitParaGroupList.Count + 4+10];
            setList[0].ByteNum = 1;
            setList[0].Value = studioCtrl.CurDispPackIndex;
            int address = studioCtrl.CurDispPackIndex;
            // Layout for three integer values, two byte values and two groups: 0 holds the pack
            // index, 1 the count, 2 to 4 the values, 5 a count, 6 and 7 the bytes, 8 a count, 9
            // and 10 the groups, and 11 to 20 the name.
            int i = 1;
            //初始化定点参数
            setList[i].ByteNum = 1;
            setList[i].Value = studioCtrl.IntParaCnt;
            i++;
            // The first IntParaCnt entries go out as two-byte values. The next ByteParaCnt entries
            // of the same list go out as single bytes, so every slot is filled only when the two
            // counts add up to intParaList.Count.
            for (int j = 0; j < studioCtrl.IntParaCnt; j++)
            {
                setList[i].ByteNum = 2;
                setList[i].Value = intParaList[j].ConvertBack(studioCtrl.CP_ParaTmprType);
                i++;
            }
            //初始化定点参数中byte类型参数
            setList[i].ByteNum = 1;
            setList[i].Value = studioCtrl.ByteParaCnt;
            i++;
            for (int j = studioCtrl.IntParaCnt; j < studioCtrl.IntParaCnt + studioCtrl.ByteParaCnt; j++)
            {
                setList[i].ByteNum = 1;
                // The byte cast keeps only the low eight bits of the converted value.
                setList[i].Value = (byte)intParaList[j].ConvertBack(studioCtrl.CP_ParaTmprType);
                i++;
            }
            //初始化位参数组
            setList[i].ByteNum = 1;
            setList[i].Value = bitParaGroupList.Count;
            i++;
            for (int j = 0; j < bitParaGroupList.Count; j++)
            {
                setList[i].ByteNum = 1;
                setList[i].Value = bitParaGroupList[j].GroupData;
                i++;
            }
            // The module name always takes ten bytes. Longer names are cut to ten characters, and
            // shorter ones are padded with 0x20 spaces, so AB gives A, B and eight spaces.
            for (int j = 0; j < 10; j++)
            {
                setList[i].ByteNum = 1;
                if (j < studioCtrl.ParaModualName.Length) setList[i].Value = studioCtrl.ParaModualName[j];
                else setList[i].Value = 0x20;
                i++;
            }
            // Uses the set-all command, where the single-parameter builders use the set-parameter
            // command.
            DataFrame sendFrame = new DataFrame(studioCtrl.RemoteProtocolVer, studioCtrl.ProtocolCmd.CID2_SetAllParas, address, setList);
            sendFrame.Comment = string.Format((string)Application.Current.Resources["DataFrame_SetAllParams"], studioCtrl.CurDispPackIndex);
            return sendFrame;
        }
        /// <summary>
        /// 设置模块类型生成的帧
        /// </summary>
        private DataFrame SetModualTypeParamFrame(string modualName)
        {
            // Holds twelve slots: the pack index, one parameter index, then ten padded name
            // characters.
            ParaInfo[] setList = new ParaInfo[12];
            setList[0].ByteNum = 1;
            setList[0].Value = studioCtrl.CurDispPackIndex;
            int address = studioCtrl.CurDispPackIndex;
            setList[1].ByteNum = 1;
            // The parameter index is CP_BitParaStartIndex plus CP_BitParaByteNum, so 40 and 4 give
            // 44.
            setList[1].Value = studioCtrl.CP_BitParaStartIndex + studioCtrl.CP_BitParaByteNum;
            for (int i = 0; i < 10; i++)
            {
                setList[2 + i].ByteNum = 1;
                if (i < modualName.Length) setList[2 + i].Value = modualName[i];
                else setList[2 + i].Value = 0x20;
            }
            // Uses the same set-parameter command as a single parameter, with the name spread over
            // ten one-byte fields after the index.
            DataFrame sendFrame = new DataFrame(studioCtrl.RemoteProtocolVer, studioCtrl.ProtocolCmd.CID2_SetPara, address, setList);
            sendFrame.Comment = string.Format((string)Application.Current.Resources["DataFrame_SetPartModelParams"], studioCtrl.CurDispPackIndex, modualName);
            return sendFrame;
        }
        #endregion
    }
    /// <summary>
    /// Carries the built frame from the dialog to the requestSendEvent handler.
    /// </summary>
    public class RequestSendEventArgs : EventArgs
    {
        public DataFrame FrameToSend;
        public RequestSendEventArgs(DataFrame frame)
        {
            FrameToSend = frame;
        }
    }
}
