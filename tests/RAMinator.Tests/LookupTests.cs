/*
 * Checks that Lookup turns SDK and WMI codes into names, that codes outside a table give "n/a",
 * and that memory type detail is built bit by bit.
 */
using RAMinator;
using Xunit;

namespace RAMinator.Tests
{
    public class LookupTests
    {
        [Fact]
        public void NamesTheMemoryTypesThatTheEccCheckCompares()
        {
            Assert.Equal("DDR4", Lookup.GetMemoryType(10));
            Assert.Equal("DDR3", Lookup.GetMemoryType(9));
            Assert.Equal("DDR2", Lookup.GetMemoryType(8));
            Assert.Equal("DDR", Lookup.GetMemoryType(7));
            // -1 is below the table's range, so Find gives "n/a".
            Assert.Equal("n/a", Lookup.GetMemoryType(CPUIDSDK.I_UNDEFINED_VALUE));
            Assert.Equal("DDR4", Lookup.WMI_MemoryType(26));
        }

        [Fact]
        public void NamesTheChannelWordsForOneToFour()
        {
            Assert.Equal("Single", Lookup.GetChannelNumber(1));
            Assert.Equal("Quad", Lookup.GetChannelNumber(4));
            Assert.Equal("n/a", Lookup.GetChannelNumber(5));
        }

        [Fact]
        public void ModuleFormatDetailIsEmptyWithoutAKnownBit()
        {
            Assert.Equal("DIMM", Lookup.WMI_ModuleFormat(8));
            Assert.Equal(string.Empty, Lookup.WMI_ModuleFormatDetail(0));
            // Bit 0 has no name in the detail table, so 1 alone gives empty text.
            Assert.Equal(string.Empty, Lookup.WMI_ModuleFormatDetail(1));
            // 128 is bit 7 (Synchronous) and 8192 is bit 13 (Registered); the names are joined in
            // bit order with one space.
            Assert.Equal("Synchronous Registered", Lookup.WMI_ModuleFormatDetail(128 | 8192));
        }
    }
}
