using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace BatteryMonitor
{
    /// <summary>
    /// A TextBox that takes digits only.
    /// </summary>
    public class MaskTextBox : TextBox
    {
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            e.Handled = !e.Text.All(char.IsDigit);
            base.OnPreviewTextInput(e);
        }
    }
}
