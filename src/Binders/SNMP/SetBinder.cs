/*
 * Holds the parameters of an SNMP Set step as properties that raise change notifications, and
 * moves them to and from an AmlParam. Load fills every property, using a default when a key is
 * absent, and decrypts stored passwords through the context. Save writes the required values
 * always and the others only when they differ from those defaults, so a later Load restores the
 * same state from fewer keys. The R-prefixed properties are read at use time: they throw on a
 * missing required value or parse numeric strings into integers.
 */
using System;
using System.Net;
using Aml.Engine;
using AutoMate.Plugins.SNMP.Actions;
namespace AutoMate.Plugins.SNMP.Binders.SNMP
{
    public class SetBinder : GenericBinder
    {
        /// <summary>
        /// The P constants are the AmlParam key names; the R properties also use them as the text
        /// of the exceptions they throw.
        /// </summary>
        private const string PIPAddress = "HOST";
        private const string PVarName = "NAME";
        private const string PCommunity = "COMMUNITY";
        private const string PDataset = "RESULTDATASET";

        private const string PVariableValue = "VALUE";
        private const string PVariableSyntax = "SYNTAX";
        /// <summary>
        /// Public defaults; Load and Save use the same enum values inline as their fallbacks and
        /// omission tests.
        /// </summary>
        public const VariableSyntax Default_VariableSyntax = VariableSyntax.Integer;

        private const string PTimeOut = "TIMEOUT";
        private const string PBroadCastDelay = "BROADCASTDELAY";
        private const string PTimeOutMeasure = "TIMEOUTMEASURE";
        public const Measure Default_TimeOut = Measure.Seconds;

        private const string PBroadcastMeasure = "BROADCASTMEASURE";
        public const Measure Default_Broadcast = Measure.Seconds;

        private const string PRemortPort = "REMOTEPORT";

        private const string PVersionType = "SNMPVERSION";
        public const VersionType Default_Version = VersionType.SNMPv1;

        private const string PAuthenticationProtocol = "AUTHENTICATIONPROTOCOL";
        public const AuthenticationProtocol Default_AuthProtocol = AuthenticationProtocol.DonotAuthentication;

        private const string PDiscoveryTimeout = "DISCOVERYTIMEOUT";
        private const string PDiscoveryMeasure = "DISCOVERYTIMEOUTMEASURE";
        public const Measure Default_Discovery = Measure.Seconds;

        private const string PAuthUserName = "USERNAME";

        private const string PPrivacyAlgorithmType = "ENCRYPTIONALGORITHM";
        public const PrivacyAlgorithm Default_PrivacyAlgorithm = PrivacyAlgorithm.DonotEncrypt;

        private const string PStringNotationOID = "OIDSTRINGNOTATION";
        private const string PStringNotationOIDSave = "OIDSTRINGNOTATION";
        private const string PTimetickValues = "TIMETICKSTRINGNOTATION";
        private const string PTimetickValuesSave = "TIMETICKSTRINGNOTATION";

        #region Public Properties (27)

        /// <summary>
        /// Each property stores the value and then raises RaisePropertyChanged with its own name,
        /// so listeners learn of every assignment, including those made by Load.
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

        private VariableSyntax _VariableSyntax;
        public VariableSyntax VariableSyntax
        {
            get { return _VariableSyntax; }
            set
            {
                _VariableSyntax = value;
                RaisePropertyChanged("VariableSyntax");
            }
        }

        private string _VariableValue;
        public string VariableValue
        {
            get { return _VariableValue; }
            set
            {
                _VariableValue = value;
                RaisePropertyChanged("VariableValue");
            }
        }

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


        /// <summary>
        /// Numeric settings are kept as strings and only parsed by the matching R property, so an
        /// unparsable value survives Load and Save and fails only when read.
        /// </summary>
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
        private string _AuthPassword;
        public string AuthPassword
        {
            get { return _AuthPassword; }
            set
            {
                _AuthPassword = value;
                RaisePropertyChanged("AuthPassword");
            }
        }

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

        /// <summary>
        /// Throws MissingRequiredParameterException naming the key "HOST" when the address is null
        /// or empty; otherwise returns it unchanged.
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

        public string RVarName
        {
            get
            {
                if (string.IsNullOrEmpty(VarName))
                    throw new MissingRequiredParameterException(PVarName);
                return VarName;
            }
        }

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
        /// int.TryParse accepts surrounding spaces and a sign, so " 45 " gives 45; null, "abc" or a
        /// value beyond the int range throws FormatException with the key name "TIMEOUT".
        /// </summary>
        public int RTimeOutAfter
        {
            get
            {
                int result;
                if (!int.TryParse(TimeOutAfter, out result))
                    throw new FormatException(PTimeOut);
                return result;
            }
        }
        /// <summary>
        /// Same parsing rule as RTimeOutAfter, failing with the key "BROADCASTDELAY".
        /// </summary>
        public int RBroadCastDelay
        {
            get
            {
                int result;
                if (!int.TryParse(BroadCastDelay, out result))
                    throw new FormatException(PBroadCastDelay);
                return result;
            }
        }

        /// <summary>
        /// Same rule for the port; the default string "161" from Load parses to 161.
        /// </summary>
        public int RRemortPort
        {
            get
            {
                int result;
                if (!int.TryParse(RemortPort, out result))
                    throw new FormatException(PRemortPort);
                return result;
            }
        }

        /// <summary>
        /// Same rule for the discovery timeout, whose Load default is "30".
        /// </summary>
        public int RDiscoveryTimeout
        {
            get
            {
                int result;
                if (!int.TryParse(DiscoveryTimeout, out result))
                    throw new FormatException(PDiscoveryTimeout);
                return result;
            }
        }

        #endregion Public Properties

        #region Public Methods (2)

        /// <summary>
        /// Base state is loaded first; the authentication and privacy settings are read only when a
        /// user name is present, and the dataset is read last.
        /// </summary>
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            IPAddress = p.GetString(PIPAddress, null);
            VarName = p.GetString(PVarName, null);
            // Community falls back to "public"; timeout, broadcast delay, port and discovery
            // timeout fall back to the strings "30", "3", "161" and "30".
            Community = p.GetString(PCommunity,"public");
            VariableValue = p.GetString(PVariableValue, null);
            VariableSyntax = p.GetEnum<VariableSyntax>(PVariableSyntax, VariableSyntax.Integer, false);
            TimeOutMeasure = p.GetEnum<Measure>(PTimeOutMeasure, Measure.Seconds, false);
            BroadcastMeasure = p.GetEnum<Measure>(PBroadcastMeasure, Measure.Seconds, false);
            TimeOutAfter = p.GetString(PTimeOut,"30");

            BroadCastDelay = p.GetString(PBroadCastDelay, "3");
            RemortPort = p.GetString(PRemortPort, "161");
            VersionType = p.GetEnum<VersionType>(PVersionType, VersionType.SNMPv1, false);

            DiscoveryMeasure = p.GetEnum<Measure>(PDiscoveryMeasure, Measure.Seconds, false);
            DiscoveryTimeout = p.GetString(PDiscoveryTimeout, "30");
            AuthUserName = p.GetString(PAuthUserName);

            // Passwords are looked up only when a user name is set; with no user name, both
            // passwords and the privacy algorithm keep whatever values they had before Load.
            if(!string.IsNullOrEmpty(AuthUserName))
            {
                var password = p.GetString(SNMPAction.PAuthPassword);
                // The protocol is set only when an auth password is present. Without the protocol
                // key MD5 is chosen; with it, "md5" and "hmac-sha-96" are matched ignoring case,
                // and any other text leaves the protocol as it was.
                if (!string.IsNullOrEmpty(password))
                {
                    AuthPassword = context.Decrypt(password);
                    if (!p.Has(PAuthenticationProtocol))
                    {
                        AuthenticationProtocol = AuthenticationProtocol.MD5;
                    }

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

                // The privacy password is read even when the auth password is empty. Without the
                // algorithm key DES is chosen; "des", "aes" and "3des" are matched ignoring case,
                // and other text leaves the algorithm unchanged.
                var privacyPassword = p.GetString(SNMPAction.PPrivacyPassword);
                if (!string.IsNullOrEmpty(privacyPassword))
                {
                    PrivacyPassword = context.Decrypt(privacyPassword);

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

                // With no privacy password, encryption is switched off only when the algorithm key
                // is also empty; a stored algorithm name with no password leaves the property
                // untouched.
                if (string.IsNullOrEmpty(privacyPassword))
                {
                    if (string.IsNullOrEmpty(p.GetString(PPrivacyAlgorithmType)))
                    {
                        PrivacyAlgorithmType = PrivacyAlgorithm.DonotEncrypt;
                    }
                }
            }

            // An empty user name always resets authentication, whatever protocol key is stored.
            if (string.IsNullOrEmpty(AuthUserName))
            {
                AuthenticationProtocol = AuthenticationProtocol.DonotAuthentication;
            }
            Dataset = p.GetString(PDataset, null);
        }

        /// <summary>
        /// Writes host, variable name, community and value every time; each remaining key is
        /// written only when it differs from its Load default, e.g. TimeOutAfter "45" is saved but
        /// "30" is not, and Load turns the absent key back into "30".
        /// </summary>
        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            p.Set(PIPAddress, IPAddress);
            p.Set(PVarName, VarName);
            p.Set(PCommunity, Community);
            p.Set(PVariableValue, VariableValue);

            if(!string.IsNullOrEmpty(Dataset))
            {
                p.Set(PDataset, Dataset);
            }

            // Comparisons here mirror Load's fallbacks: Integer syntax, Seconds measures, and the
            // strings "3" and "161" are omitted.
            if (VariableSyntax != VariableSyntax.Integer)
            {
                p.Set(PVariableSyntax, VariableSyntax);
            }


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


            if (!RemortPort.Equals("161"))
            {
                p.Set(PRemortPort, RemortPort);
            }

            // Only the version is written outside SNMPv3; authentication, discovery and privacy
            // keys are saved for SNMPv3 alone.
            if(VersionType != VersionType.SNMPv1)
            {
                p.Set(PVersionType, VersionType);
            }


            if(VersionType == VersionType.SNMPv3)
            {
                // User name, auth password, discovery settings and privacy settings all sit inside
                // this test, so an SNMPv3 step with no authentication saves none of them.
                if(AuthenticationProtocol!= AuthenticationProtocol.DonotAuthentication)
                {
                    p.Set(PAuthenticationProtocol, AuthenticationProtocol);
                }

                if (AuthenticationProtocol != AuthenticationProtocol.DonotAuthentication)
                {
                    p.Set(PAuthUserName, AuthUserName);
                    if (AuthenticationProtocol != AuthenticationProtocol.DonotAuthentication)
                    {
                        // The password is stored through context.Encrypt, matching the
                        // context.Decrypt call in Load; an empty password writes no key.
                        if (!string.IsNullOrEmpty(AuthPassword))
                            p.Set(SNMPAction.PAuthPassword, context.Encrypt(AuthPassword));
                    }

                    if (!DiscoveryTimeout.Equals("30"))
                    {
                        p.Set(PDiscoveryTimeout, DiscoveryTimeout);
                    }

                    if (DiscoveryMeasure != Measure.Seconds)
                    {
                        p.Set(PDiscoveryMeasure, DiscoveryMeasure);
                    }
                    

                    if (PrivacyAlgorithmType != PrivacyAlgorithm.DonotEncrypt)
                    {
                        p.Set(PPrivacyAlgorithmType, PrivacyAlgorithmType);
                    }

                    // The privacy password is written only when an algorithm is chosen and the
                    // password is not empty, and is encrypted the same way as the auth password.
                    if (PrivacyAlgorithmType != PrivacyAlgorithm.DonotEncrypt)
                    {
                        if (!string.IsNullOrEmpty(PrivacyPassword))
                            p.Set(SNMPAction.PPrivacyPassword, context.Encrypt(PrivacyPassword));
                    }
                }
            }
        }

        #endregion Public Methods
    }
}
