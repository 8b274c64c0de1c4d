/*
 * Names the plugin group that the host shows, read from resources.
 */
namespace AutoMate.Plugins.SNMP
{
    public class SNMPPlugin : PluginInfo
    {
        public override string Group
        {
            get
            {
                return Resources.Plugins.SNMP.R.PluginGroup;
            }
        }

    }
}
