/*
 * Formats SNMP timeticks as readable durations and translates between numeric OIDs and symbolic
 * labels. GetStringDescription creates the MIB browser on demand and loads every .mib file from
 * the Windows system folder. It disposes the browser before returning, so each call loads the MIBs
 * again. Licence is passed to the browser's constructor.
 */
using System;
using nsoftware.IPWorksSSNMP;
using System.IO;

namespace AutoMate.Plugins.SNMP.Actions
{
    using Resources = AutoMate.Resources.Plugins.SNMP;

    public class SNMPAgent
    {
        #region Properties

        public  nsoftware.IPWorksSSNMP.Mibbrowser _MibBrowser { get; set; }

        #endregion

        #region Fields

        public String Licence = "YOUR_IPWORKS_RUNTIME_LICENSE"; 
        #endregion

        #region Public Methods

        /// <summary>
        /// time counts hundredths of a second and is multiplied by 10 to get milliseconds. For
        /// example, "12345" gives "0:2:3.450" and "8640123" gives "1 day(s), 0:0:1.230". The fields
        /// are not zero-padded. long.Parse throws on non-numeric input.
        /// </summary>
        public string GetTime(string time)
        {
            string result = string.Empty;
            long timetick = long.Parse(time);
            TimeSpan timesp = TimeSpan.FromMilliseconds(10 * timetick);
            if (timesp.Days == 0)
            {
                result = string.Format(@"{0}:{1}:{2}.{3:N0}", timesp.Hours, timesp.Minutes, timesp.Seconds, timesp.Milliseconds);
            }
            else
            {
                result = string.Format(@"{0:N0} day(s), {1}:{2}:{3}.{4:N0}", timesp.Days, timesp.Hours, timesp.Minutes, timesp.Seconds, timesp.Milliseconds);
            }
            return result;
        }

        /// <summary>
        /// oidName must be non-empty. If its first character is a digit, a numeric OID becomes a
        /// label; otherwise a name becomes a numeric OID. Lookup failures return the InvalidOID
        /// resource text, not an exception.
        /// </summary>
        public string GetStringDescription(String oidName)
        {
            string result = String.Empty;
            string OID = String.Empty;
            string filelocation = String.Empty;
            if (Environment.Is64BitOperatingSystem) filelocation = @"C:\Windows\SysWOW64\";
            else filelocation = @"C:\Windows\System32\";
            if (_MibBrowser == null)
            {
                _MibBrowser = new nsoftware.IPWorksSSNMP.Mibbrowser(Licence);
                _MibBrowser.ExactMatch = false;
                var mibs = new string[0];
                try
                {
                    mibs = Directory.GetFiles(filelocation, "*.mib");
                }
                catch (Exception ex)
                {
                    throw new ActivityException(SNMPError.OIDToNumericError, ex.Message);
                }
                foreach (var s in mibs)
                {
                    _MibBrowser.LoadMib(s);
                }
            }
            var oidPath = oidName.Substring(0, 1);
            double tst;
            var check = double.TryParse(oidPath, out tst);
            if (check)
            {
                // Selects longer and longer prefixes. A prefix that resolves gives its full label,
                // and one that fails appends its number to the previous result. So if "1.3" is L
                // but "1.3.99" does not resolve, the result is "L.99".
                var oidList = oidName.Split('.');
                foreach (var item in oidList)
                {
                    OID += item;
                    try
                    {
                        string temp = result;
                        _MibBrowser.SelectNode(OID);
                        result = _MibBrowser.NodeFullLabel;
                        if (String.IsNullOrEmpty(result))
                        {
                            result = temp + "." + item;
                        }

                    }
                    catch (Exception)
                    {
                        result = result + "." + item;
                    }
                    OID = OID + ".";
                }

            }
            if (!check)
            {
                try
                {
                    _MibBrowser.SelectNode(oidName);
                    result = _MibBrowser.NodeOid;
                }
                catch (Exception)
                {

                }

            }
            if (String.IsNullOrEmpty(result))
            {
                result = Resources.R.InvalidOID;
            }
            _MibBrowser.Dispose();
            _MibBrowser = null;
            return result;
        }

        #endregion

    }
}
