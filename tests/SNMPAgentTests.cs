/*
 * Tests SNMPAgent's translation between numeric and named OIDs, and its timetick formatting. The
 * constructor moves the process into a fresh temporary directory, and Dispose moves back and
 * deletes it, so each test sees only the MIB files it writes.
 */
using System;
using System.IO;
using AutoMate.Plugins;
using AutoMate.Plugins.SNMP.Actions;
using Xunit;

namespace AutoMate.Plugins.SNMP.Tests
{
    // SNMPAgent reads the MIB files of the Windows system folder: on Linux a folder of that name
    // under the working directory, which these tests set to a temporary one.
    public class SNMPAgentTests : IDisposable
    {
        private readonly string _previous = Directory.GetCurrentDirectory();
        private readonly string _work = Directory.CreateTempSubdirectory().FullName;

        public SNMPAgentTests()
        {
            Directory.SetCurrentDirectory(_work);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(_previous);
            Directory.Delete(_work, true);
        }

        private static void WriteMibs()
        {
            string folder = Environment.Is64BitOperatingSystem ? @"C:\Windows\SysWOW64\" : @"C:\Windows\System32\";
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "a.mib"), @"TEST-MIB DEFINITIONS ::= BEGIN
internet OBJECT IDENTIFIER ::= { iso org(3) dod(6) 1 }
system OBJECT IDENTIFIER ::= { mib-2 1 }
-- system OBJECT IDENTIFIER ::= { mgmt 9 }
mib-2 OBJECT IDENTIFIER ::= { mgmt 1 }
sysDescr OBJECT-TYPE
    SYNTAX DisplayString (SIZE (0..255))
    DESCRIPTION ""Not an assignment: ::= { system 7 }""
    ::= { system 1 }
END");
            File.WriteAllText(Path.Combine(folder, "b.mib"), @"MORE-MIB DEFINITIONS ::= BEGIN
IMPORTS OBJECT-TYPE FROM SNMPv2-SMI;
mgmt OBJECT IDENTIFIER ::= { internet 2 }
sysUpTime OBJECT-TYPE SYNTAX TimeTicks ::= { system 3 }
END");
        }

        [Fact]
        public void TranslatesOidsThroughTheMibFiles()
        {
            WriteMibs();
            var agent = new SNMPAgent();
            // Each named prefix is replaced by its name; the trailing 0 has no name and stays a
            // number.
            Assert.Equal("iso.org.dod.internet.mgmt.mib-2.system.sysDescr.0", agent.GetStringDescription("1.3.6.1.2.1.1.1.0"));
            Assert.Equal("1.3.6.1.2.1.1.3", agent.GetStringDescription("sysuptime"));
            // An unknown name gives this text, while a missing MIB folder throws.
            Assert.Equal("Invalid OID", agent.GetStringDescription("sysContact"));
        }

        [Fact]
        public void NoMibFolderIsAnOidToNumericError()
        {
            var e = Assert.Throws<ActivityException>(() => new SNMPAgent().GetStringDescription("sysDescr"));
            Assert.Equal(SNMPError.OIDToNumericError, e.Code);
        }

        [Fact]
        public void FormatsTimeticks()
        {
            var agent = new SNMPAgent();
            // Timeticks are hundredths of a second: 12345 is 123.45 s, that is 2 min 3.45 s, and
            // 9000000 is 90000 s, that is 1 day and 1 hour.
            Assert.Equal("0:2:3.450", agent.GetTime("12345"));
            Assert.Equal("1 day(s), 1:0:0.0", agent.GetTime("9000000"));
        }
    }
}
