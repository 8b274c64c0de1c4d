/*
 * Describes an SNMP GetNext step and registers it as an activity of the SNMP action, bound to
 * GetNextBinder and to its label, title, keyword and category resources. DescribeStep reads the
 * binder's settings and appends formatted resource strings to the shared builder. Host, variable
 * and dataset are always written; every later part is added only when its setting differs from the
 * case the code treats as usual.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using AutoMate.Plugins.SNMP.Actions;
using AutoMate.Plugins.SNMP.Binders.SNMP;
using AutoMate.Resources.Plugins.SNMP;
namespace AutoMate.Plugins.SNMP.Activities.SNMP
{
    [Activity(
        Id = "get_next",
        BelongsTo = typeof(SNMPAction),
        BinderType = typeof(GetNextBinder)
        )]

    [LegacyActivity(ActionTag = "AMSNMPGETNEXTREQUEST")]
    [ActivityMetadata(
        LabelResource = "ActivityLabelSnmpGetNext",
        TitleResource = "ActivityTitleSnmpGetNext",
        KeywordsResource = "KeywordsSNMPGetNext",
        CategoryResource = "CategoryGet",
        HelpId = 1005203,
        ResourceClass = typeof(R)
        )]

    public class GetNextActivity : ActivityInfo
    {
        /// <summary>
        /// Adds nothing of its own, so the declared exceptions are exactly those of the base class.
        /// </summary>
        public override void DeclareExceptions(IList<AutoMateException> exceptions)
        {
            base.DeclareExceptions(exceptions);
        }

        /// <summary>
        /// Parts are appended in the order of the checks below, so changing that order changes the
        /// text users see.
        /// </summary>
        public override void DescribeStep(DescribeStepArgs args)
        {
            StringBuilder builder = args.Builder;

            GetNextBinder binder = (GetNextBinder)args.Binder;

            builder.Append(string.Format(R.ActivitySDSnmpGetNext, binder.IPAddress, binder.VarName));

            builder.Append(string.Format(R.ActivitySDSnmpGetDataset, binder.Dataset));

            // Community is described for SNMPv1 and SNMPv2 but never for SNMPv3.
            if (binder.VersionType != VersionType.SNMPv3)
            {
                builder.Append(string.Format(R.ActivitySDSnmpGetCommunity, binder.Community));
            }

            // This is a string comparison, so only the exact text "30" is left out; "030" or " 30"
            // is still described.
            if (!binder.TimeOutAfter.Equals("30"))
            {
                builder.Append(string.Format(R.ActivitySDTimeoutAfter, binder.TimeOutAfter, binder.TimeOutMeasure));
            }

            if (binder.VersionType != VersionType.SNMPv1)
            {
                builder.Append(string.Format(R.ActivitySDSnmpVersionType, binder.VersionType));
            }

            // User name, privacy algorithm and broadcast delay are described only when some
            // authentication protocol is chosen; the SHA text also shows the protocol, the MD5
            // text only the user.
            if (binder.AuthenticationProtocol != AuthenticationProtocol.DonotAuthentication)
            {
                if (binder.AuthenticationProtocol == AuthenticationProtocol.SHA)
                {
                    builder.Append(string.Format(R.ActivitySDAuthProtocolUSe, binder.AuthUserName, binder.AuthenticationProtocol));
                }

                if (binder.AuthenticationProtocol == AuthenticationProtocol.MD5)
                {
                    builder.Append(string.Format(R.ActivitySDAuthProtocol, binder.AuthUserName));
                }

                if (binder.PrivacyAlgorithmType != PrivacyAlgorithm.DonotEncrypt)
                {
                    builder.Append(string.Format(R.ActivitySDEncryAlgo, binder.PrivacyAlgorithmType));
                }




                // Again a string check: only the exact text "3" counts as the usual delay.
                if (!binder.BroadCastDelay.Equals("3"))
                {
                    builder.Append(string.Format(R.ActivitySDBroadCastdasy, binder.BroadCastDelay, binder.BroadcastMeasure));
                }
            }

            // Both flags add a fixed resource text only when they are false.
            if(!binder.StringNotationOID)
            {
                builder.Append(string.Format(R.StringNotationOIDAgent));
            }

            if(!binder.TimetickValues)
            {
                builder.Append(string.Format(R.TimetickValuesAgent));
            }
        }
    }
}
