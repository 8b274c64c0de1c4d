/*
 * Builds the human-readable summary of an SNMP set step from its SetBinder, appending formatted
 * resource strings to the shared builder in args. Settings left at their defaults are omitted from
 * the summary. DeclareExceptions only passes the list to the base class and adds no codes of its
 * own.
 */
using System.Collections.Generic;
using System.Text;
using AutoMate.Plugins.SNMP.Actions;
using AutoMate.Plugins.SNMP.Binders.SNMP;
using AutoMate.Resources.Plugins.SNMP;
using R = AutoMate.Resources.Plugins.SNMP.R;

namespace AutoMate.Plugins.SNMP.Activities.SNMP
{
  [LegacyActivity(ActionTag = "AMSNMPSETREQUEST")]
  [Activity(Id = "set",
    BelongsTo = typeof(SNMPAction),
    BinderType = typeof(SetBinder))]
  [ActivityMetadata(LabelResource = "ActivityLabelSnmpSet",
    TitleResource = "ActivityTitleSnmpSet",
    KeywordsResource = "KeywordsSNMPSet",
    HelpId = 1005205,
    ResourceClass = typeof(R))]
  public class SetActivity : ActivityInfo
  {
    /// <summary>
    /// Declares the possible error codes
    /// </summary>
    /// <param name="exceptions"></param>
    public override void DeclareExceptions(IList<AutoMateException> exceptions)
    {
      base.DeclareExceptions(exceptions);
    }

    /// <summary>
    /// Returns a description of what this step will do
    /// </summary>
    /// <param name="args"></param>
    public override void DescribeStep(DescribeStepArgs args)
    {
      // The builder belongs to the caller, and this method only appends to it, so text added
      // before or after this step is kept.
      StringBuilder builder = args.Builder;
      SetBinder binder = (SetBinder) args.Binder;
      builder.Append(string.Format(R.ActivitySDSnmpSet, binder.IPAddress, binder.VarName, binder.VariableValue));
      builder.Append(string.Format(R.ActivitySDSnmpSetVariableSyntax, binder.VariableSyntax));
      if (!string.IsNullOrEmpty(binder.Dataset))
      {
        builder.Append(string.Format(R.ActivitySDSnmpGetDataset, binder.Dataset));
      }
      // The community string is described for every version except SNMPv3.
      if (binder.VersionType != VersionType.SNMPv3)
      {
        builder.Append(string.Format(R.ActivitySDSnmpGetCommunity, binder.Community));
      }

      // The timeout is compared as text against "30", so the timeout clause is written for "45"
      // but not for "30". Its unit comes from TimeOutMeasure.
      if(!binder.TimeOutAfter.Equals("30"))
      {
        builder.Append(string.Format(R.ActivitySDTimeoutAfter, binder.TimeOutAfter, binder.TimeOutMeasure));
      }
      if (binder.VersionType != VersionType.SNMPv1)
      {
        builder.Append(string.Format(R.ActivitySDSnmpVersionType, binder.VersionType));
      }
      // Protocol, privacy and broadcast-delay details are all nested here, so they appear only
      // when authentication is on. The SHA wording names the protocol; the MD5 wording does not.
      if(binder.AuthenticationProtocol != AuthenticationProtocol.DonotAuthentication)
      {
        if(binder.AuthenticationProtocol == AuthenticationProtocol.SHA)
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

        // As with the timeout, "3" is the text default, and only other values are described.
        if (!binder.BroadCastDelay.Equals("3"))
        {
          builder.Append(string.Format(R.ActivitySDBroadCastdasy, binder.BroadCastDelay, binder.BroadcastMeasure));
        }
      }
    }
  }
}
