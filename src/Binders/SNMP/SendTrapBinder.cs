/*
 * Holds the settings of a send-trap action as bindable properties and moves them to and from an
 * AmlParam. Load reads each key with a fallback, decrypts the SNMPv3 passwords through the context
 * and rebuilds ParamBinder from three comma lists of names, values and syntaxes. Save writes most
 * values only when they differ from those same fallbacks, and it encrypts the passwords again.
 * Every setter raises a change notification through the base class. The R-prefixed properties
 * check or parse the raw strings and throw when a required value is missing or is not a number.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Aml.Engine;
using AutoMate.Plugins.SNMP.Actions;

namespace AutoMate.Plugins.SNMP.Binders.SNMP
{
    public class SendTrapBinder : GenericBinder, IMultiObjectBinder
    {
        #region Constant

        /// <summary>
        /// Parameter keys of the stored action. Load and Save must use the same names, and the
        /// R-properties pass them as exception messages.
        /// </summary>
        private const string PIPAddress = "HOST";
        private const string PVarName = "ENTERPRISE";
        private const string PCommunity = "COMMUNITY";
        private const string PTrapSpecificNo = "SPECIFICTYPE";
        private const string PGenericType = "GENERICTYPE";
        /// <summary>
        /// The Default_ constants are what Save compares against to skip writing a value, and they
        /// match the fallbacks Load passes to GetEnum, so a value that is not written reads back
        /// the same.
        /// </summary>
        public const GenericType Default_GenericType = GenericType.Enterprise;
        private const string PTimeOut = "TIMESTAMP";
        private const string PTimeOutMeasure = "TIMESTAMPMEASURE";
        public const Measure Default_TimeOut = Measure.Seconds;
        private const string PRemortPort = "REMOTEPORT";
        private const string PVersionType = "SNMPVERSION";
        public const VersionType Default_Version = VersionType.SNMPv1;
        private const string PAuthenticationProtocol = "AUTHENTICATIONPROTOCOL";
        public const AuthenticationProtocol Default_AuthProtocol = AuthenticationProtocol.DonotAuthentication;
        private const string PEngineID = "AGENTID";
        private const string PAuthUserName = "USERNAME";
        private const string PPrivacyAlgorithmType = "ENCRYPTIONALGORITHM";
        public const PrivacyAlgorithm Default_PrivacyAlgorithm = PrivacyAlgorithm.DonotEncrypt;

        #endregion

        #region Fields

        private string _IPAddress;
        private string _VarName;
        private string _VarNameDescription;
        private string _Community;
        private GenericType _GenericType;
        private string _TrapSpecificNo;
        /// <summary>
        /// True when the stored parameters contain a TIMESTAMP key; Save writes the time stamp and
        /// its unit only while this is set.
        /// </summary>
        private bool _CutomTimeStamp;
        private string _TimeStamp;
        private Measure _TimeOutMeasure;
        private string _RemortPort;
        private VersionType _VersionType;
        private string _EngineID;
        private AuthenticationProtocol _AuthenticationProtocol;
        private string _AuthUserName;
        private string _AuthPassword;
        private PrivacyAlgorithm _PrivacyAlgorithmType;
        private string _PrivacyPassword;

        #endregion

        /// <summary>
        /// ParamBinder is created once here; Load clears and refills this same instance, so
        /// anything bound to the collection sees the new rows.
        /// </summary>
        public SendTrapBinder()
        {
            ParamBinder = new ObservableCollection<ParametersBinder>();
        }

        /// <summary>
        /// Each setter stores the value and raises a change notification named by a string literal,
        /// so renaming a property needs the literal changed too.
        /// </summary>
        public string IPAddress
        {
            get { return _IPAddress; }
            set
            {
                _IPAddress = value;
                base.RaisePropertyChanged("IPAddress");
            }
        }

        public string VarName
        {
            get { return _VarName; }
            set
            {
                _VarName = value;
                base.RaisePropertyChanged("VarName");
            }
        }

        public string VarNameDescription
        {
            get { return _VarNameDescription; }
            set
            {
                _VarNameDescription = value;
                base.RaisePropertyChanged("VarNameDescription");
            }
        }

        public string Community
        {
            get { return _Community; }
            set
            {
                _Community = value;
                base.RaisePropertyChanged("Community");
            }
        }

        public GenericType GenericType
        {
            get { return _GenericType; }
            set
            {
                _GenericType = value;
                base.RaisePropertyChanged("GenericType");
            }
        }

        public string TrapSpecificNo
        {
            get { return _TrapSpecificNo; }
            set
            {
                _TrapSpecificNo = value;
                base.RaisePropertyChanged("TrapSpecificNo");
            }
        }

        public bool CutomTimeStamp
        {
            get { return _CutomTimeStamp; }
            set
            {
                _CutomTimeStamp = value;
                base.RaisePropertyChanged("CutomTimeStamp");
            }
        }

        public string TimeStamp
        {
            get { return _TimeStamp; }
            set
            {
                _TimeStamp = value;
                base.RaisePropertyChanged("TimeStamp");
            }
        }

        public Measure TimeOutMeasure
        {
            get { return _TimeOutMeasure; }
            set
            {
                _TimeOutMeasure = value;
                base.RaisePropertyChanged("TimeOutMeasure");
            }
        }

        public string RemortPort
        {
            get { return _RemortPort; }
            set
            {
                _RemortPort = value;
                base.RaisePropertyChanged("RemortPort");
            }
        }

        public VersionType VersionType
        {
            get { return _VersionType; }
            set
            {
                _VersionType = value;
                base.RaisePropertyChanged("VersionType");
            }
        }

        public string EngineID
        {
            get { return _EngineID; }
            set
            {
                _EngineID = value;
                base.RaisePropertyChanged("EngineID");
            }
        }

        public AuthenticationProtocol AuthenticationProtocol
        {
            get { return _AuthenticationProtocol; }
            set
            {
                _AuthenticationProtocol = value;
                base.RaisePropertyChanged("AuthenticationProtocol");
            }
        }

        public string AuthUserName
        {
            get { return _AuthUserName; }
            set
            {
                _AuthUserName = value;
                base.RaisePropertyChanged("AuthUserName");
            }
        }

        public string AuthPassword
        {
            get { return _AuthPassword; }
            set
            {
                _AuthPassword = value;
                base.RaisePropertyChanged("AuthPassword");
            }
        }

        public PrivacyAlgorithm PrivacyAlgorithmType
        {
            get { return _PrivacyAlgorithmType; }
            set
            {
                _PrivacyAlgorithmType = value;
                base.RaisePropertyChanged("PrivacyAlgorithmType");
            }
        }

        public string PrivacyPassword
        {
            get { return _PrivacyPassword; }
            set
            {
                _PrivacyPassword = value;
                base.RaisePropertyChanged("PrivacyPassword");
            }
        }

        private ObservableCollection<ParametersBinder> paramBinder;

        /// <summary>
        /// The private setter keeps the collection instance fixed after construction; callers
        /// change rows, not the collection.
        /// </summary>
        public ObservableCollection<ParametersBinder> ParamBinder
        {
            get { return paramBinder; }
            private set { paramBinder = value; }
        }

        /// <summary>
        /// Returns IPAddress, or throws MissingRequiredParameterException naming the HOST key when
        /// it is null or empty.
        /// </summary>
        public string RIPAddress
        {
            get
            {
                if (String.IsNullOrEmpty(IPAddress)) throw new MissingRequiredParameterException(PIPAddress);
                return IPAddress;
            }
        }

        public string RVarName
        {
            get
            {
                if (String.IsNullOrEmpty(VarName)) throw new MissingRequiredParameterException(PVarName);
                return VarName;
            }
        }

        /// <summary>
        /// Parses RemortPort as an int. A non-numeric, empty or null value throws FormatException
        /// whose message is the REMOTEPORT key; the default text 162 yields 162.
        /// </summary>
        public int RRemortPort
        {
            get
            {
                int remortPort;
                if (!int.TryParse(RemortPort, out remortPort))
                    throw new FormatException(PRemortPort);
                return remortPort;
            }
        }

        /// <summary>
        /// Parses TimeStamp the same way and names the TIMESTAMP key on failure. The unit in
        /// TimeOutMeasure is not applied here.
        /// </summary>
        public int RTimeStamp
        {
            get
            {
                int timeStamp;
                if (!int.TryParse(TimeStamp, out timeStamp))
                    throw new FormatException(PTimeOut);
                return timeStamp;
            }
        }

        /// <summary>
        /// The base state loads first, then each key is read with the fallback that Save treats as
        /// the default.
        /// </summary>
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            IPAddress = p.GetString(PIPAddress);
            VarName = p.GetString(PVarName);
            Community = p.GetString(PCommunity, "public");
            GenericType = p.GetEnum(PGenericType, GenericType.Enterprise);
            TrapSpecificNo = p.GetString(PTrapSpecificNo, "0");
            TimeStamp = p.GetString(PTimeOut, "0");
            // The assignment inside the condition both records whether TIMESTAMP exists and
            // controls whether its unit is read. When the key is absent, TimeOutMeasure keeps its
            // previous value and TimeStamp stays at the fallback 0.
            if (CutomTimeStamp = p.Has(PTimeOut))
            {
                TimeStamp = p.GetString(PTimeOut, "0");
                TimeOutMeasure = p.GetEnum(PTimeOutMeasure, Measure.Seconds);
            }
            RemortPort = p.GetString(PRemortPort, "162");
            VersionType = p.GetEnum(PVersionType, VersionType.SNMPv1);
            EngineID = p.GetString(PEngineID, "AutoMateTrapSender");
            AuthUserName = p.GetString(PAuthUserName);


            // Credentials are read only when a user name is stored. Passwords are stored encrypted
            // and are decrypted through the context.
            if (!String.IsNullOrEmpty(AuthUserName))
            {
                var authPassword = p.GetString(SNMPAction.PAuthPassword);
                if (!String.IsNullOrEmpty(authPassword))
                {
                    AuthPassword = context.Decrypt(authPassword);

                    // With a password but no protocol key, the protocol falls back to MD5. A
                    // stored text other than md5 or hmac-sha-96 (in any case) leaves the protocol
                    // as it was before this call.
                    if (!p.Has(PAuthenticationProtocol))
                    {
                        AuthenticationProtocol = AuthenticationProtocol.MD5;
                    }
                    if (p.Has(PAuthenticationProtocol))
                    {
                        if ((p.GetString(PAuthenticationProtocol)).Equals("md5", StringComparison.InvariantCultureIgnoreCase))
                        {
                            AuthenticationProtocol = AuthenticationProtocol.MD5;
                        }
                        if ((p.GetString(PAuthenticationProtocol)).Equals("hmac-sha-96", StringComparison.InvariantCultureIgnoreCase))
                        {
                            AuthenticationProtocol = AuthenticationProtocol.SHA;
                        }
                    }

                }

                var privacyPassword = p.GetString(SNMPAction.PPrivacyPassword);
                if (!String.IsNullOrEmpty(privacyPassword))
                {
                    PrivacyPassword = context.Decrypt(privacyPassword);

                    // Privacy follows the same pattern: DES when no algorithm key is stored,
                    // otherwise des, aes or 3des matched case-insensitively.
                    if (!p.Has(PPrivacyAlgorithmType))
                    {
                        PrivacyAlgorithmType = PrivacyAlgorithm.DES;
                    }
                    if (p.Has(PPrivacyAlgorithmType))
                    {
                        if ((p.GetString(PPrivacyAlgorithmType)).Equals("des", StringComparison.InvariantCultureIgnoreCase))
                        {
                            PrivacyAlgorithmType = PrivacyAlgorithm.DES;
                        }
                        if ((p.GetString(PPrivacyAlgorithmType)).Equals("aes", StringComparison.InvariantCultureIgnoreCase))
                        {
                            PrivacyAlgorithmType = PrivacyAlgorithm.AES;
                        }
                        if ((p.GetString(PPrivacyAlgorithmType)).Equals("3des", StringComparison.InvariantCultureIgnoreCase))
                        {
                            PrivacyAlgorithmType = PrivacyAlgorithm.DES3;
                        }


                    }

                }

                // Without a privacy password, encryption is switched off only when the algorithm
                // text is also empty; a stored algorithm name leaves PrivacyAlgorithmType
                // unchanged.
                if (String.IsNullOrEmpty(privacyPassword))
                {
                    if (String.IsNullOrEmpty(p.GetString(PPrivacyAlgorithmType)))
                    {
                        PrivacyAlgorithmType = PrivacyAlgorithm.DonotEncrypt;
                    }

                }

            }
            // No user name means no authentication, whatever protocol was set before.
            if (String.IsNullOrEmpty(AuthUserName))
            {
                AuthenticationProtocol = AuthenticationProtocol.DonotAuthentication;
            }



            // Rows are rebuilt from three parallel comma lists written by Save. The number of
            // names sets the row count, and a shorter value list leaves VariableValues unset on
            // the trailing rows. An empty string splits into one empty element, so it still yields
            // one row.
            ParamBinder.Clear();
            var key = new List<string>(SplitDelimited(p.GetString(SNMPAction.PmItems)));
            var value = new List<string>(SplitDelimited(p.GetString(SNMPAction.PmValues)));
            var dataType = new List<string>(SplitDelimited(p.GetString(SNMPAction.PmSyntax)));
            var count = key.Count;

            for (int i = 0; i < count; i++)
            {
                ParametersBinder Param = new ParametersBinder();
                if (i < key.Count)
                {
                    // Save writes an empty text as two double-quote characters, so that token is
                    // turned back into an empty string here.
                    Param.VariableNames = String.Equals(key[i], "\"\"") ? String.Empty : key[i];
                }

                if (i < value.Count)
                {
                    Param.VariableValues = String.Equals(value[i], "\"\"") ? String.Empty : value[i];
                }
                ParamBinder.Add(Param);
            }
            // Syntax texts are applied by position, so the n-th text goes to the n-th row. Each
            // text is compared case-insensitively with an enum member name as written by Save; for
            // example, Gauge32 gives VariableSyntax.Gauge32. A text that matches no name leaves
            // the row's syntax unchanged.
            var selectIndex = 0;
            foreach (var datatypes in dataType)
            {
                if (datatypes.Equals("integer", StringComparison.InvariantCultureIgnoreCase))
                {
                    ParamBinder[selectIndex].Syntax = VariableSyntax.Integer;
                }

                if (datatypes.Equals("OctetString", StringComparison.InvariantCultureIgnoreCase))
                {
                    ParamBinder[selectIndex].Syntax = VariableSyntax.OctetString;
                }
                if (datatypes.Equals("Counter32", StringComparison.InvariantCultureIgnoreCase))
                {
                    ParamBinder[selectIndex].Syntax = VariableSyntax.Counter32;
                }

                if (datatypes.Equals("Counter64", StringComparison.InvariantCultureIgnoreCase))
                {
                    ParamBinder[selectIndex].Syntax = VariableSyntax.Counter64;
                }

                if (datatypes.Equals("Gauge32", StringComparison.InvariantCultureIgnoreCase))
                {
                    ParamBinder[selectIndex].Syntax = VariableSyntax.Gauge32;
                }

                if (datatypes.Equals("IpAddress", StringComparison.InvariantCultureIgnoreCase))
                {
                    ParamBinder[selectIndex].Syntax = VariableSyntax.IpAddress;
                }

                if (datatypes.Equals("Null", StringComparison.InvariantCultureIgnoreCase))
                {
                    ParamBinder[selectIndex].Syntax = VariableSyntax.Null;
                }

                if (datatypes.Equals("ObjectIdentificator", StringComparison.InvariantCultureIgnoreCase))
                {
                    ParamBinder[selectIndex].Syntax = VariableSyntax.ObjectIdentificator;
                }

                if (datatypes.Equals("TimeTicks", StringComparison.InvariantCultureIgnoreCase))
                {
                    ParamBinder[selectIndex].Syntax = VariableSyntax.TimeTicks;
                }

                if (datatypes.Equals("Opaque", StringComparison.InvariantCultureIgnoreCase))
                {
                    ParamBinder[selectIndex].Syntax = VariableSyntax.Opaque;
                }


                if (datatypes.Equals("UnsignedInteger", StringComparison.InvariantCultureIgnoreCase))
                {
                    ParamBinder[selectIndex].Syntax = VariableSyntax.UnsignedInteger;
                }

                selectIndex++;
            }

        }

        /// <summary>
        /// Writes the base state, then HOST, ENTERPRISE and COMMUNITY unconditionally. The other
        /// keys are written only when they differ from the fallbacks Load uses, so a round trip
        /// restores the same values without storing them.
        /// </summary>
        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            p.Set(PIPAddress, IPAddress);
            p.Set(PVarName, VarName);
            p.Set(PCommunity, Community);
            if (GenericType != Default_GenericType)
                p.Set(PGenericType, GenericType);
            // The specific trap number is written only for enterprise-specific traps, and it is
            // skipped when it equals the default 0.
            if (GenericType == GenericType.Enterprise)
            {
                if (!TrapSpecificNo.Equals("0"))
                {
                    p.Set(PTrapSpecificNo, TrapSpecificNo);
                }
            }
            // Time stamp and unit are stored only for a custom time stamp, and a value of 0 is not
            // written. Because Load sets CutomTimeStamp from the presence of TIMESTAMP, a saved 0
            // reloads as no custom time stamp.
            if (CutomTimeStamp)
            {
                if (!TimeStamp.Equals("0"))
                {
                    p.Set(PTimeOut, TimeStamp);
                }
                if (TimeOutMeasure != Default_TimeOut)
                    p.Set(PTimeOutMeasure, TimeOutMeasure);
            }
            if (!RemortPort.Equals("162"))
            {
                p.Set(PRemortPort, RemortPort);
            }
            if (VersionType != Default_Version)
                p.Set(PVersionType, VersionType);
            // Engine ID and credentials are written only for SNMPv3. The user name and auth
            // password are stored only when a protocol is chosen, and the privacy settings are
            // stored only inside that branch, so encryption without authentication is not saved.
            // Passwords pass through context.Encrypt, matching the Decrypt in Load.
            if (VersionType == VersionType.SNMPv3)
            {
                if (!EngineID.Equals("AutoMateTrapSender"))
                {
                    p.Set(PEngineID, EngineID);
                }
                if (AuthenticationProtocol != Default_AuthProtocol)
                    p.Set(PAuthenticationProtocol, AuthenticationProtocol);
                if (AuthenticationProtocol != Default_AuthProtocol)
                {
                    p.Set(PAuthUserName, AuthUserName);
                    if (AuthenticationProtocol != Default_AuthProtocol)
                    {
                        if (!String.IsNullOrEmpty(AuthPassword))
                            p.Set(SNMPAction.PAuthPassword, context.Encrypt(AuthPassword));
                    }
                    if (PrivacyAlgorithmType != Default_PrivacyAlgorithm)
                        p.Set(PPrivacyAlgorithmType, PrivacyAlgorithmType);
                    if (PrivacyAlgorithmType != Default_PrivacyAlgorithm)
                    {
                        if (!String.IsNullOrEmpty(PrivacyPassword))
                            p.Set(SNMPAction.PPrivacyPassword, context.Encrypt(PrivacyPassword));
                    }
                }
            }

            // Each row adds one entry to three parallel lists, where empty texts become two double
            // quotes and commas are doubled, the inverse of SplitDelimited. For example, names a,b
            // and an empty name give the text a,,b,"".
            var key = new List<string>();
            var value = new List<string>();
            var syntax = new List<string>();
            foreach (ParametersBinder param in ParamBinder)
            {
                key.Add(String.IsNullOrEmpty(param.VariableNames) ? "\"\"" : param.VariableNames.Replace(",", ",,"));
                value.Add(String.IsNullOrEmpty(param.VariableValues) ? "\"\"" : param.VariableValues.Replace(",", ",,"));
                // ToString gives the member name, such as ObjectIdentificator, which is the text
                // Load matches.
                syntax.Add(String.IsNullOrEmpty(param.Syntax.ToString()) ? "\"\"" : param.Syntax.ToString().Replace(",", ",,"));

                p.Set(SNMPAction.PmItems, String.Join(",", key));
                p.Set(SNMPAction.PmValues, String.Join(",", value));
                p.Set(SNMPAction.PmSyntax, String.Join(",", syntax));
            }  
        }

        #region Helper

        /// <summary>
        /// Returns the largest argument, starting from -1, so a call with no arguments, or with all
        /// arguments at or below -1, yields -1.
        /// </summary>
        protected static int Max(params int[] numbers)
        {
            int max = -1;
            foreach (int n in numbers)
                if (n > max) max = n;
            return max;
        }

        /// <summary>
        /// Splits on single commas and keeps doubled commas as literal ones: each pair becomes a
        /// null character, the text is split, and the null characters turn back into commas. For
        /// example, a,,b,c gives a,b and c. Null input gives no items, and an empty string gives
        /// one empty item.
        /// </summary>
        protected static IEnumerable<string> SplitDelimited(string csv)
        {
            if (csv == null) return new string[0];
            csv = csv.Replace(",,", "\0");
            var list = new List<string>(csv.Split(','));
            return list.Select(s => s.Replace("\0", ","));
        }

        #endregion
    }
}
