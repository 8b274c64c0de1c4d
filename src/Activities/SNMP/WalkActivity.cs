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
            base.DeclareExceptions(exceptions);
        }

        /// <summary>
        /// Describe Step
        /// </summary>
        public override void DescribeStep(DescribeStepArgs args)
        {
            StringBuilder sb = args.Builder;
            WalkBinder _binder = (WalkBinder)args.Binder;

            sb.Append(string.Format(R.ActivitySDSnmpWalk, _binder.IPAddress, _binder.VarName));
            sb.Append(string.Format(R.ActivitySDSnmpGetDataset, _binder.Dataset));
            if (!_binder.VersionType.Equals(VersionType.SNMPv3))
            {
                sb.Append(string.Format(R.ActivitySDSnmpGetCommunity, _binder.Community));
            }

            if (!_binder.TimeOutAfter.Equals("30"))
            {
                sb.Append(string.Format(R.ActivitySDTimeoutAfter, _binder.TimeOutAfter, _binder.TimeOutMeasure));
            }
            if (!_binder.VersionType.Equals(VersionType.SNMPv1))
            {
                sb.Append(string.Format(R.ActivitySDSnmpVersionType, _binder.VersionType));
            }

            if (!_binder.AuthenticationProtocol.Equals(AuthenticationProtocol.DonotAuthentication))
            {
                if (_binder.AuthenticationProtocol.Equals(AuthenticationProtocol.SHA))
                {
                    sb.Append(string.Format(R.ActivitySDAuthProtocolUSe, _binder.AuthUserName, _binder.AuthenticationProtocol));
                }

                if (_binder.AuthenticationProtocol.Equals(AuthenticationProtocol.MD5))
                {
                    sb.Append(string.Format(R.ActivitySDAuthProtocol, _binder.AuthUserName));
                }

                if (!_binder.PrivacyAlgorithmType.Equals(PrivacyAlgorithm.DonotEncrypt))
                {
                    sb.Append(string.Format(R.ActivitySDEncryAlgo,_binder.PrivacyAlgorithmType));
                }

                if (!_binder.BroadCastDelay.Equals("3"))
                {
                    sb.Append(string.Format(R.ActivitySDBroadCastdasy, _binder.BroadCastDelay, _binder.BroadcastMeasure));
                }
            }
            if (!_binder.StringNotationOID)
            {
                sb.Append(string.Format(R.StringNotationOIDAgent));
            }
            if (!_binder.TimetickValues)
            {
                sb.Append(string.Format(R.TimetickValuesAgent));
            }
        }
    }
}
