/*
 * A settings dialog for the serial link, the remote refresh mode and its period, the loop display
 * time, and which of 15 packs to scan. The caller fills the public fields and studioCtrl before
 * the window loads. DXWindow_Loaded offers fixed choice lists in the combo boxes and preselects
 * the current field values. Default_ItemClick only changes the controls. Ok_ItemClick copies every
 * selection back into the fields, encodes the pack check boxes as a bitmask and closes with a true
 * result. CtrlVar is a separate bindable record for one control bit that can be shown elsewhere.
 */
namespace BatteryMonitor
{
    using System;
    using System.IO.Ports;
    using System.Windows;
    using System.Windows.Controls;
    using System.ComponentModel;
    using DevExpress.Xpf.Core;

    /// <summary>
    /// One control point, located by a byte index and a bit index within it, with a type label and
    /// a boolean state. Every setter raises PropertyChanged, even when the new value equals the old
    /// one.
    /// </summary>
    public class CtrlVar : INotifyPropertyChanged
    {
        private string ctrlName;
        private int byteIndex;
        private int bitIndex;

        /// <summary>
        /// This field is public, so writing it directly bypasses the CtrlType setter and raises no
        /// change notification.
        /// </summary>
        public string ctrlType;
        private bool stateValue = false;

        public event PropertyChangedEventHandler PropertyChanged;

        public CtrlVar()
        {
        }

        /// <summary>
        /// The constructor assigns through the property setters. No handler can be attached yet, so
        /// those notifications reach nobody. The type defaults to "Simple".
        /// </summary>
        public CtrlVar(string ctrlName, int byte_index, int bit_index, string type= "Simple")
        {
            CtrlName = ctrlName;
            ByteIndex = byte_index;
            BitIndex = bit_index;
            CtrlType = type;
        }

        /// <summary>
        /// The null check skips raising the event when nothing has subscribed.
        /// </summary>
        public void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }

        /// <summary>
        /// Goes through StateValue so that bound views see the change.
        /// </summary>
        public void UpdateLinkStatus(bool newState)
        {
 
            StateValue = newState;


        }

        public string CtrlName
        {
            set
            {
                ctrlName = value;
                OnPropertyChanged(new PropertyChangedEventArgs("CtrlName"));
            }
            get
            {
                return ctrlName;
            }
        }

        public int ByteIndex
        {
            set
            {
                byteIndex = value;
                OnPropertyChanged(new PropertyChangedEventArgs("ByteIndex"));
            }
            get
            {
                return byteIndex;
            }
        }

        public int BitIndex
        {
            set
            {
                bitIndex = value;
                OnPropertyChanged(new PropertyChangedEventArgs("BitIndex"));
            }
            get
            {
                return bitIndex;
            }
        }


        public string CtrlType
        {
            set
            {
                ctrlType = value;
                OnPropertyChanged(new PropertyChangedEventArgs("CtrlType"));
            }
            get
            {
                return ctrlType;
            }
        }


        public bool StateValue
        {
            set
            {
                stateValue = value;
                OnPropertyChanged(new PropertyChangedEventArgs("StateValue"));
            }
            get
            {
                return stateValue;
            }
        }

    }

    public partial class ConfigDialog :DXWindow
    {
        /// <summary>
        /// Becomes the DataContext of mainGrid when the window loads, so it must be set before the
        /// dialog is shown.
        /// </summary>
        public StudioCtrl studioCtrl;


        /// <summary>
        /// The port list is read once, when the dialog instance is created. A port plugged in later
        /// appears only in a new dialog.
        /// </summary>
        private string[] ports = SerialPort.GetPortNames();
        /// <summary>
        /// The fixed choice lists below are the only values the combo boxes offer.
        /// </summary>
        private int[] baudRateArray = new int[] { 1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200};
        private int[] dataBitsArray = new int[] { 5, 6, 7, 8 };
        private int[] freshDutyArray = new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };
        private int[] loopDispDutyArray = new int[] { 4,5,6, 7, 8, 9, 10,20,30,60};

        /// <summary>
        /// DXWindow_Loaded reads these fields to preselect the controls, and Ok_ItemClick
        /// overwrites all of them with the user's choices.
        /// </summary>
        public string port;
        public int baudRate;
        public int dataBits;
        public StopBits stopBits;
        public Parity parity;

        public RemoteFreshMode remoteFreshMode;
        public int remoteFreshDuty;
        /// <summary>
        /// The default 4 equals the smallest entry in loopDispDutyArray.
        /// </summary>
        public int loopDispDuty=4;

        /// <summary>
        /// Bit n set means pack n+1 is selected; only bits 0 to 14 are used. totalPackCnt is the
        /// number of those bits and is recomputed only when OK is pressed.
        /// </summary>
        public uint packsScanFlag;
        public int totalPackCnt;



        //config GUI
        public ConfigDialog()
        {
            InitializeComponent();
        }

        private void DXWindow_Loaded(object sender, RoutedEventArgs e)
        {
            mainGrid.DataContext = studioCtrl;


            portsComboBox.ItemsSource = ports;
            // The items are boxed values compared by Equals, so a stored 19200 matches the array
            // entry. A value that is not in the list, such as a port that is no longer present,
            // leaves the box with no selection.
            portsComboBox.SelectedItem = port;

            baudrateComboBox.ItemsSource = baudRateArray;
            baudrateComboBox.SelectedItem = baudRate;

            dataBitsComboBox.ItemsSource = dataBitsArray;
            dataBitsComboBox.SelectedItem = dataBits;

            stopBitsComboBox.ItemsSource = Enum.GetValues(typeof(StopBits));
            stopBitsComboBox.SelectedItem = stopBits;

            parityComboBox.ItemsSource = Enum.GetValues(typeof(Parity));
            parityComboBox.SelectedItem = parity;

            freshModeComboBox.ItemsSource = Enum.GetValues(typeof(RemoteFreshMode));
            freshModeComboBox.SelectedItem = remoteFreshMode;

            freshDutyComboBox.ItemsSource = freshDutyArray;
            freshDutyComboBox.SelectedItem = remoteFreshDuty;

            loopDispTimeComboBox.ItemsSource = loopDispDutyArray;
            // Values below the smallest choice are raised to it, so 2 becomes 4. Values that are
            // not in the list, such as 15 or 90, are not adjusted and leave the box unselected.
            if (loopDispDuty < loopDispDutyArray[0])
                loopDispDuty = loopDispDutyArray[0];
            loopDispTimeComboBox.SelectedItem = loopDispDuty;

            SetPacksCheckState(packsScanFlag);
        }

        /// <summary>
        /// Resets only the controls: the first port if there is one, 19200 baud, 8 data bits, one
        /// stop bit, no parity, mode RemoteFreshMode.交错, period 2, display time 4, and pack 1 alone
        /// checked. The fields stay unchanged until OK.
        /// </summary>
        private void Default_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            portsComboBox.SelectedItem = ports.Length > 0 ? ports[0] : null;
            baudrateComboBox.SelectedItem = 19200;
            dataBitsComboBox.SelectedItem = 8;
            stopBitsComboBox.SelectedItem = StopBits.One;
            parityComboBox.SelectedItem = Parity.None;
            freshModeComboBox.SelectedItem = RemoteFreshMode.交错;
            freshDutyComboBox.SelectedItem = 2;
            loopDispTimeComboBox.SelectedItem = 4;
            SetPacksCheckState(0x0001);
        }

        /// <summary>
        /// Each cast unboxes the current selection, so every box is expected to have one. Setting
        /// DialogResult to true is what ShowDialog returns to the caller.
        /// </summary>
        private void Ok_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            port = (string)portsComboBox.SelectedItem;
            baudRate = (int)baudrateComboBox.SelectedItem;
            dataBits = (int)dataBitsComboBox.SelectedItem;
            stopBits = (StopBits)stopBitsComboBox.SelectedItem;
            parity = (Parity)parityComboBox.SelectedItem;
            remoteFreshMode = (RemoteFreshMode)freshModeComboBox.SelectedItem;
            remoteFreshDuty = (int)freshDutyComboBox.SelectedItem;
            loopDispDuty = (int)loopDispTimeComboBox.SelectedItem;
            packsScanFlag = GetPacksCheckState();
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Bit n of flags sets check box n+1. For example, 0x0005 (bits 0 and 2) checks packs 1 and
        /// 3 and clears the other 13. Bits above 14 are ignored.
        /// </summary>
        private void SetPacksCheckState(uint flags)
        {
            checkBoxPack1.IsChecked = (flags & (0x0001 << 0)) != 0;
            checkBoxPack2.IsChecked = (flags & (0x0001 << 1)) != 0;
            checkBoxPack3.IsChecked = (flags & (0x0001 << 2)) != 0;
            checkBoxPack4.IsChecked = (flags & (0x0001 << 3)) != 0;
            checkBoxPack5.IsChecked = (flags & (0x0001 << 4)) != 0;
            checkBoxPack6.IsChecked = (flags & (0x0001 << 5)) != 0;
            checkBoxPack7.IsChecked = (flags & (0x0001 << 6)) != 0;
            checkBoxPack8.IsChecked = (flags & (0x0001 << 7)) != 0;
            checkBoxPack9.IsChecked = (flags & (0x0001 << 8)) != 0;
            checkBoxPack10.IsChecked = (flags & (0x0001 << 9)) != 0;
            checkBoxPack11.IsChecked = (flags & (0x0001 << 10)) != 0;
            checkBoxPack12.IsChecked = (flags & (0x0001 << 11)) != 0;
            checkBoxPack13.IsChecked = (flags & (0x0001 << 12)) != 0;
            checkBoxPack14.IsChecked = (flags & (0x0001 << 13)) != 0;
            checkBoxPack15.IsChecked = (flags & (0x0001 << 14)) != 0;
        }

 
        /// <summary>
        /// The inverse of SetPacksCheckState, which also counts the checked packs. IsChecked is a
        /// nullable bool, so comparing with true treats an indeterminate box as unchecked. For
        /// example, packs 1, 2 and 15 checked give 0x4003 and a count of 3.
        /// </summary>
        private uint GetPacksCheckState()
        {
            // The count is a field, so it is reset first. Otherwise a second call would add to the
            // previous total.
            totalPackCnt = 0;
            uint flags = 0x0000;
            if (checkBoxPack1.IsChecked==true)
            {
                flags |= (0x0001 << 0);
                totalPackCnt++;
            }

            if (checkBoxPack2.IsChecked==true)
            {
                flags |= (0x0001 << 1);
                totalPackCnt++;
            }

            if (checkBoxPack3.IsChecked == true)
            {
                flags |= (0x0001 << 2);
                totalPackCnt++;
            }

            if (checkBoxPack4.IsChecked == true)
            {
                flags |= (0x0001 << 3);
                totalPackCnt++;
            }
            if (checkBoxPack5.IsChecked == true)
            {
                flags |= (0x0001 << 4);
                totalPackCnt++;
            }
            if (checkBoxPack6.IsChecked == true)
            {
                flags |= (0x0001 << 5);
                totalPackCnt++;
            }
            if (checkBoxPack7.IsChecked == true)
            {
                flags |= (0x0001 << 6);
                totalPackCnt++;
            }
            if (checkBoxPack8.IsChecked == true)
            {
                flags |= (0x0001 << 7);
                totalPackCnt++;
            }
            if (checkBoxPack9.IsChecked == true)
            {
                flags |= (0x0001 << 8);
                totalPackCnt++;
            }
            if (checkBoxPack10.IsChecked == true)
            {
                flags |= (0x0001 << 9);
                totalPackCnt++;
            }
            if (checkBoxPack11.IsChecked == true)
            {
                flags |= (0x0001 << 10);
                totalPackCnt++;
            }
            if (checkBoxPack12.IsChecked == true)
            {
                flags |= (0x0001 << 11);
                totalPackCnt++;
            }
            if (checkBoxPack13.IsChecked == true)
            {
                flags |= (0x0001 << 12);
                totalPackCnt++;
            }
            if (checkBoxPack14.IsChecked == true)
            {
                flags |= (0x0001 << 13);
                totalPackCnt++;
            }
            if (checkBoxPack15.IsChecked == true)
            {
                flags |= (0x0001 << 14);
                totalPackCnt++;
            }
            return flags;
        }

    }
}
