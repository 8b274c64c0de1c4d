/*
 * Drives whole steps through the example host as its Main does: parse the AML, find the activity,
 * load the binder, then describe and save. Round-trip cases demand that the saved element is
 * AMSNMP with exactly the input's attributes, and they check the description. The other cases
 * cover old and untyped tags, SNMPv3 credentials set in code, broadcast delay wording and the
 * host's listing.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using AutoMate.Plugins.SNMP.Actions;
using AutoMate.Plugins.SNMP.Activities.SNMP;
using AutoMate.Plugins.SNMP.Binders.SNMP;
using AutoMate.Plugins.SNMP.Example;
using Xunit;

namespace AutoMate.Plugins.SNMP.Tests
{
    // Steps go the way the example host takes them: find the activity, load, describe, save.
    public class StepTests
    {
        internal static (string Description, XElement Saved) Run(string aml)
        {
            XElement step = XElement.Parse(aml);
            Type activity = Host.FindActivity(step);
            GenericBinder binder = Host.Load(step, activity);
            return (Host.Describe(activity, binder), Host.Save(activity, binder));
        }

        /// <summary>
        /// The cast throws InvalidCastException when the step's activity uses a binder type other
        /// than T.
        /// </summary>
        internal static T Load<T>(string aml) where T : GenericBinder
        {
            XElement step = XElement.Parse(aml);
            return (T)Host.Load(step, Host.FindActivity(step));
        }

        /// <summary>
        /// Each attribute becomes its name="value" text and the list is sorted, so attribute order
        /// does not matter but every name and value does.
        /// </summary>
        private static string Attributes(XElement step) =>
            string.Join(" ", step.Attributes().Select(a => a.ToString()).OrderBy(a => a));

        // The step saves back to the same parameters.
        private static string RoundTrip(string aml)
        {
            var (description, saved) = Run(aml);
            Assert.Equal("AMSNMP", saved.Name.LocalName);
            // Because defaults are dropped on save, a round-trip input must not spell out any
            // default, or this comparison fails.
            Assert.Equal(Attributes(XElement.Parse(aml)), Attributes(saved));
            return description;
        }

        [Fact]
        public void SendTrap()
        {
            // In VARBINDVALUES the doubled comma is a comma inside a value, so the two values are
            // "router,1" and "42". GENERICTYPE is absent and described as Enterprise, and
            // TIMESTAMP with its unit round-trips without being described.
            Assert.Equal("Send an SNMP trap to host \"agent\" from enterprise \"1.3.6.1.4.1.8072\", generic type Enterprise, specific type 7, community \"traps\", using SNMPv2c, with variables 1.3.6.1.2.1.1.5.0, 1.3.6.1.2.1.2.2.1.10.1 set to router,1, 42 (OctetString, Counter32)",
                RoundTrip("<AMSNMP ACTIVITY=\"send_trap\" HOST=\"agent\" ENTERPRISE=\"1.3.6.1.4.1.8072\" COMMUNITY=\"traps\" SPECIFICTYPE=\"7\" TIMESTAMP=\"100\" TIMESTAMPMEASURE=\"minutes\" REMOTEPORT=\"1162\" SNMPVERSION=\"snmpv2c\" VARBINDNAMES=\"1.3.6.1.2.1.1.5.0,1.3.6.1.2.1.2.2.1.10.1\" VARBINDVALUES=\"router,,1,42\" VARBINDSYNTAXES=\"OctetString,Counter32\" />"));
        }

        [Fact]
        public void Set()
        {
            // The lower-case SYNTAX ipaddress is described as IpAddress, and REMOTEPORT 1161
            // round-trips without a mention.
            Assert.Equal("Send an SNMP Set request to host \"agent\" setting OID \"1.3.6.1.2.1.4.20.1.1\" to \"10.0.0.1\" as IpAddress, store the result in dataset \"answer\", community \"private\", time out after 2 Minutes, using SNMPv2c",
                RoundTrip("<AMSNMP ACTIVITY=\"set\" HOST=\"agent\" NAME=\"1.3.6.1.2.1.4.20.1.1\" COMMUNITY=\"private\" VALUE=\"10.0.0.1\" SYNTAX=\"ipaddress\" RESULTDATASET=\"answer\" TIMEOUT=\"2\" TIMEOUTMEASURE=\"minutes\" REMOTEPORT=\"1161\" SNMPVERSION=\"snmpv2c\" />"));
        }

        [Fact]
        public void Get()
        {
            // Without TIMEOUTMEASURE the unit reads as seconds, and TIMEOUT 10 stays because it
            // differs from the default 30.
            Assert.Equal("Send an SNMP Get request to host \"agent\" for OID \"1.3.6.1.2.1.1.3.0\", store the result in dataset \"uptime\", community \"monitor\", time out after 10 Seconds, using SNMPv2c",
                RoundTrip("<AMSNMP ACTIVITY=\"get\" HOST=\"agent\" NAME=\"1.3.6.1.2.1.1.3.0\" COMMUNITY=\"monitor\" RESULTDATASET=\"uptime\" TIMEOUT=\"10\" REMOTEPORT=\"1161\" SNMPVERSION=\"snmpv2c\" />"));
        }

        [Fact]
        public void GetNext()
        {
            // With no SNMPVERSION the description has no version phrase, and the 500-millisecond
            // timeout keeps its unit.
            Assert.Equal("Send an SNMP Get Next request to host \"agent\" after OID \"1.3.6.1.2.1.1\", store the result in dataset \"next\", community \"monitor\", time out after 500 Milliseconds",
                RoundTrip("<AMSNMP ACTIVITY=\"get_next\" HOST=\"agent\" NAME=\"1.3.6.1.2.1.1\" COMMUNITY=\"monitor\" RESULTDATASET=\"next\" TIMEOUT=\"500\" TIMEOUTMEASURE=\"milliseconds\" />"));
        }

        [Fact]
        public void GetBulk()
        {
            // The &quot; entities decode to quotes, and the comma inside %Join(...)% does not
            // split the second variable.
            Assert.Equal("Send an SNMP Get Bulk request to host \"agent\" with 1 non-repeaters and 20 max repetitions, store the result in dataset \"bulk\", community \"monitor\", using SNMPv2c, for variables 1.3.6.1.2.1.1.3, %Join(names, \",\")%",
                RoundTrip("<AMSNMP ACTIVITY=\"get_bulk\" HOST=\"agent\" NONREPEATERS=\"1\" MAXREPETITIONS=\"20\" COMMUNITY=\"monitor\" RESULTDATASET=\"bulk\" SNMPVERSION=\"snmpv2c\" VARBINDNAMES=\"1.3.6.1.2.1.1.3,%Join(names, &quot;,&quot;)%\" />"));
        }

        [Fact]
        public void Walk()
        {
            Assert.Equal("Walk the SNMP tree of host \"agent\" from OID \"1.3.6.1.2.1.2\", store the result in dataset \"interfaces\", community \"monitor\", time out after 1 Hours, using SNMPv2c",
                RoundTrip("<AMSNMP ACTIVITY=\"walk\" HOST=\"agent\" NAME=\"1.3.6.1.2.1.2\" COMMUNITY=\"monitor\" RESULTDATASET=\"interfaces\" TIMEOUT=\"1\" TIMEOUTMEASURE=\"hours\" REMOTEPORT=\"1161\" SNMPVERSION=\"snmpv2c\" />"));
        }

        [Fact]
        public void OldAndUntypedStepsFindTheirActivities()
        {
            // The old get tag is saved in the current form, with ACTIVITY get and the default
            // COMMUNITY added.
            XElement saved = Run("<AMSNMPGETREQUEST HOST=\"agent\" NAME=\"1.3.6.1.2.1.1.3.0\" RESULTDATASET=\"uptime\" />").Saved;
            Assert.Equal("<AMSNMP ACTIVITY=\"get\" HOST=\"agent\" NAME=\"1.3.6.1.2.1.1.3.0\" COMMUNITY=\"public\" RESULTDATASET=\"uptime\" />", saved.ToString());
            // The current tag without ACTIVITY falls to the default activity, send_trap.
            Assert.Equal(typeof(SendTrapActivity), Host.FindActivity(XElement.Parse("<AMSNMP HOST=\"agent\" />")));
        }

        [Fact]
        public void SNMPv3CredentialsAreSavedEncrypted()
        {
            // Credentials are set on the properties after loading, so Save alone must encrypt
            // them.
            var binder = Load<GetBinder>("<AMSNMP ACTIVITY=\"get\" HOST=\"agent\" NAME=\"1.3.6.1.2.1.1.3.0\" RESULTDATASET=\"uptime\" SNMPVERSION=\"snmpv3\" />");
            binder.AuthUserName = "admin";
            binder.AuthenticationProtocol = AuthenticationProtocol.SHA;
            binder.AuthPassword = "auth secret";
            binder.PrivacyAlgorithmType = PrivacyAlgorithm.AES;
            binder.PrivacyPassword = "privacy secret";
            XElement saved = Host.Save(typeof(GetActivity), binder);
            Assert.DoesNotContain("secret", saved.ToString());
            // The enums are saved as their markup text, not their member names: SHA as hmac-sha-96
            // and AES as aes.
            Assert.Equal("hmac-sha-96", (string)saved.Attribute("AUTHENTICATIONPROTOCOL"));
            Assert.Equal("aes", (string)saved.Attribute("ENCRYPTIONALGORITHM"));

            // Reloading the saved XML decrypts both passwords with the same host context.
            var loaded = Load<GetBinder>(saved.ToString());
            Assert.Equal(("admin", AuthenticationProtocol.SHA, "auth secret", PrivacyAlgorithm.AES, "privacy secret"),
                (loaded.AuthUserName, loaded.AuthenticationProtocol, loaded.AuthPassword, loaded.PrivacyAlgorithmType, loaded.PrivacyPassword));
            // The description names the user and both algorithms but no password.
            Assert.Equal("Send an SNMP Get request to host \"agent\" for OID \"1.3.6.1.2.1.1.3.0\", store the result in dataset \"uptime\", using SNMPv3, authenticate user \"admin\" with SHA, encrypt with AES",
                Host.Describe(typeof(GetActivity), loaded));
        }

        [Theory]
        [InlineData("set")]
        [InlineData("get")]
        [InlineData("get_next")]
        [InlineData("get_bulk")]
        [InlineData("walk")]
        public void BroadcastDelayIsDescribedInItsOwnUnit(string activity)
        {
            string password = Host.Context.Encrypt("secret");
            // With SNMPv3 and a user given, the broadcast delay is the last phrase, in minutes
            // rather than in the timeout's unit.
            string description = Run($"<AMSNMP ACTIVITY=\"{activity}\" HOST=\"agent\" NAME=\"1.3.6.1.2.1.1.3.0\" SNMPVERSION=\"snmpv3\" USERNAME=\"admin\" PASSWORD=\"{password}\" BROADCASTDELAY=\"5\" BROADCASTMEASURE=\"minutes\" />").Description;
            Assert.EndsWith(", broadcast delay 5 Minutes", description);
        }

        [Fact]
        public void ListsTheActivitiesInOrderAndTheDeclaredExceptions()
        {
            var lines = Host.List().ToList();
            // Activity lines are the ones holding "old tag"; their text before the first colon is
            // the Id, in ActivityOrder.
            Assert.Equal(new[] { "send_trap", "set", "get", "get_next", "get_bulk", "walk" },
                lines.Where(l => l.Contains("old tag")).Select(l => l.Trim().Split(':')[0]));
            Assert.Contains("  send_trap: Send Trap, old tag AMSNMPSENDTRAP (default)", lines);
            // Exception lines start with a digit once trimmed, and their text before the colon is
            // "number Name".
            var codes = lines.Where(l => char.IsDigit(l.Trim()[0])).Select(l => l.Trim().Split(':')[0]).ToList();
            Assert.Equal(12, codes.Count);
            Assert.Contains("20206 NoResponse", codes);
            Assert.Contains("20262 OIDToNumericError", codes);
            Assert.DoesNotContain("20217 IntergerValue", codes);
        }
    }
}
