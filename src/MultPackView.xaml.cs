using DevExpress.Xpf.Core;

namespace BatteryMonitor
{
    /// <summary>
    /// Every pack of StudioCtrl.packInfoList in one read-only grid.
    /// </summary>
    public partial class MultPackView : DXWindow
    {
        public StudioCtrl studioCtrl;

        public MultPackView()
        {
            InitializeComponent();
        }
    }
}
