/*
 * Builds the readable description of an SNMP walk step by appending formatted fragments to the
 * shared StringBuilder in args, taking every value from the step's WalkBinder. The host, variable
 * name and dataset are always described. Most other settings are appended only when they differ
 * from their defaults, so a step left at defaults gives a short description.
 */
using System.Collections.Generic;
using System.Text;
using AutoMate.Plugins.SNMP.Actions;
using AutoMate.Plugins.SNMP.Binders.SNMP;
using AutoMate.Resources.Plugins.SNMP;


namespace AutoMate.Plugins.SNMP.Activities.SNMP
{
    /// <summary>
    /// Walk activity
    /// </summary>
    [ActivityMetadata(
        LabelResource = "ActivityLabelSnmpWalk", 
        TitleResource = "ActivityTitleSnmpWalk", 
        KeywordsResource = "KeywordsSNMPWalk", 
        CategoryResource = "CategoryGet",
        HelpId = 1005206,
        ResourceClass = typeof(AutoMate.Resources.Plugins.SNMP.R))]
    [LegacyActivity(ActionTag = "AMSNMPWALKREQUEST")]
    [ActivityAttribute(Id = "walk", BelongsTo = typeof (SNMPAction), BinderType = typeof (WalkBinder))]
    public class  WalkActivity : ActivityInfo
    {
        /// <summary>
        /// Declare the exceptions that this activity can encounter
        /// </summary>
        public override void DeclareExceptions(IList<AutoMateException> exceptions)
        {
            // Only delegates to the base list and adds no walk-specific exceptions.
            base.DeclareExceptions(exceptions);
        }

        /// <summary>
        /// Describe Step
        /// </summary>
        public override void DescribeStep(DescribeStepArgs args)
        {
            StringBuilder sb = args.Builder;
            // The cast assumes the binder is the WalkBinder named as BinderType in the
            // ActivityAttribute above; any other binder type throws InvalidCastException.
            WalkBinder binder = (WalkBinder)args.Binder;

            sb.Append(string.Format(R.ActivitySDSnmpWalk, binder.IPAddress, binder.VarName));
            sb.Append(string.Format(R.ActivitySDSnmpGetDataset, binder.Dataset));
            // The community string is described for every version except SNMPv3.
            if (!binder.VersionType.Equals(VersionType.SNMPv3))
            {
                sb.Append(string.Format(R.ActivitySDSnmpGetCommunity, binder.Community));
            }

            // This is a string comparison against "30", so "030" is still described even though it
            // parses to the same number.
            if (!binder.TimeOutAfter.Equals("30"))
            {
                sb.Append(string.Format(R.ActivitySDTimeoutAfter, binder.TimeOutAfter, binder.TimeOutMeasure));
            }
            // SNMPv1 is treated as the default and left out of the description.
            if (!binder.VersionType.Equals(VersionType.SNMPv1))
            {
                sb.Append(string.Format(R.ActivitySDSnmpVersionType, binder.VersionType));
            }

            // Privacy and broadcast-delay fragments sit inside this branch, so with no
            // authentication they are never described even if set. The SHA fragment names the
            // protocol, while the MD5 fragment gives only the user name.
            if (!binder.AuthenticationProtocol.Equals(AuthenticationProtocol.DonotAuthentication))
            {
                if (binder.AuthenticationProtocol.Equals(AuthenticationProtocol.SHA))
                {
                    sb.Append(string.Format(R.ActivitySDAuthProtocolUSe, binder.AuthUserName, binder.AuthenticationProtocol));
                }

                if (binder.AuthenticationProtocol.Equals(AuthenticationProtocol.MD5))
                {
                    sb.Append(string.Format(R.ActivitySDAuthProtocol, binder.AuthUserName));
                }

                if (!binder.PrivacyAlgorithmType.Equals(PrivacyAlgorithm.DonotEncrypt))
                {
                    sb.Append(string.Format(R.ActivitySDEncryAlgo,binder.PrivacyAlgorithmType));
                }

                // Like the timeout check, this compares the text with "3" rather than a parsed
                // number.
                if (!binder.BroadCastDelay.Equals("3"))
                {
                    sb.Append(string.Format(R.ActivitySDBroadCastdasy, binder.BroadCastDelay, binder.BroadcastMeasure));
                }
            }
            // A cleared flag adds its agent fragment, and the default true adds nothing; the same
            // holds for TimetickValues below.
            if (!binder.StringNotationOID)
            {
                sb.Append(string.Format(R.StringNotationOIDAgent));
            }
            if (!binder.TimetickValues)
            {
                sb.Append(string.Format(R.TimetickValuesAgent));
            }
        }
    }
}
