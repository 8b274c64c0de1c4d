/*
 * Holds the settings of an SNMP get-bulk step as string, enum and flag properties that raise
 * PropertyChanged on every set, so a UI can bind to them. Load fills them from an AmlParam,
 * applying defaults and decrypting stored passwords through the context. Save writes them back,
 * leaving out values equal to those defaults and encrypting passwords. The runtime properties
 * parse and check the raw strings when the step runs, throwing on missing or unparsable input.
 * ListItems is created once in the constructor and is cleared and refilled by Load.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Aml.Engine;
using AutoMate.Plugins.SNMP.Actions;

namespace AutoMate.Plugins.SNMP.Binders.SNMP
{
    public class GetBulkBinder : GenericBinder
    {
        #region Parameter Constants

        /// <summary>
        /// Keys under which each setting is stored in the AmlParam. Load, Save and the runtime
        /// exceptions all use these names, so changing one changes the stored format.
        /// </summary>
        private const string PIPAddress = "HOST";
        private const string PFristVarBinding = "NONREPEATERS";
        private const string PMaxVarBinding = "MAXREPETITIONS";
        private const string PCommunity = "COMMUNITY";
        private const string PDataset = "RESULTDATASET";
        private const string PTimeOut = "TIMEOUT";
        private const string PBroadCastDelay = "BROADCASTDELAY";
        private const string PTimeOutMeasure = "TIMEOUTMEASURE";
        /// <summary>
        /// Load and Save compare against literal Measure.Seconds, SNMPv1 and the other values
        /// directly and do not read these public constants, so editing a constant alone does not
        /// change what is loaded or saved.
        /// </summary>
        public const Measure  Default_TimeOut = Measure.Seconds;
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
        /// <summary>
        /// Both the read key and the save key hold the same text, so Load reads back exactly what
        /// Save writes; the same holds for the timetick pair below.
        /// </summary>
        private const string PStringNotationOIDSave = "OIDSTRINGNOTATION";
        private const string PTimetickValues = "TIMETICKSTRINGNOTATION";
        private const string PTimetickValuesSave = "TIMETICKSTRINGNOTATION";
        #endregion

        #region UI Fields

        /// <summary>
        /// Numeric settings such as ports and timeouts are kept as the strings the user entered and
        /// are parsed only by the runtime properties.
        /// </summary>
        private string _IPAddress;
        private string _FristVarBinding;
        private string _MaxVarBinding;
        private string _Community;
        private string _Dataset;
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
        private string _AuthPassword;
        private PrivacyAlgorithm _PrivacyAlgorithmType;
        private string _PrivacyPassword;
        private bool _TimetickValues;
        private bool _StringNotationOID;

        #endregion

        private ObservableCollection<VariableListItem> _collectionItems;

        /// <summary>
        /// Raised by RaisePropertyChanged from every property setter except ListItems.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Creating the collection here means ListItems is never null. Load clears and refills this
        /// same instance rather than replacing it.
        /// </summary>
        public GetBulkBinder()
        {
            ListItems = new ObservableCollection<VariableListItem>();
        }


        /// <summary>
        /// The null check skips the call when nothing is subscribed. The name passed must match the
        /// property name exactly for listeners keyed on it.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// This setter and every setter below raise the event even when the new value equals the
        /// old one.
        /// </summary>
        public string IPAddress
        {
            get { return _IPAddress; }
            set
            {
                _IPAddress = value;
                RaisePropertyChanged("IPAddress");
            }
        }

        public string FristVarBinding
        {
            get { return _FristVarBinding; }
            set
            {
                _FristVarBinding = value;
                RaisePropertyChanged("FristVarBinding");
            }
        }

        public string MaxVarBinding
        {
            get { return _MaxVarBinding; }
            set
            {
                _MaxVarBinding = value;
                RaisePropertyChanged("MaxVarBinding");
            }
        }

        public string Community
        {
            get { return _Community; }
            set
            {
                _Community = value;
                RaisePropertyChanged("Community");
            }
        }

        public string Dataset
        {
            get { return _Dataset; }
            set
            {
                _Dataset = value;
                RaisePropertyChanged("Dataset");
            }
        }

        public string TimeOutAfter
        {
            get { return _TimeOutAfter; }
            set
            {
                _TimeOutAfter = value;
                RaisePropertyChanged("TimeOutAfter");
            }
        }

        public string BroadCastDelay
        {
            get { return _BroadCastDelay; }
            set
            {
                _BroadCastDelay = value;
                RaisePropertyChanged("BroadCastDelay");
            }
        }

        public Measure TimeOutMeasure
        {
            get { return _TimeOutMeasure; }
            set
            {
                _TimeOutMeasure = value;
                RaisePropertyChanged("TimeOutMeasure");
            }
        }

        public Measure BroadcastMeasure
        {
            get { return _BroadcastMeasure; }
            set
            {
                _BroadcastMeasure = value;
                RaisePropertyChanged("BroadcastMeasure");
            }
        }

        public VersionType VersionType
        {
            get { return _VersionType; }
            set
            {
                _VersionType = value;
                RaisePropertyChanged("VersionType");
            }
        }

        public string RemortPort
        {
            get { return _RemortPort; }
            set
            {
                _RemortPort = value;
                RaisePropertyChanged("RemortPort");
            }
        }

        public AuthenticationProtocol AuthenticationProtocol
        {
            get { return _AuthenticationProtocol; }
            set
            {
                _AuthenticationProtocol = value;
                RaisePropertyChanged("AuthenticationProtocol");
            }
        }

        public string DiscoveryTimeout
        {
            get { return _DiscoveryTimeout; }
            set
            {
                _DiscoveryTimeout = value;
                RaisePropertyChanged("DiscoveryTimeout");
            }
        }

        public Measure DiscoveryMeasure
        {
            get { return _DiscoveryMeasure; }
            set
            {
                _DiscoveryMeasure = value;
                RaisePropertyChanged("DiscoveryMeasure");
            }
        }

        public string AuthUserName
        {
            get { return _AuthUserName; }
            set
            {
                _AuthUserName = value;
                RaisePropertyChanged("AuthUserName");
            }
        }

        public string AuthPassword
        {
            get { return _AuthPassword; }
            set
            {
                _AuthPassword = value;
                RaisePropertyChanged("AuthPassword");
            }
        }

        public PrivacyAlgorithm PrivacyAlgorithmType
        {
            get { return _PrivacyAlgorithmType; }
            set
            {
                _PrivacyAlgorithmType = value;
                RaisePropertyChanged("PrivacyAlgorithmType");
            }
        }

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
        /// Only the constructor assigns this, so the instance is fixed for the binder's lifetime.
        /// </summary>
        public ObservableCollection<VariableListItem> ListItems
        {
            get { return _collectionItems; }
            private set { _collectionItems = value; }
        }

        public bool TimetickValues
        {
            get { return _TimetickValues; }
            set
            {
                _TimetickValues = value;
                RaisePropertyChanged("TimetickValues");
            }
        }

        public bool StringNotationOID
        {
            get { return _StringNotationOID; }
            set
            {
                _StringNotationOID = value;
                RaisePropertyChanged("StringNotationOID");
            }
        }


        #region Runtime Fields

        /// <summary>
        /// A null or empty host throws MissingRequiredParameterException carrying the key "HOST".
        /// </summary>
        public string RIPAddress
        {
            get
            {
                if (string.IsNullOrEmpty(IPAddress)) throw new MissingRequiredParameterException(PIPAddress);
                return IPAddress;
            }
        }

        /// <summary>
        /// int.TryParse rejects null, empty, non-numeric and out-of-range text, and the
        /// FormatException message is the parameter key. For example, "5" gives 5 and "" throws
        /// FormatException("NONREPEATERS"). Negative numbers pass unchecked here.
        /// </summary>
        public int RFristVarBinding
        {
            get
            {
                int val;
                if (!int.TryParse(FristVarBinding, out val))
                    throw new FormatException(PFristVarBinding);
                return val;
            }
        }

        public int RMaxVarBinding
        {
            get
            {
                int val;
                if (!int.TryParse(MaxVarBinding, out val))
                    throw new FormatException(PMaxVarBinding);
                return val;
            }
        }

        public string RDataset
        {
            get
            {
                if (string.IsNullOrEmpty(Dataset)) throw new MissingRequiredParameterException(PDataset);
                return Dataset;
            }
        }

        /// <summary>
        /// Returns only the number, for example "30" gives 30. The unit is kept separately in
        /// TimeOutMeasure and is not applied here.
        /// </summary>
        public int RTimeOutAfter
        {
            get
            {
                int val;
                if (!int.TryParse(TimeOutAfter, out val))
                    throw new FormatException(PTimeOut);
                return val;
            }
        }

        public int RBroadCastDelay
        {
            get
            {
                int val;
                if (!int.TryParse(BroadCastDelay, out val))
                    throw new FormatException(PBroadCastDelay);
                return val;
            }
        }

        /// <summary>
        /// The default "161" set by Load parses to 161. Empty text fails the same way as the other
        /// numeric properties.
        /// </summary>
        public int RRemortPort
        {
            get
            {
                int val;
                if (!int.TryParse(RemortPort, out val))
                    throw new FormatException(PRemortPort);
                return val;
            }
        }

        public int RDiscoveryTimeout
        {
            get
            {
                int val;
                if (!int.TryParse(DiscoveryTimeout, out val))
                    throw new FormatException(PDiscoveryTimeout);
                return val;
            }
        }

        #endregion

        #region Load & Save

        /// <summary>
        /// The base is loaded first, then each setting is read with its default. SNMPv3 security is
        /// read only when a user name is stored, and the variable list and string-notation flags
        /// are read last.
        /// </summary>
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            // A missing host, non-repeaters, max-repetitions or dataset loads as null, which the
            // runtime properties later reject.
            IPAddress = p.GetString(PIPAddress, null);
            FristVarBinding = p.GetString(PFristVarBinding, null);
            MaxVarBinding = p.GetString(PMaxVarBinding, null);
            Community = p.GetString(PCommunity, "public");
            Dataset = p.GetString(PDataset, null);
            TimeOutMeasure = p.GetEnum<Measure>(PTimeOutMeasure, Measure.Seconds, false);
            BroadcastMeasure = p.GetEnum<Measure>(PBroadcastMeasure, Measure.Seconds, false);
            // These literal defaults ("30", "3", "161") are the same ones Save compares against,
            // so a default value that is omitted on save loads back unchanged.
            TimeOutAfter = p.GetString(PTimeOut, "30");
            BroadCastDelay = p.GetString(PBroadCastDelay, "3");
            RemortPort = p.GetString(PRemortPort, "161");
            VersionType = p.GetEnum<VersionType>(PVersionType, VersionType.SNMPv1, false);
            DiscoveryMeasure = p.GetEnum<Measure>(PDiscoveryMeasure, Measure.Seconds, false);
            DiscoveryTimeout = p.GetString(PDiscoveryTimeout, "30");
            // The user name gates all SNMPv3 security reading. Without it, the code below never
            // assigns PrivacyAlgorithmType, and AuthenticationProtocol is forced to
            // DonotAuthentication further down.
            AuthUserName = p.GetString(PAuthUserName);
            if (!string.IsNullOrEmpty(AuthUserName))
            {
                // AuthenticationProtocol is assigned only when an auth password is stored. With a
                // user name but no password, it keeps whatever value it held before Load.
                var authpassword = p.GetString(SNMPAction.PAuthPassword);

                if (!string.IsNullOrEmpty(authpassword))
                {
                    AuthPassword = context.Decrypt(authpassword);

                    // A stored password with no protocol key means MD5. With the key present,
                    // "md5" maps to MD5 and "hmac-sha-96" maps to SHA, ignoring case. Any other
                    // text leaves the protocol unchanged.
                    if (!p.Has(PAuthenticationProtocol))
                    {
                        AuthenticationProtocol = AuthenticationProtocol.MD5;
                    }
                    if (p.Has(PAuthenticationProtocol))
                    {
                        if (p.GetString(PAuthenticationProtocol)
                            .Equals("md5", System.StringComparison.InvariantCultureIgnoreCase))
                        {
                            AuthenticationProtocol = AuthenticationProtocol.MD5;
                        }

                        if (p.GetString(PAuthenticationProtocol)
                            .Equals("hmac-sha-96", System.StringComparison.InvariantCultureIgnoreCase))
                        {
                            AuthenticationProtocol = AuthenticationProtocol.SHA;
                        }
                    }
                }

                // Privacy mapping works the same way: a password with no algorithm key gives DES,
                // and "des", "aes" and "3des" map case-insensitively. Unknown text leaves the
                // algorithm unchanged.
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
                        if (p.GetString(PPrivacyAlgorithmType)
                            .Equals("des", System.StringComparison.InvariantCultureIgnoreCase))
                        {
                            PrivacyAlgorithmType = PrivacyAlgorithm.DES;
                        }

                        if (p.GetString(PPrivacyAlgorithmType).Equals("aes", System.StringComparison.InvariantCultureIgnoreCase))
                        {
                            PrivacyAlgorithmType = PrivacyAlgorithm.AES;
                        }

                        if (p.GetString(PPrivacyAlgorithmType)
                            .Equals("3des", System.StringComparison.InvariantCultureIgnoreCase))
                        {
                            PrivacyAlgorithmType = PrivacyAlgorithm.DES3;
                        }
                    }
                }

                // With no privacy password, the algorithm becomes DonotEncrypt only when its key
                // is empty or missing. If algorithm text is present, the earlier value is kept.
                if (string.IsNullOrEmpty(privacyPassword))
                {
                    if (string.IsNullOrEmpty(p.GetString(PPrivacyAlgorithmType)))
                    {
                        PrivacyAlgorithmType = PrivacyAlgorithm.DonotEncrypt;
                    }
                }
            }

            // No user name means no authentication, whatever protocol key is stored.
            if (string.IsNullOrEmpty(AuthUserName))
            {
                AuthenticationProtocol = AuthenticationProtocol.DonotAuthentication;
            }
            // When the key is absent the list is left as it was. Otherwise it is rebuilt from the
            // expanded items, and an element that is exactly two double-quote characters becomes
            // an empty name. For example, sysName and "" load as "sysName" and "".
            if (p.Has(SNMPAction.PmItems))
            {
                var variables = SNMPAction.ExpandString(p.GetString(SNMPAction.PmItems));

                ListItems.Clear();

                int rows = variables.Length;
                for (int index = 0; index < rows; index++)
                {
                    ListItems.Add(new VariableListItem()
                    {
                        VariableNames = string.Equals(variables[index], "\"\"") ? "" : variables[index]
                    });
                }
            }

            // Save writes only "NO" for a false flag. Here GetBoolean supplies the default true,
            // and an explicit "NO" forces false.
            StringNotationOID = p.GetBoolean(PStringNotationOID, true);
            if (p.GetString(PStringNotationOID).Equals("NO"))
            {
                StringNotationOID = false;
            }
            TimetickValues = p.GetBoolean(PTimetickValues, true);
            if (p.GetString(PTimetickValues).Equals("NO"))
            {
                TimetickValues = false;
            }
        }

        /// <summary>
        /// Mirrors Load: base first, then settings, with defaults left out so Load restores them.
        /// Security settings are written only for SNMPv3, then the variable list and the cleared
        /// flags.
        /// </summary>
        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            // These five are always written, even when null or empty.
            p.Set(PIPAddress, IPAddress);
            p.Set(PFristVarBinding, FristVarBinding);
            p.Set(PMaxVarBinding, MaxVarBinding);
            p.Set(PCommunity, Community);
            p.Set(PDataset, Dataset);
            // The comparison is on text: "30" is not written, while "45" is written under TIMEOUT.
            if (!TimeOutAfter.Equals("30"))
            {
                p.Set(PTimeOut, TimeOutAfter);
            }
            if (!TimeOutMeasure.Equals(Measure.Seconds))
            {
                p.Set(PTimeOutMeasure, TimeOutMeasure);
            }
            if (!BroadCastDelay.Equals("3"))
            {
                p.Set(PBroadCastDelay, BroadCastDelay);
            }
            if (!BroadcastMeasure.Equals(Measure.Seconds))
            {
                p.Set(PBroadcastMeasure, BroadcastMeasure);
            }
            if (!RemortPort.Equals("161"))
            {
                p.Set(PRemortPort, RemortPort);
            }
            if (!VersionType.Equals(VersionType.SNMPv1))
            {
                p.Set(PVersionType, VersionType);
            }

            // Security settings are written only for SNMPv3 with an authentication protocol
            // chosen. With DonotAuthentication no user name is saved, so Load later resets the
            // protocol to DonotAuthentication.
            if (VersionType.Equals(VersionType.SNMPv3))
            {
                if (!AuthenticationProtocol.Equals(AuthenticationProtocol.DonotAuthentication))
                {
                    p.Set(PAuthenticationProtocol, AuthenticationProtocol);
                }

                if (!AuthenticationProtocol.Equals(AuthenticationProtocol.DonotAuthentication))
                {
                    p.Set(PAuthUserName, AuthUserName);

                    if (!AuthenticationProtocol.Equals(AuthenticationProtocol.DonotAuthentication))
                    {
                        // An empty password is not written. Load then leaves the protocol
                        // unassigned, because Load reads it only when a password is stored.
                        if (!string.IsNullOrEmpty(AuthPassword)) p.Set(SNMPAction.PAuthPassword, context.Encrypt(AuthPassword));
                    }

                    if (!DiscoveryTimeout.Equals("30"))
                    {
                        p.Set(PDiscoveryTimeout, DiscoveryTimeout);
                    }
                    if (!DiscoveryMeasure.Equals(Measure.Seconds))
                    {
                        p.Set(PDiscoveryMeasure, DiscoveryMeasure);
                    }
                    // A privacy algorithm other than DonotEncrypt is written with its encrypted
                    // password. If the algorithm key were missing, Load would treat a stored
                    // password as DES.
                    if (!PrivacyAlgorithmType.Equals(PrivacyAlgorithm.DonotEncrypt))
                    {
                        p.Set(PPrivacyAlgorithmType, PrivacyAlgorithmType);
                    }

                    if (!PrivacyAlgorithmType.Equals(PrivacyAlgorithm.DonotEncrypt))
                    {
                        if (!string.IsNullOrEmpty(PrivacyPassword)) p.Set(SNMPAction.PPrivacyPassword, context.Encrypt(PrivacyPassword));
                    }
                }
            }

            // Names are collected in ListItems order, including empty ones, and joined by
            // SNMPAction.ContractString for Load to expand again.
            List<string> arrayVariableName = new List<string>();
            foreach (VariableListItem r in ListItems)
            {
                arrayVariableName.Add(r.VariableNames);
            }

            p.Set(SNMPAction.PmItems, SNMPAction.ContractString(arrayVariableName.ToArray<string>()), true);

            // Only false flags are written, as "NO". True is omitted because Load defaults both
            // flags to true.
            if (!StringNotationOID)
            {
                p.Set(PStringNotationOIDSave, "NO");
            }
            if (!TimetickValues)
            {
                p.Set(PTimetickValuesSave, "NO");
            }
        }

        #endregion
    }
}
