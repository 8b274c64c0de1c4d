/*
 * Holds the settings of an SNMP GetNext action as properties that raise change notifications,
 * reads them from and writes them to an AmlParam, and offers checked views of the values that must
 * be present or numeric. Load fills the properties from the parameter keys held in the P
 * constants, supplying defaults such as port 161, timeout 30 and broadcast delay 3, and decrypts
 * stored passwords through the context. Save writes the same keys back but leaves out values equal
 * to those defaults, and writes SNMPv3 credentials only when an authentication protocol is chosen,
 * encrypting the passwords through the context. The R-prefixed properties are meant to be read
 * after Load and throw when a required value is empty or a number does not parse.
 */
using System;

using Aml.Engine;
using AutoMate.Plugins.SNMP.Actions;

using nsoftware.IPWorksSSNMP;

namespace AutoMate.Plugins.SNMP.Binders.SNMP
{
    /// <summary>
    /// Binder for the GetNext action: every setter stores the value and then raises a change
    /// notification carrying the property's own name, so a binding that listens for that name sees
    /// each assignment, including the ones Load makes.
    /// </summary>
    public class GetNextBinder : GenericBinder
    {
        #region Properties.

        //IP Address to receive the its vale for the default port 161.
        private const string PIPAddress = "HOST";
        /// <summary>
        /// Kept as text so the user can type anything; RIPAddress is the read that rejects an empty
        /// value.
        /// </summary>
        private string _IPAddress;
        public string IPAddress
        {
            get { return _IPAddress; }
            set
            {
                _IPAddress = value;
                RaisePropertyChanged("IPAddress");
            }
        }

        // Variable id description information to send to get its value at remote device.
        private const string PVarName = "NAME";
        private string _VarName;
        public string VarName
        {
            get { return _VarName; }
            set
            {
                _VarName = value;
                RaisePropertyChanged("VarName");
            }
        }

        private string _VarNameDescription;
        public string VarNameDescription
        {
            get { return _VarNameDescription; }
            set
            {
                _VarNameDescription = value;
                RaisePropertyChanged("VarNameDescription");
            }
        }

        //This is the community named. The default value is Public, and called as READ-ONLY.
        private const string PCommunity = "COMMUNITY";
        private string _Community;
        public string Community
        {
            get { return _Community; }
            set
            {
                _Community = value;
                RaisePropertyChanged("Community");
            }
        }

        //This dataset to save a result of SNMP reponse from host agents to target variable in the dataset.
        private const string PDataset = "RESULTDATASET";
        private string _Dataset;
        public string Dataset
        {
            get { return _Dataset; }
            set
            {
                _Dataset = value;
                RaisePropertyChanged("Dataset");
            }
        }

        //Time out request to quit.
        private const string PTimeOut = "TIMEOUT";
        private string _TimeOutAfter;
        public string TimeOutAfter
        {
            get { return _TimeOutAfter; }
            set
            {
                _TimeOutAfter = value;
                RaisePropertyChanged("TimeOutAfter");
            }
        }

        //Multipicast request,Interval of times to wait a delay from a SEND requaest, unit of second.
        private const string PBroadCastDelay = "BROADCASTDELAY";
        private string _BroadCastDelay;
        public string BroadCastDelay
        {
            get { return _BroadCastDelay; }
            set
            {
                _BroadCastDelay = value;
                RaisePropertyChanged("BroadCastDelay");
            }
        }

        //User selection values to send a SNMP request as its time out action.
        private const string PTimeOutMeasure = "TIMEOUTMEASURE";
        /// <summary>
        /// Default_TimeOut, Default_Broadcast and Default_Discovery all equal Measure.Seconds,
        /// which is also the value Save compares against when it decides to leave a measure out.
        /// </summary>
        public const Measure Default_TimeOut = Measure.Seconds;
        private Measure _TimeOutMeasure;
        public Measure TimeOutMeasure
        {
            get { return _TimeOutMeasure; }
            set
            {
                _TimeOutMeasure = value;
                RaisePropertyChanged("TimeOutMeasure");
            }
        }

        //User selection values to send a SNMP request as its broadcast delay unit.
        private const string PBroadcastMeasure = "BROADCASTMEASURE";
        public const Measure Default_Broadcast = Measure.Seconds;
        private Measure _BroadcastMeasure;
        public Measure BroadcastMeasure
        {
            get { return _BroadcastMeasure; }
            set
            {
                _BroadcastMeasure = value;
                RaisePropertyChanged("BroadcastMeasure");
            }
        }

        //User selection values to send a SNMP request as SNMP version v1, v2, v3
        private const string PVersionType = "SNMPVERSION";
        public const VersionType Default_Version = VersionType.SNMPv1;
        private VersionType _VersionType;
        public VersionType VersionType
        {
            get { return _VersionType; }
            set
            {
                _VersionType = value;
                RaisePropertyChanged("VersionType");
            }
        }

        //String value to send a SNMP request as its remote port.
        private const string PRemortPort = "REMOTEPORT";
        /// <summary>
        /// Held as a string and parsed only when RRemortPort is read, so an entry that is not a
        /// number is kept until a run asks for the port.
        /// </summary>
        private string _RemortPort;
        public string RemortPort
        {
            get { return _RemortPort; }
            set
            {
                _RemortPort = value;
                RaisePropertyChanged("RemortPort");
            }
        }

        //User selection values to send a SNMP request as its authentication protocol(MD5 or HMAC-SHA-96)
        private const string PAuthenticationProtocol = "AUTHENTICATIONPROTOCOL";
        /// <summary>
        /// DonotAuthentication is both this default and the value Load assigns when no user name is
        /// stored; in Save it decides whether any SNMPv3 credential is written.
        /// </summary>
        public const AuthenticationProtocol Default_AuthProtocol = AuthenticationProtocol.DonotAuthentication;
        private AuthenticationProtocol _AuthenticationProtocol;
        public AuthenticationProtocol AuthenticationProtocol
        {
            get { return _AuthenticationProtocol; }
            set
            {
                _AuthenticationProtocol = value;
                RaisePropertyChanged("AuthenticationProtocol");
            }
        }

        //User selection values to send a SNMP request as its disabvery time out action.
        private const string PDiscoveryTimeout = "DISCOVERYTIMEOUT";
        private const string PDiscoveryMeasure = "DISCOVERYTIMEOUTMEASURE";
        public const Measure Default_Discovery = Measure.Seconds;
        /// <summary>
        /// Parsed by RDiscoveryTimeout and measured in DiscoveryMeasure, the same way TimeOutAfter
        /// pairs with TimeOutMeasure.
        /// </summary>
        private string _DiscoveryTimeout;
        public string DiscoveryTimeout
        {
            get { return _DiscoveryTimeout; }
            set
            {
                _DiscoveryTimeout = value;
                RaisePropertyChanged("DiscoveryTimeout");
            }
        }

        private Measure _DiscoveryMeasure;
        public Measure DiscoveryMeasure
        {
            get { return _DiscoveryMeasure; }
            set
            {
                _DiscoveryMeasure = value;
                RaisePropertyChanged("DiscoveryMeasure");
            }
        }

        //String value to authenication protocol as MD5 or HMAC protocol, as its user name
        private const string PAuthUserName = "USERNAME";
        private string _AuthUserName;
        public string AuthUserName
        {
            get { return _AuthUserName; }
            set
            {
                _AuthUserName = value;
                RaisePropertyChanged("AuthUserName");
            }
        }

        //String value to authenication protocol as MD5 or HMAC protocol, as its password(Auth/private) of LOCALIZED KEY
        private string _AuthPassword;
        /// <summary>
        /// Has no key constant of its own; Load and Save both use SNMPAction.PAuthPassword, and the
        /// stored form is the context-encrypted text, not the plain password.
        /// </summary>
        public string AuthPassword
        {
            get { return _AuthPassword; }
            set
            {
                _AuthPassword = value;
                RaisePropertyChanged("AuthPassword");
            }
        }

        //User selection values to send a SNMP request as its privacy encrypty value is DES, AES, 3DES, etc..
        private const string PPrivacyAlgorithmType = "ENCRYPTIONALGORITHM";
        public const PrivacyAlgorithm Default_PrivacyAlgorithm = PrivacyAlgorithm.DonotEncrypt;
        private PrivacyAlgorithm _PrivacyAlgorithmType;
        public PrivacyAlgorithm PrivacyAlgorithmType
        {
            get { return _PrivacyAlgorithmType; }
            set
            {
                _PrivacyAlgorithmType = value;
                RaisePropertyChanged("PrivacyAlgorithmType");
            }
        }

        //String value to encryt protocol.
        private const string PPrivacyPassword = "PRIVACYPASSWORD";
        private string _PrivacyPassword;
        public string PrivacyPassword
        {
            get { return _PrivacyPassword; }
            set
            {
                _PrivacyPassword = value;
                RaisePropertyChanged("PrivacyPassword");
            }
        }

        //These values to string nonational oid values and timetics values for legacy.
        private const string PTimetickValues = "TIMETICKSTRINGNOTATION";
        /// <summary>
        /// Both constants name the same key, so the "NO" that Save writes under the Save constant
        /// is the value Load reads back.
        /// </summary>
        private const string PTimetickValuesSave = "TIMETICKSTRINGNOTATION";
        private bool _TimetickValues;
        public bool TimetickValues
        {
            get { return _TimetickValues; }
            set
            {
                _TimetickValues = value;
                RaisePropertyChanged("TimetickValues");
            }
        }

        private const string PStringNotationOID = "OIDSTRINGNOTATION";
        /// <summary>
        /// Same pairing as the timetick constants: one key, used for both reading and writing.
        /// </summary>
        private const string PStringNotationOIDSave = "OIDSTRINGNOTATION";
        private bool _StringNotationOID;
        public bool StringNotationOID
        {
            get { return _StringNotationOID; }
            set
            {
                _StringNotationOID = value;
                RaisePropertyChanged("StringNotationOID");
            }
        }

        #endregion Properties.

        #region Read Value.

        /// <summary>
        /// Returns the address unchanged; a null or empty address throws
        /// MissingRequiredParameterException with the key name "HOST" rather than returning an
        /// empty string.
        /// </summary>
        public string RIPAddress
        {
            get
            {
                if (string.IsNullOrEmpty(IPAddress))
                    throw new MissingRequiredParameterException(PIPAddress);

                return IPAddress;
            }
        }

        /// <summary>
        /// Same check as RIPAddress, reporting the key "NAME" when the variable name is missing.
        /// </summary>
        public string RVarName
        {
            get
            {
                if (string.IsNullOrEmpty(VarName))
                    throw new MissingRequiredParameterException(PVarName);

                return VarName;
            }
        }

        /// <summary>
        /// Same check again, reporting "RESULTDATASET" when no dataset name is set.
        /// </summary>
        public string RDataset
        {
            get
            {
                if (string.IsNullOrEmpty(Dataset))
                    throw new MissingRequiredParameterException(PDataset);

                return Dataset;
            }
        }

        /// <summary>
        /// Parses with int.TryParse, so "30" gives 30 and " 30" also gives 30 because surrounding
        /// whitespace is accepted, while "30s" or null throws FormatException with the message
        /// "TIMEOUT". There is no range check, so "-5" returns -5.
        /// </summary>
        public int RTimeOutAfter
        {
            get
            {
                int timeoutAfter;
                if (!int.TryParse(TimeOutAfter, out timeoutAfter))
                    throw new FormatException(PTimeOut);

                return timeoutAfter;
            }
        }

        public int RBroadCastDelay
        {
            get
            {
                int broadCastDelay;
                if (!int.TryParse(BroadCastDelay, out broadCastDelay))
                    throw new FormatException(PBroadCastDelay);

                return broadCastDelay;
            }
        }

        /// <summary>
        /// Same parsing rule as RTimeOutAfter; with the loaded default "161" it returns 161, and
        /// text such as "abc" throws FormatException("REMOTEPORT").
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
        /// Same rule, reporting "DISCOVERYTIMEOUT"; Load gives this value "30" when the key is
        /// absent, so it parses even for versions that never save it.
        /// </summary>
        public int RDiscoveryTimeout
        {
            get
            {
                int discoveryTimeout;
                if (!int.TryParse(DiscoveryTimeout, out discoveryTimeout))
                    throw new FormatException(PDiscoveryTimeout);

                return discoveryTimeout;
            }
        }

        #endregion Read Value.

        #region Load-Save.

        /// <summary>
        /// Base state is loaded first, then each property is assigned from its key or a default.
        /// The SNMPv3 credentials are filled only when a user name is stored, and the two notation
        /// flags are worked out at the end.
        /// </summary>
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            // Null defaults leave these empty when the key is absent, and the R properties later
            // turn that into MissingRequiredParameterException.
            IPAddress = p.GetString(PIPAddress, null);
            VarName = p.GetString(PVarName, null);
            // A missing community becomes "public"; Save always writes the community back,
            // whatever its value.
            Community = p.GetString(PCommunity, "public");

            Dataset = p.GetString(PDataset, null);
            TimeOutMeasure = p.GetEnum<Measure>(PTimeOutMeasure, Default_TimeOut, false);
            BroadcastMeasure = p.GetEnum<Measure>(PBroadcastMeasure, Default_Broadcast, false);

            // These string defaults match the values Save compares against, so a setting that Save
            // left out comes back as the same value here.
            TimeOutAfter = p.GetString(PTimeOut, "30");
            BroadCastDelay = p.GetString(PBroadCastDelay, "3");
            RemortPort = p.GetString(PRemortPort, "161");
            VersionType = p.GetEnum<VersionType>(PVersionType, Default_Version, false);

            DiscoveryMeasure = p.GetEnum<Measure>(PDiscoveryMeasure, Default_Discovery, false);
            DiscoveryTimeout = p.GetString(PDiscoveryTimeout, "30");
            // No default is given, so whether the user name is empty decides which of the
            // credential branches below runs.
            AuthUserName = p.GetString(PAuthUserName);

            if (!string.IsNullOrEmpty(AuthUserName))
            {
                // The stored value is the encrypted form written by Save, and it is decrypted only
                // when it is not empty.
                var passwordkey = p.GetString(SNMPAction.PAuthPassword);
                if (!string.IsNullOrEmpty(passwordkey))
                {
                    AuthPassword = context.Decrypt(passwordkey);

                    // An absent protocol key falls back to MD5, so a stored password with no
                    // protocol still loads as an authenticated setup.
                    if (!p.Has(PAuthenticationProtocol))
                    {
                        AuthenticationProtocol = AuthenticationProtocol.MD5;
                    }
                    // Matching ignores case, so "MD5" and "md5" both give MD5, and "HMAC-SHA-96"
                    // gives SHA. Any other text leaves the protocol with the value it held before
                    // Load.
                    if (p.Has(PAuthenticationProtocol))
                    {
                        if (p.GetString(PAuthenticationProtocol).Equals("md5", StringComparison.InvariantCultureIgnoreCase))
                        {
                            AuthenticationProtocol = AuthenticationProtocol.MD5;
                        }

                        if (p.GetString(PAuthenticationProtocol).Equals("hmac-sha-96", StringComparison.InvariantCultureIgnoreCase))
                        {
                            AuthenticationProtocol = AuthenticationProtocol.SHA;
                        }
                    }
                }

                // The privacy password is read only when a user name exists; without one, neither
                // the privacy password nor the algorithm is assigned here.
                var privacypasswordkey = p.GetString(PPrivacyPassword);
                if (!string.IsNullOrEmpty(privacypasswordkey))
                {
                    PrivacyPassword = context.Decrypt(privacypasswordkey);

                    // With a privacy password but no algorithm key, DES is assumed; the checks
                    // below ignore case and map "des", "aes" and "3des", while other text leaves
                    // the previous value in place.
                    if (!p.Has(PPrivacyAlgorithmType))
                    {
                        PrivacyAlgorithmType = PrivacyAlgorithm.DES;
                    }
                    if (p.Has(PPrivacyAlgorithmType))
                    {
                        if (p.GetString(PPrivacyAlgorithmType).Equals("des", StringComparison.InvariantCultureIgnoreCase))
                        {
                            PrivacyAlgorithmType = PrivacyAlgorithm.DES;
                        }

                        if (p.GetString(PPrivacyAlgorithmType).Equals("aes", StringComparison.InvariantCultureIgnoreCase))
                        {
                            PrivacyAlgorithmType = PrivacyAlgorithm.AES;
                        }

                        if (p.GetString(PPrivacyAlgorithmType).Equals("3des", StringComparison.InvariantCultureIgnoreCase))
                        {
                            PrivacyAlgorithmType = PrivacyAlgorithm.DES3;
                        }
                    }
                }

                // With no privacy password and no algorithm text, encryption is switched off. An
                // algorithm key without a password leaves the previous value untouched.
                if (string.IsNullOrEmpty(privacypasswordkey))
                {
                    if (string.IsNullOrEmpty(p.GetString(PPrivacyAlgorithmType)))
                    {
                        PrivacyAlgorithmType = PrivacyAlgorithm.DonotEncrypt;
                    }
                }
            }

            // An empty user name resets the protocol to DonotAuthentication even if a protocol key
            // is stored, because the credential branch above never ran.
            if (string.IsNullOrEmpty(AuthUserName))
            {
                AuthenticationProtocol = AuthenticationProtocol.DonotAuthentication;
            }

            // Absent means true; the exact, case-sensitive match on "NO" afterwards makes the
            // marker written by Save read back as false, whatever GetBoolean makes of that text.
            StringNotationOID = p.GetBoolean(PStringNotationOID, true);
            if (p.GetString(PStringNotationOID).Equals("NO"))
            {
                StringNotationOID = false;
            }

            // Same default-true rule with the "NO" override, applied to the timetick setting.
            TimetickValues = p.GetBoolean(PTimetickValues, true);
            if (p.GetString(PTimetickValues).Equals("NO"))
            {
                TimetickValues = false;
            }
        }

        /// <summary>
        /// Writes only what differs from Load's defaults for the optional settings. The comparisons
        /// call Equals on TimeOutAfter, BroadCastDelay, RemortPort and DiscoveryTimeout, so these
        /// need values, as Load always gives them, before Save runs.
        /// </summary>
        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            // Address, variable name, community and dataset are written every time, even when null
            // or empty.
            p.Set(PIPAddress, IPAddress);
            p.Set(PVarName, VarName);

            p.Set(PCommunity, Community);

            p.Set(PDataset, Dataset);

            // Omitting "30" relies on Load putting back "30" when the key is absent. A value such
            // as "45" is written, and so is " 30", because the comparison is on exact text.
            if (!TimeOutAfter.Equals("30"))
            {
                p.Set(PTimeOut, TimeOutAfter);
            }

            if (TimeOutMeasure != Measure.Seconds)
            {
                p.Set(PTimeOutMeasure, TimeOutMeasure);
            }

            if (!BroadCastDelay.Equals("3"))
            {
                p.Set(PBroadCastDelay, BroadCastDelay);
            }

            if (BroadcastMeasure != Measure.Seconds)
            {
                p.Set(PBroadcastMeasure, BroadcastMeasure);
            }

            // The port is written only when its text is not exactly "161".
            if (!RemortPort.Equals("161"))
            {
                p.Set(PRemortPort, RemortPort);
            }

            // SNMPv1 is Load's default, so only v2 or v3 is stored.
            if (VersionType != VersionType.SNMPv1)
            {
                p.Set(PVersionType, VersionType);
            }

            // Credentials, discovery settings and privacy settings are written only for SNMPv3.
            // For other versions these keys are not set here, and Load falls back to its defaults
            // for them.
            if (VersionType == VersionType.SNMPv3)
            {
                if (AuthenticationProtocol != AuthenticationProtocol.DonotAuthentication)
                {
                    p.Set(PAuthenticationProtocol, AuthenticationProtocol);
                }

                // The user name is written only together with a chosen protocol; Load treats an
                // empty user name as "no authentication".
                if (AuthenticationProtocol != AuthenticationProtocol.DonotAuthentication)
                {
                    p.Set(PAuthUserName, AuthUserName);

                    // Password is stored through context.Encrypt, matching the context.Decrypt
                    // call in Load.
                    if (AuthenticationProtocol != AuthenticationProtocol.DonotAuthentication)
                    {
                        // this store AuthPassword optional
                        if (!string.IsNullOrEmpty(AuthPassword))
                            p.Set(SNMPAction.PAuthPassword, context.Encrypt(AuthPassword));
                    }

                    // Discovery timeout and measure are saved only inside the authenticated SNMPv3
                    // branch, yet Load reads them for every version, falling back to "30" and
                    // Seconds.
                    if (!DiscoveryTimeout.Equals("30"))
                    {
                        p.Set(PDiscoveryTimeout, DiscoveryTimeout);
                    }

                    if (DiscoveryMeasure != Measure.Seconds)
                    {
                        p.Set(PDiscoveryMeasure, DiscoveryMeasure);
                    }

                    // The algorithm and its encrypted password are written only when encryption is
                    // chosen. A missing algorithm key together with a stored privacy password
                    // makes Load assume DES.
                    if (PrivacyAlgorithmType != PrivacyAlgorithm.DonotEncrypt)
                    {
                        p.Set(PPrivacyAlgorithmType, PrivacyAlgorithmType);
                    }

                    if (PrivacyAlgorithmType != PrivacyAlgorithm.DonotEncrypt)
                    {
                        // optional Privacy protocol. Need to encrypt
                        if (!string.IsNullOrEmpty(PrivacyPassword))
                            p.Set(PPrivacyPassword, context.Encrypt(PrivacyPassword));
                    }
                }
            }

            // Only the false case is written, as "NO"; a true value leaves the key unset, which
            // Load reads as true.
            if (!StringNotationOID)
            {
                p.Set(PStringNotationOIDSave, "NO");
            }

            // Same "NO"-only rule for the timetick flag.
            if (!TimetickValues)
            {
                p.Set(PTimetickValuesSave, "NO");
            }
        }
        #endregion Load-Save.
    }
}
