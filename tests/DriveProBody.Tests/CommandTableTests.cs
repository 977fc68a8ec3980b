/*
 * These tests check how DPBCommand and DPBClass look up commands and firmware file names from a
 * model name and a firmware version string. They cover known and unknown models and versions, an
 * empty version and an unknown command name. Each lookup is a static call whose result is compared
 * with a fixed expected value.
 */
using DriveProBody;
using Xunit;

namespace DriveProBody.Tests
{
    /// <summary>The model/firmware-version → command-table rules every device job rests on.</summary>
    public class CommandTableTests
    {
        /// <summary>
        /// The static constructor runs once, before the first test touches this class, so a
        /// DPBClass instance has been constructed before any of the static lookups below.
        /// </summary>
        static CommandTableTests() { new DPBClass(); }

        [Fact]
        public void CommandVersionPicksTheLastCutVersionReached()
        {
            // For DPB20 the version 1.3.99 is a boundary: 1.3.98 gives 1, 1.3.99 gives 2 and
            // 2.0.00 gives 3. An unknown model gives 0, and a version with an "I" part gives 822
            // for "1.0.00.I0822".
            Assert.Equal(2, DPBCommand.CommandVersion("DPB20", "1.3.99"));
            Assert.Equal(1, DPBCommand.CommandVersion("DPB20", "1.3.98"));
            Assert.Equal(3, DPBCommand.CommandVersion("DPB20", "2.0.00"));
            Assert.Equal(0, DPBCommand.CommandVersion("NOPE", "1.3.99"));
            Assert.Equal(822, DPBCommand.CommandVersion("DPB20", "1.0.00.I0822"));
        }

        [Fact]
        public void TryGetDeviceCmdFindsACommandOnlyForAKnownModelAndVersion()
        {
            Assert.True(DPBClass.TryGetDeviceCmd("DPB20", "1.6.01", "DPB_STATUS", out int cmd));
            Assert.True(cmd >= 0);
            // An empty version finds no command even for a known model and command name, and the
            // out value is then -1.
            Assert.False(DPBClass.TryGetDeviceCmd("DPB20", "", "DPB_STATUS", out cmd));
            Assert.Equal(-1, cmd);
            Assert.False(DPBClass.TryGetDeviceCmd("DPB20", "1.6.01", "NO_SUCH_COMMAND", out cmd));
        }

        [Fact]
        public void FirmwareFileNamesAreKnownPerModel()
        {
            string zip = "";
            Assert.True(DPBClass.TryGetDeviceFWZipFileName("DPB30A", ref zip));
            Assert.Equal("FWDPB30A.zip", zip);
            // For DPB30A the zip name keeps the full model, "FWDPB30A.zip", while the bin name
            // drops the trailing A, "FWDPB30.bin"; an unknown model fails for both.
            Assert.True(DPBClass.TryGetDeviceFWbinFileName("DPB30A", out string bin));
            Assert.Equal("FWDPB30.bin", bin);
            Assert.False(DPBClass.TryGetDeviceFWZipFileName("XYZ", ref zip));
            Assert.False(DPBClass.TryGetDeviceFWbinFileName("XYZ", out bin));
        }
    }
}
