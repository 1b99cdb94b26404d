/*
 * Checks how DigitVar and ParaIntVar turn raw register values into shown values and back. A raw
 * value is multiplied by the scale, a raw value that is negative as a signed integer gives a
 * negative value, and for ℃ with "Kelvin" 273.1 is subtracted. The tests also cover status flags,
 * the min/max check reported through the indexer and Error, and bit parameters that write into
 * their group's GroupData.
 */
using BatteryMonitor;
using Xunit;

namespace BatteryMonitor.Tests
{
    public class DataModelTests
    {
        [Fact]
        public void ConvertFillScalesSignsAndTakesTheKelvinStepOnlyForCelsius()
        {
            DigitVar cell = new DigitVar("Cell 1", "V", 0.001f, 2);
            cell.ConvertFill(3300, "Kelvin");
            // 3300 × 0.001 = 3.3.
            Assert.Equal(3.3f, cell.VarValue, 3);

            DigitVar current = new DigitVar("Pack Current", "A", 0.01f, 2);
            // 0xFF9C is -100 as a signed 16-bit value, and -100 × 0.01 = -1.0.
            current.ConvertFill(0xFF9C, "Kelvin");
            Assert.Equal(-1.0f, current.VarValue, 3);

            DigitVar tmpr = new DigitVar("Cell Temp 1", "℃", 0.1f, 2);
            // 2981 × 0.1 = 298.1, and 298.1 - 273.1 = 25.0. With "Celsius" there is no offset: 250
            // × 0.1 = 25.0.
            tmpr.ConvertFill(2981, "Kelvin");
            Assert.Equal(25.0f, tmpr.VarValue, 3);
            tmpr.ConvertFill(250, "Celsius");
            Assert.Equal(25.0f, tmpr.VarValue, 3);
        }

        [Fact]
        public void UpdateLinkStatusSetsAndClearsOnlyItsOwnStatus()
        {
            DigitVar cell = new DigitVar("Cell 1", "V", 0.001f, 2);

            // Clearing Protect leaves WarnOn in place. Only clearing Warn brings the status back
            // to NormalOn.
            cell.UpdateLinkStatus("Warn", true);
            Assert.Equal("WarnOn", cell.VarPromptStatus);
            cell.UpdateLinkStatus("Protect", false);
            Assert.Equal("WarnOn", cell.VarPromptStatus);
            cell.UpdateLinkStatus("Warn", false);
            Assert.Equal("NormalOn", cell.VarPromptStatus);

            // Balance only sets IsBalance and leaves VarPromptStatus alone.
            cell.UpdateLinkStatus("Balance", true);
            Assert.True(cell.IsBalance);
            Assert.Equal("NormalOn", cell.VarPromptStatus);
            cell.UpdateLinkStatus("Balance", false);
            Assert.False(cell.IsBalance);
        }

        [Fact]
        public void ConvertBackUndoesConvertFill()
        {
            ParaIntVar tmpr = new ParaIntVar("Charge OT Protect", "℃", 2, 0.1m, 6, -40, 100, 0);
            // 3331 × 0.1 - 273.1 = 60.0. ConvertBack("Kelvin") adds the offset back before
            // dividing by the scale, while ConvertBack(null) skips it: 60.0 / 0.1 = 600.
            tmpr.ConvertFill(3331, "Kelvin");
            Assert.Equal(60.0m, tmpr.VarValue);
            Assert.Equal(3331, tmpr.ConvertBack("Kelvin"));
            Assert.Equal(600, tmpr.ConvertBack(null));

            ParaIntVar current = new ParaIntVar("Discharge OC Protect", "A", 2, 0.01m, 5, -200, 0, 0);
            // 0xEC78 is -5000 as a signed 16-bit value, so the value is -50.00. ConvertBack
            // returns the signed -5000, not 0xEC78.
            current.ConvertFill(0xEC78, "Kelvin");
            Assert.Equal(-50.00m, current.VarValue);
            Assert.Equal(-5000, current.ConvertBack("Kelvin"));

            ParaIntVar sleepDelay = new ParaIntVar("Sleep Delay", "min", 1, 1m, 0x0F, 1, 255, 0);
            sleepDelay.ConvertFill(200, "Kelvin");
            Assert.Equal(200m, sleepDelay.VarValue);
            Assert.Equal(200, sleepDelay.ConvertBack("Kelvin"));
        }

        [Fact]
        public void ValueOutsideMinMaxIsAnError()
        {
            // The range is 2.5 to 4.5 and the default 3.65 lies inside it, so the indexer gives
            // null. Setting 4.6 or 2.4 gives a message, and Error returns the same text.
            ParaIntVar para = new ParaIntVar("Cell OV Protect", "V", 2, 0.001m, 0, 2.5m, 4.5m, 3.65m);
            Assert.Null(para["VarValue"]);

            para.VarValue = 4.6m;
            Assert.NotNull(para["VarValue"]);
            Assert.Equal(para["VarValue"], para.Error);
            para.VarValue = 2.4m;
            Assert.NotNull(para.Error);
        }

        [Fact]
        public void BitParameterSetsAndClearsItsBitInGroupData()
        {
            ParaIntVar group = new ParaIntVar("BitGroup0", "", 1, 1, 0x20, 0, 0xff, 0);
            group.GroupData = 0x81;
            ParaBitVar bit = new ParaBitVar("Heater Enable", 0, 2, group);

            // Bit 2 is 0x04, so 0x81 becomes 0x85. Clearing it gives 0x81 again, and the other
            // bits stay as they were.
            bit.VarValue = true;
            Assert.Equal(0x85, group.GroupData);
            Assert.True(bit.VarValue);
            bit.VarValue = false;
            Assert.Equal(0x81, group.GroupData);
            Assert.False(bit.VarValue);
        }
    }
}
