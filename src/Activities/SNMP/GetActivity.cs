/*
 * Registers an SNMP get activity with its metadata, owning action, binder and legacy tag, and
 * builds the one-line description of a configured step. DescribeStep reads the GetBinder from the
 * args and appends formatted resource strings to the shared builder: always the target, variable
 * and dataset, and the other settings only when they differ from the values the checks compare
 * against.
 */
using System.Collections.Generic;
using AutoMate.Plugins.SNMP.Actions;
using AutoMate.Plugins.SNMP.Binders.SNMP;
using System;


namespace AutoMate.Plugins.SNMP.Activities.SNMP
{
    using Resources = AutoMate.Resources.Plugins.SNMP;

    [ActivityMetadata(LabelResource = "ActivityLabelSnmpGet",
        TitleResource = "ActivityTitleSnmpGet",
        KeywordsResource = "KeywordsSNMPGet",
        CategoryResource = "CategoryGet",
        HelpId = 1005201,
        ResourceClass = typeof(Resources.R))]
    [AutoMate.Plugins.Activity(Id = "get",
        BelongsTo = typeof(SNMPAction),
        BinderType = typeof(GetBinder))]
    [LegacyActivity(ActionTag = "AMSNMPGETREQUEST")]
    public class GetActivity : ActivityInfo
    {

        /// <summary>
        /// No exceptions are added here, so the list holds only what the base class declares.
        /// </summary>
        public override void DeclareExceptions(IList<AutoMateException> exceptions)
        {
            base.DeclareExceptions(exceptions);
        }

        public override void DescribeStep(DescribeStepArgs args)
        {
            var sb = args.Builder;
            // The cast throws InvalidCastException if the binder is not a GetBinder.
            var gb = (GetBinder)args.Binder;
            sb.Append(
                string.Format(Resources.R.ActivitySDSnmpGet,gb.IPAddress,gb.VarName));
            sb.Append(
                string.Format(Resources.R.ActivitySDSnmpGetDataset,gb.Dataset));
            // The community is described for every version except SNMPv3.
            if (gb.VersionType != VersionType.SNMPv3)
            {
                sb.Append(
                string.Format(Resources.R.ActivitySDSnmpGetCommunity, gb.Community));
            }
            // The comparison is on the string, so "30" is skipped but a value such as "030" is
            // still described.
            if(!gb.TimeOutAfter.Equals("30"))
            {
                sb.Append(
                string.Format(Resources.R.ActivitySDTimeoutAfter,gb.TimeOutAfter,gb.TimeOutMeasure));
            }
            if(gb.VersionType != VersionType.SNMPv1)
            {
                sb.Append(
                string.Format(Resources.R.ActivitySDSnmpVersionType,gb.VersionType));
            }

            // Privacy and broadcast delay are only reached inside this block, so with no
            // authentication they are never described even if set. The SHA text passes the
            // protocol as well as the user name, while the MD5 text passes only the user name.
            if(gb.AuthenticationProtocol != AuthenticationProtocol.DonotAuthentication)
            {
                if (gb.AuthenticationProtocol == AuthenticationProtocol.SHA)
                {
                    sb.Append(
                    string.Format(Resources.R.ActivitySDAuthProtocolUSe,gb.AuthUserName,gb.AuthenticationProtocol));
                }
                if (gb.AuthenticationProtocol == AuthenticationProtocol.MD5)
                {
                    sb.Append(string.Format(Resources.R.ActivitySDAuthProtocol, gb.AuthUserName));
                }
                if (gb.PrivacyAlgorithmType != PrivacyAlgorithm.DonotEncrypt)
                {
                    sb.Append(
                    string.Format(Resources.R.ActivitySDEncryAlgo,gb.PrivacyAlgorithmType));
                }
                if(!gb.BroadCastDelay.Equals("3"))
                {
                    sb.Append(
                    string.Format(Resources.R.ActivitySDBroadCastdasy,gb.BroadCastDelay,gb.BroadcastMeasure));
                }
            }

            // These two flags are described only when they are false.
            if (!gb.StringNotationOID)
            {
                sb.Append(string.Format(Resources.R.StringNotationOIDAgent ));
            }
            if (!gb.TimetickValues)
            {
                sb.Append(string.Format(Resources.R.TimetickValuesAgent ));
            }

           

        }

    }
}
