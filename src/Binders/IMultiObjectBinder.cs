/*
 * Lets a binder expose its ParametersBinder rows as one observable collection that callers can
 * only read.
 */
using System.Collections.ObjectModel;
using AutoMate.Plugins.SNMP.Binders.SNMP;

namespace AutoMate.Plugins.SNMP.Binders
{
    public interface IMultiObjectBinder
    {
        ObservableCollection<ParametersBinder> ParamBinder
        {
            get;
        }
    }
    
}
