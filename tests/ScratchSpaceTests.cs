/*
 * Checks ScratchSpace, a store of keyed scalar-string or string-list entries that can also be read
 * by position, together with the Utils address formatters. Entries keep their insertion order.
 * Reads or modifies that name the wrong entry type yield null or false and leave the entry
 * unchanged.
 */
using System.Collections.Generic;
using Xunit;

namespace frontend_wpf.Tests
{
    public class ScratchSpaceTests
    {
        [Fact]
        public void AddModifyAndRemoveEntries()
        {
            var ss = new ScratchSpace();
            ss.addScalarEntry("host", "10.0.0.1");
            ss.addListEntry("names", new List<string> { "a", "b" });

            Assert.Equal(2, ss.entryCount());
            Assert.Equal("host", ss.entryKeyAt(0));
            Assert.Equal(ScratchSpace.eEntryType.SCALAR, ss.entryTypeAt(0));
            Assert.Equal("10.0.0.1", ss.entryScalarValAt(0));
            Assert.Equal(ScratchSpace.eEntryType.LIST, ss.entryTypeAt(1));
            Assert.Equal(new List<string> { "a", "b" }, ss.entryListValAt(1));

            Assert.True(ss.modifyScalarEntry("host", "10.0.0.2"));
            Assert.True(ss.modifyListEntry("names", new List<string> { "c" }));
            Assert.Equal("10.0.0.2", ss.getScalarEntry("host"));
            Assert.Equal(new List<string> { "c" }, ss.getListEntry("names"));

            // Removing the first entry shifts the rest down, so names moves to index 0.
            ss.removeEntry("host");
            Assert.Equal(1, ss.entryCount());
            Assert.False(ss.hasKey("host"));
            Assert.Equal("names", ss.entryKeyAt(0));
        }

        [Fact]
        public void EntriesOfTheOtherTypeAreNeitherReadNorModified()
        {
            var ss = new ScratchSpace();
            ss.addScalarEntry("host", "10.0.0.1");
            ss.addListEntry("names", new List<string> { "a" });

            Assert.Null(ss.getListEntry("host"));
            Assert.Null(ss.getScalarEntry("names"));
            Assert.Null(ss.entryListValAt(0));
            Assert.Null(ss.entryScalarValAt(1));
            // Modifying with the wrong type or a missing key returns false, and the list value
            // stays as it was.
            Assert.False(ss.modifyScalarEntry("names", "x"));
            Assert.False(ss.modifyListEntry("host", new List<string>()));
            Assert.False(ss.modifyScalarEntry("missing", "x"));
            Assert.Equal(new List<string> { "a" }, ss.getListEntry("names"));
        }

        [Fact]
        public void UtilsFormatsAddresses()
        {
            Assert.Equal("192.168.0.1", Utils.formatIpv4Addr(0xC0A80001));
            Assert.Equal("0.0.0.255", Utils.formatIpv4Addr(0xFF));
            // The low 48 bits print as six two-digit lowercase hex groups joined by dashes.
            Assert.Equal("00-11-22-33-44-aa", Utils.formatMacAddr(0x0011223344AA));
            Assert.Equal("ff-ff-ff-ff-ff-ff", Utils.formatMacAddr(0xFFFFFFFFFFFF));
        }
    }
}
