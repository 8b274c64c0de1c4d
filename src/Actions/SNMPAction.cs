/*
 * Registers the SNMP action with the host. The attributes supply its resources and make Send Trap
 * the default activity, DeclareExceptions lists the SNMP errors it can raise, and GetActivityOrder
 * fixes the order of its six activities. ContractString and ExpandString pack a list of strings
 * into one comma-delimited string and split it back, keeping %...% expressions and %% escapes
 * intact.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using nsoftware.IPWorksSSNMP;
using System.Text.RegularExpressions;

namespace AutoMate.Plugins.SNMP.Actions
{
    /// <summary>
    /// Title, description and keywords are looked up by resource name in the given resource class.
    /// </summary>
    [ActionMetadata(TitleResource = "ActionTitleSnmp",
        DescriptionResource = "ActionDescriptionSnmp1",
        HelpId = 1005200,
        KeywordsResource = "KeywordsSNMP",
        ResourceClass = typeof(Resources.Plugins.SNMP.R),
        LicenseId = "8A808E72-3398-4490-BAD8-B88F0160ED6B",
        LicenseNeeded = LicenseType.Volume)]
    [AutoMate.Plugins.Action(Tag = "amsnmp",
        DefaultActivity = typeof(Activities.SNMP.SendTrapActivity))]
    public class SNMPAction : ActionInfo
    {
        #region Constants

        #region ParameterName

        public const string PmItems = "VARBINDNAMES";
        public const string PmValues = "VARBINDVALUES";
        public const string PmSyntax = "VARBINDSYNTAXES";

        #endregion

        #region AttributeName

        public const string PAuthPassword = "PASSWORD";
        public const string PPrivacyPassword = "PRIVACYPASSWORD";

        #endregion

        #endregion



        #region Public Methods



        public override string CryptPassphrase
        {
            get
            {
                return string.Empty;
            }
        }



        /// <summary>
        /// Joins the items with single commas after doubling every comma outside a %...%
        /// expression, so ExpandString can tell separators from literal commas. Example: ["a,b",
        /// "%x,y%"] gives "a,,b,%x,y%". An empty array gives an empty string.
        /// </summary>
        public static string ContractString(string[] strings)
        {
            var result = new List<String>();
            foreach (var s in strings)
            {
                // An escaped %% is hidden as NUL so it cannot start or end a %...% match, and it
                // is restored once the item is rebuilt.
                String d = s.Replace("%%", "\0");
                var matches = Regex.Matches(d, "%[^%]*%", RegexOptions.IgnoreCase);
                int lastIndex = 0;
                List<String> tokens = new List<String>();
                foreach (Match match in matches)
                {
                    String text = d.Substring(lastIndex, match.Index - lastIndex);
                    tokens.Add(text.Replace(",", ",,"));
                    tokens.Add(match.Value);
                    lastIndex = match.Index + match.Length;
                }
                // Text after the last match, or the whole item when there is none, still needs its
                // commas doubled.
                if (lastIndex < d.Length)
                {
                    String text = d.Substring(lastIndex);
                    tokens.Add(text.Replace(",", ",,"));
                }
                result.Add(String.Concat(tokens).Replace("\0", "%%"));
            }
            return String.Join(",", result);
        }

        /// <summary>
        /// Reverses ContractString. Trace for "a,,b,%x,y%": the text before the match becomes
        /// "a\0b," and the match stays whole. Splitting that text gives "a,b" and opens a new empty
        /// item, and the match is then appended to it, giving ["a,b", "%x,y%"].
        /// </summary>
        public static string[] ExpandString(string delimited)
        {
            // Null, empty or whitespace-only input yields no items at all, not one empty item.
            if (String.IsNullOrWhiteSpace(delimited)) return new String[0];

            String d = delimited.Replace("%%", "\0");
            var matches = Regex.Matches(d, "%[^%]*%", RegexOptions.IgnoreCase);
            int lastIndex = 0;
            var tokens = new List<String>();
            foreach (Match match in matches)
            {
                String text = d.Substring(lastIndex, match.Index - lastIndex);
                // %% is restored before ",," is hidden as NUL, so any NUL left in a text token
                // marks only a literal comma.
                tokens.Add(text.Replace("\0", "%%").Replace(",,", "\0"));
                tokens.Add(match.Value.Replace("\0", "%%"));
                lastIndex = match.Index + match.Length;
            }
            if (lastIndex < d.Length)
            {
                String text = d.Substring(lastIndex);
                tokens.Add(text.Replace("\0", "%%").Replace(",,", "\0"));
            }
            var result = new List<String>();
            result.Add("");
            foreach (var t in tokens)
            {
                // A token starting with a single % is an expression and is appended whole, so its
                // commas never split. A text token starting with %% fails this test and is split.
                if (Regex.IsMatch(t, @"^%(?!%)")) result[result.Count - 1] += t;
                else
                {
                    var plist = t.Split(',');
                    result[result.Count - 1] += plist[0].Replace("\0", ",");
                    for (int i = 1; i < plist.Length; i++) result.Add(plist[i].Replace("\0", ","));
                }
            }
            return result.ToArray();
        }
        #endregion



        #region PublicMethod

        /// <summary>
        /// Adds each SNMP error code with its resource message after the base class's exceptions.
        /// </summary>
        public override void DeclareExceptions(IList<AutoMateException> exceptions)
        {
            base.DeclareExceptions(exceptions);

            exceptions.Add(new ActivityException(SNMPError.SNMPNotSupported, Resources.Plugins.SNMP.R.SNMPNotSupported));
            exceptions.Add(new ActivityException(SNMPError.NoResponse, Resources.Plugins.SNMP.R.NoResponse));
            exceptions.Add(new ActivityException(SNMPError.ErrorSNMP, Resources.Plugins.SNMP.R.ErrorSNMP));
            exceptions.Add(new ActivityException(SNMPError.DatasetEmpty, Resources.Plugins.SNMP.R.DatasetEmpty));
            exceptions.Add(new ActivityException(SNMPError.InvalidIP, Resources.Plugins.SNMP.R.InvalidIP));
            exceptions.Add(new ActivityException(SNMPError.AcessDenied, Resources.Plugins.SNMP.R.AcessDenied));
            exceptions.Add(new ActivityException(SNMPError.ProtocolError, Resources.Plugins.SNMP.R.ProtocolError));
            exceptions.Add(new ActivityException(SNMPError.SocketError, Resources.Plugins.SNMP.R.SocketError));
            exceptions.Add(new ActivityException(SNMPError.NetworkError, Resources.Plugins.SNMP.R.NetworkError));
            exceptions.Add(new ActivityException(SNMPError.ConnectionError, Resources.Plugins.SNMP.R.ConnectionError));
            exceptions.Add(new ActivityException(SNMPError.OIDToNumericError, Resources.Plugins.SNMP.R.OIDToNumericError));
            exceptions.Add(new ActivityException(SNMPError.QueryTimeOut, Resources.Plugins.SNMP.R.QueryTimeOut));
        }

        /// <summary>
        /// Starts with SendTrapActivity, the same type the action attribute names as its default.
        /// </summary>
        protected override Type[] GetActivityOrder()
        {
            return new Type[]
            {
                typeof(Activities.SNMP.SendTrapActivity),
                typeof(Activities.SNMP.SetActivity),
                typeof(Activities.SNMP.GetActivity),
                typeof(Activities.SNMP.GetNextActivity),
                typeof(Activities.SNMP.GetBulkActivity),
                typeof(Activities.SNMP.WalkActivity)
            };
        }

        #endregion
    }
}
