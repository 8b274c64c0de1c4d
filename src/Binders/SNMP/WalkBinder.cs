/*
 * Holds the settings of an SNMP walk step and moves them to and from the step's AmlParam
 * attributes. Each property setter raises a change notification, and the R-prefixed getters check
 * values only when read, throwing MissingRequiredParameterException for blank required text or
 * FormatException for non-numeric numbers. Load fills in defaults for absent attributes and
 * decrypts the stored passwords through the context. Save writes only the values that differ from
 * those defaults and encrypts the passwords again, so a saved step reloads to the same settings.
 * SNMPv3 credentials are written only when the version is SNMPv3 and an authentication protocol is
 * chosen.
 */
using System;
using System.Text;
using AutoMate.Plugins.SNMP.Actions;

namespace AutoMate.Plugins.SNMP.Binders.SNMP
{
    public class WalkBinder : GenericBinder
    {
        #region Variables
        private string _IPAddress;
        private string _VarName;
        private string _VarNameDescription;
        private string _Community;
        private string _Dataset;
        /// <summary>
        /// Numeric settings are kept as text, so a value that is not a number can be held and
        /// saved; it fails only when the matching R-getter parses it.
        /// </summary>
        private string _TimeOutAfter;
        private string _BroadCastDelay;
        private Measure _TimeOutMeasure;
        private Measure _BroadcastMeasure;
        private VersionType _VersionType;
        private string _RemortPort;
        private AuthenticationProtocol _AuthenticationProtocol;
        private string _DiscoveryTimeout;
        private Measure _DiscoveryMeasure;
        private string _AuthUserName;
        /// <summary>
        /// Holds the decrypted password while loaded; it is encrypted again only in Save.
        /// </summary>
        private string _AuthPassword;
        private PrivacyAlgorithm _PrivacyAlgorithmType;
        private string _PrivacyPassword;
        private bool _TimetickValues;
        private bool _StringNotationOID;
        #endregion

        #region XML Attributes
        /// <summary>
        /// Attribute names read and written on the AmlParam; the values double as parameter names
        /// in the exceptions thrown by the R-getters.
        /// </summary>
        private const string PIPAddress = "HOST";
        private const string PVarName = "NAME";
        private const string PCommunity = "COMMUNITY";
        private const string PDataset = "RESULTDATASET";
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
        #endregion

        #region Properties
        /// <summary>
        /// Every setter raises the change notification, even when the new value equals the old one.
        /// </summary>
        public string IPAddress
        {
            get { return _IPAddress; }
            set { _IPAddress = value; RaisePropertyChanged("IPAddress"); }
        }

        public string VarName
        {
            get { return _VarName; }
            set { _VarName = value; RaisePropertyChanged("VarName"); }
        }

        public string VarNameDescription
        {
            get { return _VarNameDescription; }
            set { _VarNameDescription = value; RaisePropertyChanged("VarNameDescription"); }
        }

        public string Community
        {
            get { return _Community; }
            set { _Community = value; RaisePropertyChanged("Community"); }
        }

        public string Dataset
        {
            get { return _Dataset; }
            set { _Dataset = value; RaisePropertyChanged("Dataset"); }
        }

        public string TimeOutAfter
        {
            get { return _TimeOutAfter; }
            set { _TimeOutAfter = value; RaisePropertyChanged("TimeOutAfter"); }
        }

        public string BroadCastDelay
        {
            get { return _BroadCastDelay; }
            set { _BroadCastDelay = value; RaisePropertyChanged("BroadCastDelay"); }
        }

        public Measure TimeOutMeasure
        {
            get { return _TimeOutMeasure; }
            set { _TimeOutMeasure = value; RaisePropertyChanged("TimeOutMeasure"); }
        }

        public Measure BroadcastMeasure
        {
            get { return _BroadcastMeasure; }
            set { _BroadcastMeasure = value; RaisePropertyChanged("BroadcastMeasure"); }
        }

        public VersionType VersionType
        {
            get { return _VersionType; }
            set { _VersionType = value; RaisePropertyChanged("VersionType"); }
        }

        public string RemortPort
        {
            get { return _RemortPort; }
            set { _RemortPort = value; RaisePropertyChanged("RemortPort"); }
        }

        public AuthenticationProtocol AuthenticationProtocol
        {
            get { return _AuthenticationProtocol; }
            set { _AuthenticationProtocol = value; RaisePropertyChanged("AuthenticationProtocol"); }
        }

        public string DiscoveryTimeout
        {
            get { return _DiscoveryTimeout; }
            set { _DiscoveryTimeout = value; RaisePropertyChanged("DiscoveryTimeout"); }
        }

        public Measure DiscoveryMeasure
        {
            get { return _DiscoveryMeasure; }
            set { _DiscoveryMeasure = value; RaisePropertyChanged("DiscoveryMeasure"); }
        }

        public string AuthUserName
        {
            get { return _AuthUserName; }
            set { _AuthUserName = value; RaisePropertyChanged("AuthUserName"); }
        }

        public string AuthPassword
        {
            get { return _AuthPassword; }
            set { _AuthPassword = value; RaisePropertyChanged("AuthPassword"); }
        }

        public PrivacyAlgorithm PrivacyAlgorithmType
        {
            get { return _PrivacyAlgorithmType; }
            set { _PrivacyAlgorithmType = value; RaisePropertyChanged("PrivacyAlgorithmType"); }
        }

        public string PrivacyPassword
        {
            get { return _PrivacyPassword; }
            set { _PrivacyPassword = value; RaisePropertyChanged("PrivacyPassword"); }
        }

        public bool TimetickValues
        {
            get { return _TimetickValues; }
            set { _TimetickValues = value; RaisePropertyChanged("TimetickValues"); }
        }

        public bool StringNotationOID
        {
            get { return _StringNotationOID; }
            set { _StringNotationOID = value; RaisePropertyChanged("StringNotationOID"); }
        }
        #endregion

        #region Required Variables
        public string RIPAddress
        {
            get
            {
                // IsNullOrEmpty treats an empty string the same as a missing one, so a blank host
                // fails with the HOST attribute name.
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
        /// Parses on every read. Null, empty, "30s" or a number outside int range throw
        /// FormatException naming TIMEOUT. "45" returns 45. The unit stays in TimeOutMeasure and is
        /// not applied here.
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

        public int RRemortPort
        {
            get
            {
                int result;
                // No range check is made, so "0" or "70000" is returned as parsed.
                if (!int.TryParse(RemortPort, out result))
                    throw new FormatException(PRemortPort);
                return result;
            }
        }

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
        #endregion

        #region Binder Implementation
        public override void Load(Aml.Engine.AmlParam p, Aml.Engine.IContext context)
        {
            // The base binder loads its own attributes first.
            base.Load(p, context);

            this.IPAddress = p.GetString(PIPAddress);
            this.VarName = p.GetString(PVarName);
            // An absent community becomes "public", and absent numbers become the strings "30",
            // "3" and "161". These match the literals Save compares against, so defaults
            // round-trip without being written.
            this.Community = p.GetString(PCommunity, "public");
            this.Dataset = p.GetString(PDataset);

            this.TimeOutMeasure = p.GetEnum<Measure>(PTimeOutMeasure, Measure.Seconds, false);
            this.BroadcastMeasure = p.GetEnum<Measure>(PBroadcastMeasure, Measure.Seconds, false);
            this.TimeOutAfter = p.GetString(PTimeOut, "30");
            this.BroadCastDelay = p.GetString(PBroadCastDelay, "3");

            this.RemortPort = p.GetString(PRemortPort, "161");
            this.VersionType = p.GetEnum<VersionType>(PVersionType, VersionType.SNMPv1, false);

            this.DiscoveryMeasure = p.GetEnum<Measure>(PDiscoveryMeasure, Measure.Seconds, false);
            this.DiscoveryTimeout = p.GetString(PDiscoveryTimeout, "30");

            this.AuthUserName = p.GetString(PAuthUserName);
            // Passwords and protocols are read only when a username is present. With a username
            // but no password attribute, the authentication protocol is not touched here and keeps
            // its prior value.
            if (!string.IsNullOrEmpty(AuthUserName))
            {
                string EncrptedString = p.GetString(SNMPAction.PAuthPassword);
                if (!string.IsNullOrEmpty(EncrptedString))
                {
                    AuthPassword = context.Decrypt(EncrptedString);
                    // A password with no protocol attribute means MD5.
                    if (p.Has(PAuthenticationProtocol) == false)
                    {
                        AuthenticationProtocol = AuthenticationProtocol.MD5;
                    }
                    if (p.Has(PAuthenticationProtocol))
                    {
                        // The text is matched case-insensitively. "md5" gives MD5 and
                        // "hmac-sha-96" gives SHA; any other text leaves the protocol unchanged.
                        if (p.GetString(PAuthenticationProtocol).Equals("md5", StringComparison.InvariantCultureIgnoreCase))
                        {
                            this.AuthenticationProtocol = AuthenticationProtocol.MD5;
                        }
                        if (p.GetString(PAuthenticationProtocol).Equals("hmac-sha-96", StringComparison.InvariantCultureIgnoreCase))
                        {
                            this.AuthenticationProtocol = AuthenticationProtocol.SHA;
                        }
                    }

                }

                string PrivacyEncrptedString = p.GetString(SNMPAction.PPrivacyPassword);
                if (!string.IsNullOrEmpty(PrivacyEncrptedString))
                {
                    PrivacyPassword = context.Decrypt(PrivacyEncrptedString);
                    // A privacy password with no algorithm attribute means DES. "des", "aes" and
                    // "3des" map to DES, AES and DES3, and any other text leaves the algorithm as
                    // it was.
                    if (p.Has(PPrivacyAlgorithmType) == false)
                    {
                        PrivacyAlgorithmType = PrivacyAlgorithm.DES;
                    }
                    if (p.Has(PPrivacyAlgorithmType))
                    {
                        if (p.GetString(PPrivacyAlgorithmType).Equals("des", StringComparison.InvariantCultureIgnoreCase))
                        {
                            this.PrivacyAlgorithmType = PrivacyAlgorithm.DES;
                        }
                        else if (p.GetString(PPrivacyAlgorithmType).Equals("aes", StringComparison.InvariantCultureIgnoreCase))
                        {
                            this.PrivacyAlgorithmType = PrivacyAlgorithm.AES;
                        }
                        else if (p.GetString(PPrivacyAlgorithmType).Equals("3des", StringComparison.InvariantCultureIgnoreCase))
                        {
                            this.PrivacyAlgorithmType = PrivacyAlgorithm.DES3;
                        }
                    }
                }

                // No privacy password and a blank algorithm attribute give DonotEncrypt. An
                // algorithm attribute without a password keeps whatever value the algorithm
                // already had.
                if (string.IsNullOrEmpty(PrivacyEncrptedString) && string.IsNullOrEmpty(p.GetString(PPrivacyAlgorithmType)))
                {
                    PrivacyAlgorithmType = PrivacyAlgorithm.DonotEncrypt;
                }
            }
            // Without a username, authentication is always off, whatever protocol attribute is
            // stored. The privacy algorithm is not reset on this path.
            if (string.IsNullOrEmpty(AuthUserName))
            {
                AuthenticationProtocol = AuthenticationProtocol.DonotAuthentication;
            }

            // Absent flags default to true. Save writes only the literal "NO", and this exact,
            // case-sensitive match turns the flag back to false.
            this.StringNotationOID = p.GetBoolean(PStringNotationOID, true);
            if (p.GetString(PStringNotationOID).Equals("NO"))
            {
                StringNotationOID = false;
            }

            this.TimetickValues = p.GetBoolean(PTimetickValues, true);
            if (p.GetString(PTimetickValues).Equals("NO"))
            {
                TimetickValues = false;
            }
        }

        public override void Save(Aml.Engine.AmlParam p, Aml.Engine.IContext context)
        {
            // The base binder saves its own attributes first.
            base.Save(p, context);
            // These four are written on every save, whatever their value.
            p.Set(PIPAddress, IPAddress);
            p.Set(PVarName, VarName);
            p.Set(PCommunity, Community);
            p.Set(PDataset, Dataset);
            // Defaults are omitted. A timeout of "30" writes nothing, and "45" writes TIMEOUT=45,
            // which Load reads back in place of its "30" default.
            if (TimeOutAfter.Equals("30") == false)
            {
                p.Set(PTimeOut, TimeOutAfter);
            }
            if (TimeOutMeasure != Measure.Seconds)
            {
                p.Set(PTimeOutMeasure, TimeOutMeasure);
            }
            if (BroadCastDelay.Equals("3") == false)
            {
                p.Set(PBroadCastDelay, BroadCastDelay);
            }
            if (BroadcastMeasure != Measure.Seconds)
            {
                p.Set(PBroadcastMeasure, BroadcastMeasure);
            }
            if (RemortPort.Equals("161") == false)
            {
                p.Set(PRemortPort, RemortPort);
            }
            // SNMPv1 is the Load default, so it is never written.
            if (VersionType != VersionType.SNMPv1)
            {
                p.Set(PVersionType, VersionType);
            }
            // Authentication, discovery and privacy settings are saved only for SNMPv3. For SNMPv1
            // or v2c they are dropped even if set in memory.
            if (VersionType == VersionType.SNMPv3)
            {
                if (AuthenticationProtocol != AuthenticationProtocol.DonotAuthentication)
                {
                    p.Set(PAuthenticationProtocol, AuthenticationProtocol);
                }
                // With authentication off, the username is not saved either. Load then finds no
                // username and again sets DonotAuthentication.
                if (AuthenticationProtocol != AuthenticationProtocol.DonotAuthentication)
                {
                    p.Set(PAuthUserName, AuthUserName);
                    if (AuthenticationProtocol != AuthenticationProtocol.DonotAuthentication)
                    {
                        // The password is encrypted through the context, and an empty password
                        // writes nothing.
                        if (!string.IsNullOrEmpty(AuthPassword))
                            p.Set(SNMPAction.PAuthPassword, context.Encrypt(AuthPassword));
                    }

                    if (DiscoveryTimeout.Equals("30") == false)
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
                    // The privacy password is saved only together with an algorithm other than
                    // DonotEncrypt. Load needs that password to restore the algorithm instead of
                    // falling back to DonotEncrypt.
                    if (PrivacyAlgorithmType != PrivacyAlgorithm.DonotEncrypt)
                    {
                        if (!string.IsNullOrEmpty(PrivacyPassword))
                            p.Set(SNMPAction.PPrivacyPassword, context.Encrypt(PrivacyPassword));
                    }
                }
            }
            // Only false is written, as "NO", because true is what Load assumes when the attribute
            // is absent.
            if (StringNotationOID == false)
            {
                p.Set(PStringNotationOIDSave, "NO");
            }

            if (TimetickValues == false)
            {
                p.Set(PTimetickValuesSave, "NO");
            }
        }
        #endregion
    }
}
