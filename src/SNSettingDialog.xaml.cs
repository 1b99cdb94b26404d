/*
 * Lets the user read or write two serial numbers, the board SN and the battery SN, of the pack
 * currently shown by a shared StudioCtrl, and draws the board SN text as a QR code. ReadSn, SetSn,
 * ReadBatSn and SetBatSn each build a DataFrame, which the dialog passes to requestSendEvent
 * subscribers instead of sending it itself. After a frame is passed on, openPromptDialogEvent is
 * raised with the frame's Comment. Writes are gated by a password prompt whose success is stored
 * in studioCtrl.SnAdmin, so later writes through the same StudioCtrl skip it while that stays
 * true. studioCtrl must be assigned before the window loads, because the load handler dereferences
 * it at once.
 */
using DevExpress.Xpf.Core;
using Microsoft.VisualBasic;
using System;
using System.Configuration;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using ZXing;
using ZXing.QrCode;

namespace BatteryMonitor
{
    /// <summary>
    /// SNSettingDialog.xaml 的交互逻辑
    /// </summary>
    public partial class SNSettingDialog : DXWindow
    {
        /// <summary>
        /// Shared controller that supplies the protocol version, command codes and pack index, and
        /// whose BoardSN, BatSN and SnAdmin this dialog reads and writes; the caller must set it
        /// before the window is shown.
        /// </summary>
        public StudioCtrl studioCtrl;
        /// <summary>
        /// Set true only at the end of the load handler, after both read requests were raised and
        /// the grid's DataContext was bound.
        /// </summary>
        public bool isLoad = false;

        /// <summary>
        /// Subscribers receive each frame to transmit; with no subscriber, every read and write
        /// path below does nothing, and no password prompt appears.
        /// </summary>
        public delegate void infoevent(object sender, RequestSendEventArgs e);
        public event infoevent requestSendEvent;

        public SNSettingDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills the mode combo from a comma-separated resource string, so "A,B" gives two items,
        /// selects the first, then requests both serial numbers at once. Each stored SN is cleared
        /// just before its request is raised, so the bound fields do not keep an earlier value.
        /// </summary>
        private void DXWindow_Loaded(object sender, RoutedEventArgs e)
        {
            string[] modelSource = ((string)Application.Current.Resources["SnSettingForm_ModelSource"]).Split(',');
            modelComb.ItemsSource = modelSource;
            modelComb.SelectedIndex = 0;
            DataFrame pack = ReadSn();
            if (requestSendEvent != null)
            {
                studioCtrl.BoardSN = string.Empty;
                requestSendEvent(this, new RequestSendEventArgs(pack));
            }
            SNTxb.Focus();
            DataFrame batPack = ReadBatSn();
            if (requestSendEvent != null)
            {
                studioCtrl.BatSN = string.Empty;
                requestSendEvent(this, new RequestSendEventArgs(batPack));
            }
            // From here on the grid's bindings resolve against studioCtrl.
            this.mainGrid.DataContext = studioCtrl;

            isLoad = true;
        }

        /// <summary>
        /// Encodes text as a QR code bitmap of the given pixel size, with a one-module quiet zone
        /// and UTF-8 encoding without an ECI marker. The returned Bitmap holds GDI resources and
        /// belongs to the caller, which must dispose it, as SNTxb_TextChanged does.
        /// </summary>
        public static Bitmap GenerateQrCode(string text, int width, int height)
        {
            BarcodeWriter writer = new BarcodeWriter();
            writer.Format = ZXing.BarcodeFormat.QR_CODE;
            QrCodeEncodingOptions options = new QrCodeEncodingOptions
            {
                DisableECI = true,
                CharacterSet = "UTF-8",
                Width = width,
                Height = height,
                Margin = 1
            };
            writer.Options = options;
            return writer.Write(text);

        }

        /// <summary>
        /// Raised with the frame's Comment right after each frame is handed to requestSendEvent;
        /// every send path invokes it directly, so it needs a subscriber whenever requestSendEvent
        /// has one.
        /// </summary>
        public event OpenPromptDialogEvent openPromptDialogEvent;
        /// <summary>
        /// Board SN button: mode index 0 re-reads the SN, index 1 writes the text box content, and
        /// any other index does nothing.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (modelComb.SelectedIndex == 0)
            {
                DataFrame pack = ReadSn();
                if (requestSendEvent != null)
                {
                    studioCtrl.BoardSN = string.Empty;
                    requestSendEvent(this, new RequestSendEventArgs(pack));
                    openPromptDialogEvent(pack.Comment);
                }
            }
            else if (modelComb.SelectedIndex == 1)
            {
                // Rejects input over 30 characters before a frame is built or a password is asked,
                // since SetSn keeps only the first 30.
                if (SNTxb.Text.Length > MaxLength)
                {
                    MessageBox.Show((string)Application.Current.Resources["SnSettingForm_SNTooLong"],
                        (string)Application.Current.Resources["SnSettingForm_SnTips"],
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                DataFrame pack = SetSn(SNTxb.Text);
                if (requestSendEvent != null)
                {
                    // The password is asked only while SnAdmin is false. A match against the
                    // SnLogin app setting sets it true and sends; a mismatch resets it, shows an
                    // error, and the frame is dropped.
                    if (!studioCtrl.SnAdmin)
                    {

                        if (Interaction.InputBox((string)Application.Current.Resources["LoginForm_EnterPassword"], (string)Application.Current.Resources["LoginForm_EnterPassword"],
                            "", -1, -1) == ConfigurationManager.AppSettings["SnLogin"])
                        {
                            studioCtrl.SnAdmin = true;
                            requestSendEvent(this, new RequestSendEventArgs(pack));
                            openPromptDialogEvent(pack.Comment);
                        }
                        else
                        {
                            studioCtrl.SnAdmin = false;
                            DXMessageBox.Show((string)Application.Current.Resources["LoginForm_ErrorTips"],
                                (string)Application.Current.Resources["LoginForm_MessgeBoxTitle"],
                                MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    else
                    {

                        requestSendEvent(this, new RequestSendEventArgs(pack));
                        openPromptDialogEvent(pack.Comment);
                    }
                }
            }
        }
        /// <summary>
        /// Length of both serial numbers, in characters and in one-byte frame parameters; also the
        /// typing limit applied when scan mode is off.
        /// </summary>
        const int MaxLength = 30;
        /// <summary>
        /// Regenerates the 200×200 QR preview on every edit of the board SN; emptying the box
        /// leaves the previous image in place.
        /// </summary>
        private void SNTxb_TextChanged(object sender, TextChangedEventArgs e)
        {

            if (!string.IsNullOrEmpty(SNTxb.Text))
            {
                Bitmap bitmap = GenerateQrCode(SNTxb.Text, 200, 200);
                // The GDI bitmap reaches WPF through an HBITMAP handle, which is converted into a
                // BitmapSource.
                IntPtr hBitmap = bitmap.GetHbitmap();
                BitmapSource bitmapSource = Imaging.CreateBitmapSourceFromHBitmap(hBitmap,
                    IntPtr.Zero,
                    Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());
                // WPF holds its own copy, so the GDI handle and the Bitmap are released.
                DeleteObject(hBitmap);
                bitmap.Dispose();

                Qrcode.Source = bitmapSource;

            }
        }
        /// <summary>
        /// Frees the HBITMAP returned by GetHbitmap, which the garbage collector does not reclaim.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        private void ScanFlagCheck_Checked(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Battery SN counterpart of Button_Click, using ReadBatSn, SetBatSn, BatSN and BatSNTxb
        /// with the same mode indices, length check and password gate.
        /// </summary>
        private void BatSnBtn_Click(object sender, RoutedEventArgs e)
        {
            if (modelComb.SelectedIndex == 0)
            {
                DataFrame pack = ReadBatSn();
                if (requestSendEvent != null)
                {
                    studioCtrl.BatSN = string.Empty;
                    requestSendEvent(this, new RequestSendEventArgs(pack));
                    openPromptDialogEvent(pack.Comment);
                }
            }
            else if (modelComb.SelectedIndex == 1)
            {
                if (BatSNTxb.Text.Length > MaxLength)
                {
                    MessageBox.Show((string)Application.Current.Resources["SnSettingForm_BatSnTooLong"],
                        (string)Application.Current.Resources["SnSettingForm_SnTips"],
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                DataFrame pack = SetBatSn(BatSNTxb.Text);
                if (requestSendEvent != null)
                {
                    if (!studioCtrl.SnAdmin)
                    {
                        if (Interaction.InputBox((string)Application.Current.Resources["LoginForm_EnterPassword"], (string)Application.Current.Resources["LoginForm_EnterPassword"],
                            "", -1, -1) == ConfigurationManager.AppSettings["SnLogin"])
                        {
                            studioCtrl.SnAdmin = true;
                            requestSendEvent(this, new RequestSendEventArgs(pack));
                            openPromptDialogEvent(pack.Comment);
                        }
                        else
                        {
                            studioCtrl.SnAdmin = false;
                            DXMessageBox.Show((string)Application.Current.Resources["LoginForm_ErrorTips"],
                                (string)Application.Current.Resources["LoginForm_MessgeBoxTitle"],
                                MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    else
                    {
                        requestSendEvent(this, new RequestSendEventArgs(pack));
                        openPromptDialogEvent(pack.Comment);
                    }
                }
            }


        }


        /// <summary>
        /// Warns when the battery SN exceeds 30 characters; the text stays as typed, and the write
        /// paths check the length again.
        /// </summary>
        private void BatTxb_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (BatSNTxb.Text.Length > MaxLength)
            {
                MessageBox.Show((string)Application.Current.Resources["SnSettingForm_BatSnTooLong"],
                    (string)Application.Current.Resources["SnSettingForm_SnTips"],
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
        }

        /// <summary>
        /// Enter in the board SN box writes it directly, whatever the mode combo shows, through the
        /// same length check and password gate as Button_Click.
        /// </summary>
        private void SNTxb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // MaxLength 0 means no limit for a WPF TextBox, so from now on the box accepts
                // longer text, such as scanner input, and the explicit check below is what rejects
                // it.
                SNTxb.MaxLength = 0;
                if (SNTxb.Text.Length > MaxLength)
                {
                    MessageBox.Show((string)Application.Current.Resources["SnSettingForm_SNTooLong"],
                        (string)Application.Current.Resources["SnSettingForm_SnTips"],
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                DataFrame pack = SetSn(SNTxb.Text);
                if (requestSendEvent != null)
                {
                    if (!studioCtrl.SnAdmin)
                    {
                        if (Interaction.InputBox((string)Application.Current.Resources["LoginForm_EnterPassword"], (string)Application.Current.Resources["LoginForm_EnterPassword"],
                            "", -1, -1) == ConfigurationManager.AppSettings["SnLogin"])
                        {
                            studioCtrl.SnAdmin = true;
                            requestSendEvent(this, new RequestSendEventArgs(pack));
                            openPromptDialogEvent(pack.Comment);
                        }
                        else
                        {
                            studioCtrl.SnAdmin = false;
                            DXMessageBox.Show((string)Application.Current.Resources["LoginForm_ErrorTips"],
                                (string)Application.Current.Resources["LoginForm_MessgeBoxTitle"],
                                MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    else
                    {

                        requestSendEvent(this, new RequestSendEventArgs(pack));
                        openPromptDialogEvent(pack.Comment);
                    }
                }
            }
        }

        /// <summary>
        /// Scan mode lifts the typing limit on both boxes so scanned text is not cut off; with scan
        /// mode off, typing stops at 30 characters.
        /// </summary>
        private void ScanFlagCheck_Click(object sender, RoutedEventArgs e)
        {
            if ((bool)scanFlagCheck.IsChecked)
            {
                SNTxb.MaxLength = 0;
                BatSNTxb.MaxLength = 0;
            }
            else
            {
                SNTxb.MaxLength = MaxLength;
                BatSNTxb.MaxLength = MaxLength;

            }
        }

        private void SNTxb_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Enter in the battery SN box writes it through SetBatSn, with the same lifted MaxLength,
        /// length check and password gate as SNTxb_KeyDown.
        /// </summary>
        private void BatSNTxb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                BatSNTxb.MaxLength = 0;
                if (BatSNTxb.Text.Length > MaxLength)
                {
                    MessageBox.Show((string)Application.Current.Resources["SnSettingForm_SNTooLong"],
                        (string)Application.Current.Resources["SnSettingForm_SnTips"],
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                DataFrame pack = SetBatSn(BatSNTxb.Text);
                if (requestSendEvent != null)
                {
                    if (!studioCtrl.SnAdmin)
                    {
                        if (Interaction.InputBox((string)Application.Current.Resources["LoginForm_EnterPassword"], (string)Application.Current.Resources["LoginForm_EnterPassword"],
                            "", -1, -1) == ConfigurationManager.AppSettings["SnLogin"])
                        {
                            studioCtrl.SnAdmin = true;
                            requestSendEvent(this, new RequestSendEventArgs(pack));
                            openPromptDialogEvent(pack.Comment);
                        }
                        else
                        {
                            studioCtrl.SnAdmin = false;
                            DXMessageBox.Show((string)Application.Current.Resources["LoginForm_ErrorTips"],
                                (string)Application.Current.Resources["LoginForm_MessgeBoxTitle"],
                                MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    else
                    {
                        requestSendEvent(this, new RequestSendEventArgs(pack));
                        openPromptDialogEvent(pack.Comment);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a board SN read request: command CID2_GetSN with no parameters, addressed to the
        /// pack at CurDispPackIndex under the controller's protocol version. Comment holds a
        /// localized description that is later passed to openPromptDialogEvent.
        /// </summary>
        DataFrame ReadSn()
        {
            int index = studioCtrl.CurDispPackIndex;
            DataFrame pkt = new DataFrame(this.studioCtrl.RemoteProtocolVer, this.studioCtrl.ProtocolCmd.CID2_GetSN, index, new ParaInfo[0]);
            pkt.Comment = (string)Application.Current.Resources["SnSettingForm_GetBmsSn"];
            return pkt;
        }

        /// <summary>
        /// Builds a board SN write with exactly 30 one-byte parameters, one per character, padded
        /// with spaces. For example, "AB12" gives 'A', 'B', '1', '2' followed by 26 spaces.
        /// Characters past 30 would be dropped, so callers reject longer text first.
        /// </summary>
        DataFrame SetSn(string sn)
        {
            ParaInfo[] paras = new ParaInfo[MaxLength];
            int index = studioCtrl.CurDispPackIndex;
            for (int i = 0; i < MaxLength; i++)
            {
                paras[i].ByteNum = 1;
                if (i < sn.Length)
                    paras[i].Value = sn[i];
                else
                    paras[i].Value = ' ';
            }
            DataFrame pkt = new DataFrame(this.studioCtrl.RemoteProtocolVer, this.studioCtrl.ProtocolCmd.CID2_SetSN, index, paras);
            pkt.Comment = (string)Application.Current.Resources["SnSettingForm_SetBmsSn"];
            return pkt;
        }

        /// <summary>
        /// Battery SN read request, built like ReadSn except for command CID2_GetBatSN and its
        /// comment.
        /// </summary>
        DataFrame ReadBatSn()
        {
            int index = studioCtrl.CurDispPackIndex;
            DataFrame pkt = new DataFrame(this.studioCtrl.RemoteProtocolVer, this.studioCtrl.ProtocolCmd.CID2_GetBatSN, index, new ParaInfo[0]);
            pkt.Comment = (string)Application.Current.Resources["SnSettingForm_GetBatSn"];
            return pkt;
        }

        /// <summary>
        /// Battery SN write, laid out exactly like SetSn: 30 space-padded one-byte character
        /// parameters, sent under command CID2_SetBatSN.
        /// </summary>
        DataFrame SetBatSn(string sn)
        {
            ParaInfo[] paras = new ParaInfo[MaxLength];
            int index = studioCtrl.CurDispPackIndex;
            for (int i = 0; i < MaxLength; i++)
            {
                paras[i].ByteNum = 1;
                if (i < sn.Length)
                    paras[i].Value = sn[i];
                else
                    paras[i].Value = ' ';
            }
            DataFrame pkt = new DataFrame(this.studioCtrl.RemoteProtocolVer, this.studioCtrl.ProtocolCmd.CID2_SetBatSN, index, paras);
            pkt.Comment = (string)Application.Current.Resources["SnSettingForm_SetBatSn"];
            return pkt;
        }
    }
}
