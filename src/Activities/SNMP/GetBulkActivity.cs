using System;
using System.Collections.Generic;
using System.Text;

using AutoMate.Plugins.SNMP.Actions;
using AutoMate.Plugins.SNMP.Binders.SNMP;
using AutoMate.Resources.Plugins.SNMP;

namespace AutoMate.Plugins.SNMP.Activities.SNMP
{
    [LegacyActivity(ActionTag = "AMSNMPGETBULKREQUEST")]
    [ActivityAttribute(Id = "get_bulk", BelongsTo = typeof(SNMPAction), BinderType = typeof(GetBulkBinder))]
    [ActivityMetadata(KeywordsResource = "KeywordsSNMPGetBulk",
        LabelResource = "ActivityLabelSnmpGetBulk",
        TitleResource = "ActivityTitleSnmpGetBulk", CategoryResource = "CategoryGet",
        HelpId = 1005202, ResourceClass = typeof(R))]
    public class GetBulkActivity : ActivityInfo
    {
        /// <summary>
        /// Declares no exceptions beyond the base ones.
        /// </summary>
        public override void DeclareExceptions(IList<AutoMateException> exceptions)
        {
            base.DeclareExceptions(exceptions);
        }

        public override void DescribeStep(DescribeStepArgs args)
        {
            StringBuilder sb = args.Builder;
            GetBulkBinder input = (GetBulkBinder)args.Binder;

            // The first and maximum bindings are always shown, followed by the dataset.
            sb.Append(string.Format(R.ActivitySDSnmpGetBulk, input.IPAddress, input.FristVarBinding, input.MaxVarBinding));
            sb.Append(string.Format(R.ActivitySDSnmpGetDataset, input.Dataset));

            // The community string is shown only for SNMPv1 and SNMPv2c.
            if (input.VersionType != VersionType.SNMPv3)
            {
                sb.Append(string.Format(R.ActivitySDSnmpGetCommunity, input.Community));
            }

            // The timeout is compared as text against the binder default "30", so "030" still
            // counts as changed.
            if (!input.TimeOutAfter.Equals("30"))
            {
                sb.Append(string.Format(R.ActivitySDTimeoutAfter, input.TimeOutAfter, input.TimeOutMeasure));
            }

            if (input.VersionType != VersionType.SNMPv1)
            {
                sb.Append(string.Format(R.ActivitySDSnmpVersionType, input.VersionType));
            }

            // Privacy and broadcast delay are described only when authentication is on. SHA also
            // names the protocol, and MD5 does not.
            if (input.AuthenticationProtocol != AuthenticationProtocol.DonotAuthentication)
            {
                if (input.AuthenticationProtocol == AuthenticationProtocol.SHA)
                {
                    sb.Append(string.Format(R.ActivitySDAuthProtocolUSe, input.AuthUserName, input.AuthenticationProtocol));
                }

                if (input.AuthenticationProtocol == AuthenticationProtocol.MD5)
                {
                    sb.Append(string.Format(R.ActivitySDAuthProtocol, input.AuthUserName));
                }

                if (input.PrivacyAlgorithmType != PrivacyAlgorithm.DonotEncrypt)
                {
                    sb.Append(string.Format(R.ActivitySDEncryAlgo, input.PrivacyAlgorithmType));
                }

                if (!input.BroadCastDelay.Equals("3"))
                {
                    sb.Append(string.Format(R.ActivitySDBroadCastdasy, input.BroadCastDelay, input.BroadcastMeasure));
                }
            }

            // The variable names are joined with ", ", and the clause is left out when the list is
            // empty.
            List<string> displayListItems = new List<string>();
            foreach (VariableListItem item in input.ListItems)
            {
                displayListItems.Add(item.VariableNames);
            }

            if (displayListItems.Count > 0)
            {
                sb.AppendFormat(R.ActivitySDBetBulkBinding, string.Join(", ", displayListItems.ToArray()));
            }

            // These notes appear only when a flag is turned off, since on is the default.
            if (!input.StringNotationOID)
            {
                sb.Append(string.Format(R.StringNotationOIDAgent));
            }

            if (!input.TimetickValues)
            {
                sb.Append(string.Format(R.TimetickValuesAgent));
            }
        }
    }
}
