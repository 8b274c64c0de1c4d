/*
 * Builds the readable one-line summary of a send-trap step, using the step's SendTrapBinder as its
 * only input. DescribeStep casts the binder, then appends formatted resource strings to the shared
 * builder in a fixed order: target and variable, trap type, community or version, authentication
 * and privacy, and finally the variable bindings. Each part is added only when its setting is not
 * the default, so short steps get short summaries.
 */
using System.Collections.Generic;
using System.Text;
using AutoMate.Resources.Plugins.SNMP;
using AutoMate.Plugins.SNMP.Actions;
using AutoMate.Plugins.SNMP.Binders.SNMP;
namespace AutoMate.Plugins.SNMP.Activities.SNMP
{
    [
        ActivityMetadata(
            LabelResource = "ActivityLabelSnmpSendTrap", TitleResource = "ActivityTitleSnmpSendTrap",
            KeywordsResource = "KeywordsSNMPSendTrap",
            HelpId = 1005204, ResourceClass = typeof(R)
        ),
        Activity(Id = "send_trap", BelongsTo = typeof(SNMPAction), BinderType = typeof(SendTrapBinder)),
        LegacyActivity(ActionTag = "AMSNMPSENDTRAP")
    ]
    public class SendTrapActivity : ActivityInfo
    {
        /// <summary>
        /// Adds no exceptions of its own; the list holds only what the base class declares.
        /// </summary>
        public override void DeclareExceptions(IList<AutoMateException> exceptions)
        {
            base.DeclareExceptions(exceptions);
        }

        public override void DescribeStep(DescribeStepArgs args)
        {
            StringBuilder sb = args.Builder;
            // The cast throws InvalidCastException if the step was bound with any other binder
            // type.
            SendTrapBinder b = (SendTrapBinder)args.Binder;
            sb.Append(string.Format(R.ActivitySDSnmpSendTrap, b.IPAddress, b.VarName));
            // Only Enterprise traps also show the trap-specific number; every other generic type
            // shows the type alone.
            if (b.GenericType != GenericType.Enterprise)
            {
                sb.Append(string.Format(R.ActivitySDSnmpGenericType, b.GenericType));
            }
            else
            {
                sb.Append(string.Format(R.ActivitySDSnmpGenericTypeEnterprise, b.GenericType, b.TrapSpecificNo));
            }
            // The community is shown for every version except SNMPv3, and the version for every
            // version except SNMPv1. An SNMPv2c step therefore shows both.
            if (b.VersionType != VersionType.SNMPv3)
            {
                sb.Append(string.Format(R.ActivitySDSnmpGetCommunity, b.Community));
            }
            if (b.VersionType != VersionType.SNMPv1)
            {
                sb.Append(string.Format(R.ActivitySDSnmpVersionType, b.VersionType));
            }
            if (b.AuthenticationProtocol != AuthenticationProtocol.DonotAuthentication)
            {
                // SHA and MD5 use different resource strings, and only the SHA one is also given
                // the protocol name. The privacy algorithm is described only when some
                // authentication is set.
                if (b.AuthenticationProtocol == AuthenticationProtocol.SHA)
                {
                    sb.Append(string.Format(R.ActivitySDAuthProtocolUSe, b.AuthUserName, b.AuthenticationProtocol));
                }
                if (b.AuthenticationProtocol == AuthenticationProtocol.MD5)
                {
                    sb.Append(string.Format(R.ActivitySDAuthProtocol, b.AuthUserName));
                }
                if (b.PrivacyAlgorithmType != PrivacyAlgorithm.DonotEncrypt)
                {
                    sb.Append(string.Format(R.ActivitySDEncryAlgo, b.PrivacyAlgorithmType));
                }
            }

            // The three lists are filled in the same loop, so the nth name, value and syntax
            // belong to the same parameter. Two parameters a=1 and b=2 become "a, b" and "1, 2".
            List<string> VariNameList = new List<string>();
            List<string> VariValuesList = new List<string>();
            List<string> SyntaxesList = new List<string>();

            foreach (ParametersBinder Param in b.ParamBinder)
            {
                VariNameList.Add(Param.VariableNames);
                VariValuesList.Add(Param.VariableValues);
                SyntaxesList.Add(Param.Syntax.ToString());
            }
            // With no parameters the bindings sentence is left out entirely.
            if (VariValuesList.Count > 0)
            {
                sb.AppendFormat(R.ActivitySDSendTrapBinding, string.Join(", ", VariNameList.ToArray()), string.Join(", ", VariValuesList.ToArray()), string.Join(", ", SyntaxesList.ToArray()));
            }
        }
    }
}
