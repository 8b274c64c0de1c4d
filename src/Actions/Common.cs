/*
 * Declares the option enums for the SNMP actions. Each member carries an EnumMarkup attribute that
 * ties it to a resource key in R, and an explicit number, so reordering members does not change
 * their values. SendTrapBinder keeps its choices in these types and compares them with its
 * Default_ constants.
 */
using AutoMate.Resources.Plugins.SNMP;

namespace AutoMate.Plugins.SNMP.Actions
{
    /// <summary>
    /// Unit for the trap time stamp. SendTrapBinder keeps it in TimeOutMeasure and does not write
    /// Seconds, its default.
    /// </summary>
    public enum Measure
    {
        [EnumMarkup(ResourceClass = typeof(R), Parameter = "milliseconds")]
        Milliseconds=0,
         [EnumMarkup(ResourceClass = typeof(R), Parameter = "seconds")]
        Seconds =1,
         [EnumMarkup(ResourceClass = typeof(R), Parameter = "minutes")]
        Minutes=2,
         [EnumMarkup(ResourceClass = typeof(R), Parameter = "hours")]
        Hours=3,
    }

    /// <summary>
    /// Data type of a trap variable. SendTrapBinder.Save writes each member's name through
    /// ToString, and Load matches those names case-insensitively, so renaming a member changes the
    /// stored text and needs a matching change in Load.
    /// </summary>
    public enum VariableSyntax
    {
        [EnumMarkup(ResourceClass = typeof(R), Parameter = "integer")]
        Integer = 0,
        [EnumMarkup(ResourceClass = typeof(R), Parameter = "octetstring")]
        OctetString = 1,
        [EnumMarkup(ResourceClass = typeof(R), Parameter = "objectid")]
        ObjectIdentificator = 2,
        [EnumMarkup(ResourceClass = typeof(R), Parameter = "null")]
        Null = 3,
        [EnumMarkup(ResourceClass = typeof(R), Parameter = "ipaddress")]
        IpAddress = 4,
        [EnumMarkup(ResourceClass = typeof(R), Parameter = "counter32")]
        Counter32 = 5,
        [EnumMarkup(ResourceClass = typeof(R), Parameter = "gauge")]
        Gauge32 = 6,
        [EnumMarkup(ResourceClass = typeof(R), Parameter = "timeticks")]
        TimeTicks = 7,
        [EnumMarkup(ResourceClass = typeof(R), Parameter = "opaque")]
        Opaque = 8,
        [EnumMarkup(ResourceClass = typeof(R), Parameter = "counter64")]
        Counter64 = 9,
        [EnumMarkup(ResourceClass = typeof(R), Parameter = "unsingnedinteger32")]
        UnsignedInteger = 10,
    }

    /// <summary>
    /// Only SNMPv3 makes SendTrapBinder.Save write the engine ID and credentials; SNMPv1 is the
    /// default.
    /// </summary>
    public enum VersionType
    {
        [EnumMarkup(ResourceClass = typeof(R), Parameter = "snmpv1")]
        SNMPv1 = 0,
        [EnumMarkup(ResourceClass = typeof(R), Parameter = "snmpv2c")]
        SNMPv2c = 1,
        [EnumMarkup(ResourceClass = typeof(R), Parameter = "snmpv3")]
        SNMPv3 = 2,
    }

    /// <summary>
    /// SendTrapBinder.Load picks MD5 or SHA by comparing the stored text with md5 or hmac-sha-96.
    /// </summary>
    public enum AuthenticationProtocol
    {
        [EnumMarkup(ResourceClass = typeof(R), Parameter = "do_not_authentication")]
        DonotAuthentication =0,
        [EnumMarkup(ResourceClass = typeof(R), Parameter = "md5")]
        MD5 = 1,
        [EnumMarkup(ResourceClass = typeof(R), Parameter = "hmac-sha-96")]
        SHA = 2,
    }
    /// <summary>
    /// Load picks DES, AES or DES3 from the texts des, aes and 3des, and falls back to DES when a
    /// privacy password exists but no algorithm is stored.
    /// </summary>
    public enum PrivacyAlgorithm
    {
        [EnumMarkup(ResourceClass = typeof(R), Parameter = "do_not_encrypt")]
        DonotEncrypt = 0,
        [EnumMarkup(ResourceClass = typeof(R), Parameter = "des")]
        DES = 1,
        [EnumMarkup(ResourceClass = typeof(R), Parameter = "aes")]
        AES = 2,
          [EnumMarkup(ResourceClass = typeof(R), Parameter = "3des")]
        DES3 =3,
    }
    /// <summary>
    /// Enterprise is the default, and Save stores the specific trap number only for Enterprise.
    /// </summary>
    public enum GenericType
    {
         [EnumMarkup(ResourceClass = typeof(R), Parameter = "enterprise_specific")]
        Enterprise = 0,
         [EnumMarkup(ResourceClass = typeof(R), Parameter = "coldstart")]
        ColdStart = 1,
         [EnumMarkup(ResourceClass = typeof(R), Parameter = "warmstart")]
        WarmStart = 2,
         [EnumMarkup(ResourceClass = typeof(R), Parameter = "linkdown")]
        LinkDown = 3,
        [EnumMarkup(ResourceClass = typeof(R), Parameter = "linkup")]
        LinkUp = 4,
        [EnumMarkup(ResourceClass = typeof(R), Parameter = "authenticationfailure")]
        AuthFailure = 5,
        [EnumMarkup(ResourceClass = typeof(R), Parameter = "egpneighborloss")]
        EGPNLoss = 6,
    }
}
