/*
 * Lists the SNMP error kinds, each pinned to an explicit numeric code rather than to its position.
 */
namespace AutoMate.Plugins.SNMP.Actions
{
    public enum SNMPError
    {
        SNMPNotSupported = 18999,
        NoResponse = 20206,
        ErrorSNMP = 20243,
        DatasetEmpty = 20131,
        InvalidIP = 20246,
        AcessDenied = 20247,
        ProtocolError = 20248,
        SocketError = 20249,
        NetworkError = 20250,
        ConnectionError = 20251,
        OIDToNumericError = 20262,
        QueryTimeOut = 20216,
        IntergerValue = 20217,
    }
}
