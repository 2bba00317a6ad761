/*
 * Builds the seat-left VR mapping from stored strings and checks how each form is read. Hex key
 * codes joined by '+' are kept and mark the item overridden. Empty, zero or unreadable text falls
 * back to the default code 100, shown as hex 64. Axis text stays as the label with the code string
 * "0". A backed-up binding can be restored after a new one is set, and clearing Overriden brings
 * back the default.
 */
using AlriRex;
using Xunit;

namespace AlriRex.Tests
{
    /// <summary>
    /// The binding rules of the VR control mappings, built as ReadControlMappings builds them from
    /// MiveRel.ini [controls] rbrvr and written back as ApplyControlMappings writes them.
    /// </summary>
    public class ControlMappingItemTests
    {
        /// <summary>
        /// The seat-left mapping of ReadControlMappings, default key 100 (hex 64).
        /// </summary>
        private static CommandableControlMappingItem SeatLeft(string storedValue)
        {
            return new CommandableControlMappingItem("VRSeatLeft", "Seat - Move Left", storedValue, new int[] { 100 }, "RBR VR - Moves driver's seat to LEFT");
        }

        [Theory]
        [InlineData("11+41")]
        [InlineData("41")]
        public void StoredHexCodesAreBoundAndWrittenBack(string storedValue)
        {
            CommandableControlMappingItem item = SeatLeft(storedValue);

            Assert.Equal(storedValue, item.KeyCodesAsString);
            Assert.True(item.Overriden);
            Assert.False(item.IsDefault());
        }

        [Theory]
        [InlineData("")]
        [InlineData("0")]
        [InlineData("0+0")]
        [InlineData("zz")]
        public void EmptyZeroOrUnparsableValueFallsBackToDefaults(string storedValue)
        {
            // Starts from a real binding so the assertions show BindLabel replacing it, not the
            // constructor's default.
            CommandableControlMappingItem item = SeatLeft("11+41");

            // ReadControlMappings re-reads into the existing items through BindLabel.
            item.BindLabel = storedValue;

            Assert.Equal("64", item.KeyCodesAsString);
            Assert.True(item.IsDefault());
            Assert.False(item.Overriden);
        }

        [Fact]
        public void AxisBindingIsKeptAsText()
        {
            CommandableControlMappingItem item = SeatLeft("<Joystick axis 2>");

            Assert.Equal("<Joystick axis 2>", item.BindLabel);
            Assert.Equal("0", item.KeyCodesAsString);
            Assert.True(item.Overriden);
        }

        [Fact]
        public void RestoreKeyCodesUndoesACaptureAndClearingOverridenRestoresDefaults()
        {
            CommandableControlMappingItem item = SeatLeft("11+41");
            item.BackupKeyCodes();
            // "20" stands in for a newly captured binding; RestoreKeyCodes must bring back what
            // BackupKeyCodes saved, and Overriden stays true.
            item.BindLabel = "20";
            Assert.Equal("20", item.KeyCodesAsString);

            item.RestoreKeyCodes();
            Assert.Equal("11+41", item.KeyCodesAsString);
            Assert.True(item.Overriden);

            item.Overriden = false;
            Assert.Equal("64", item.KeyCodesAsString);
            Assert.True(item.IsDefault());
        }
    }
}
