/*
 * Checks, through the example host's load and save path, how binders handle default values,
 * implied SNMPv3 protocols and credential attributes. Each case writes its step as AML and then
 * checks either the loaded binder's properties or the saved XML text.
 */
using System.Xml.Linq;
using AutoMate.Plugins.SNMP.Actions;
using AutoMate.Plugins.SNMP.Binders.SNMP;
using AutoMate.Plugins.SNMP.Example;
using Xunit;

namespace AutoMate.Plugins.SNMP.Tests
{
    // The rules that every binder's Load and Save rest on.
    public class BinderRuleTests
    {
        /// <summary>
        /// Encrypted at run time with the host's context, since the random IV makes the cipher
        /// differ on each run; loading decrypts it back to "secret".
        /// </summary>
        private static readonly string Password = Host.Context.Encrypt("secret");

        private static XElement Save(string aml) => StepTests.Run(aml).Saved;

        [Fact]
        public void DefaultsAreNotSaved()
        {
            // TIMEOUT 30 seconds, BROADCASTMEASURE seconds, REMOTEPORT 161 and snmpv1 are all
            // dropped as defaults. Yet COMMUNITY="public", absent from the input, is written.
            Assert.Equal("<AMSNMP ACTIVITY=\"get\" HOST=\"agent\" NAME=\"1.3.6.1.2.1.1.3.0\" COMMUNITY=\"public\" />",
                Save("<AMSNMP ACTIVITY=\"get\" HOST=\"agent\" NAME=\"1.3.6.1.2.1.1.3.0\" TIMEOUT=\"30\" TIMEOUTMEASURE=\"seconds\" BROADCASTMEASURE=\"seconds\" REMOTEPORT=\"161\" SNMPVERSION=\"snmpv1\" />").ToString());
            // For traps the port that is dropped is 162, and enterprise_specific with specific
            // type 0 counts as the default.
            Assert.Equal("<AMSNMP ACTIVITY=\"send_trap\" HOST=\"agent\" ENTERPRISE=\"1.3.6.1.4.1.8072\" COMMUNITY=\"public\" VARBINDNAMES=\"1.3.6.1.2.1.1.5.0\" VARBINDVALUES=\"router\" VARBINDSYNTAXES=\"OctetString\" />",
                Save("<AMSNMP ACTIVITY=\"send_trap\" HOST=\"agent\" ENTERPRISE=\"1.3.6.1.4.1.8072\" GENERICTYPE=\"enterprise_specific\" SPECIFICTYPE=\"0\" REMOTEPORT=\"162\" SNMPVERSION=\"snmpv1\" VARBINDNAMES=\"1.3.6.1.2.1.1.5.0\" VARBINDVALUES=\"router\" VARBINDSYNTAXES=\"OctetString\" />").ToString());
        }

        [Fact]
        public void PasswordsWithoutProtocolsMeanMD5AndDES()
        {
            var binder = StepTests.Load<WalkBinder>($"<AMSNMP ACTIVITY=\"walk\" HOST=\"agent\" NAME=\"1.3\" SNMPVERSION=\"snmpv3\" USERNAME=\"admin\" PASSWORD=\"{Password}\" PRIVACYPASSWORD=\"{Password}\" />");
            Assert.Equal(AuthenticationProtocol.MD5, binder.AuthenticationProtocol);
            Assert.Equal(PrivacyAlgorithm.DES, binder.PrivacyAlgorithmType);
            Assert.Equal("secret", binder.PrivacyPassword);
        }

        [Fact]
        public void NoUserNameMeansNoAuthentication()
        {
            // AUTHENTICATIONPROTOCOL and PASSWORD are both given, yet without USERNAME both are
            // discarded on load.
            var binder = StepTests.Load<SetBinder>($"<AMSNMP ACTIVITY=\"set\" HOST=\"agent\" NAME=\"1.3\" VALUE=\"1\" SNMPVERSION=\"snmpv3\" PASSWORD=\"{Password}\" AUTHENTICATIONPROTOCOL=\"hmac-sha-96\" />");
            Assert.Equal(AuthenticationProtocol.DonotAuthentication, binder.AuthenticationProtocol);
            Assert.Null(binder.AuthPassword);
        }

        [Fact]
        public void StringNotationsLoadAsFalseAndSaveAsNo()
        {
            // NO, not false, is the text that these two flags read as false and write back.
            const string step = "<AMSNMP ACTIVITY=\"get_next\" HOST=\"agent\" NAME=\"1.3\" OIDSTRINGNOTATION=\"NO\" TIMETICKSTRINGNOTATION=\"NO\" />";
            var binder = StepTests.Load<GetNextBinder>(step);
            Assert.False(binder.StringNotationOID);
            Assert.False(binder.TimetickValues);
            XElement saved = Save(step);
            Assert.Equal("NO", (string)saved.Attribute("OIDSTRINGNOTATION"));
            Assert.Equal("NO", (string)saved.Attribute("TIMETICKSTRINGNOTATION"));
        }

        [Fact]
        public void CredentialsAreSavedOnlyForSNMPv3()
        {
            // Under SNMPv2c the version is kept, but all three credential attributes are left out.
            XElement saved = Save($"<AMSNMP ACTIVITY=\"get_bulk\" HOST=\"agent\" NONREPEATERS=\"0\" MAXREPETITIONS=\"5\" SNMPVERSION=\"snmpv2c\" USERNAME=\"admin\" PASSWORD=\"{Password}\" PRIVACYPASSWORD=\"{Password}\" />");
            Assert.Null(saved.Attribute("USERNAME"));
            Assert.Null(saved.Attribute("PASSWORD"));
            Assert.Null(saved.Attribute("PRIVACYPASSWORD"));
            Assert.Equal("snmpv2c", (string)saved.Attribute("SNMPVERSION"));
        }
    }
}
