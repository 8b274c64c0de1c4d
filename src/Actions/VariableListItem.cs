/*
 * Bindable row holding only a variable-names string, which raises PropertyChanged whenever it is
 * set.
 */
using System;
using System.ComponentModel;

namespace AutoMate.Plugins.SNMP.Actions
{
    public class VariableListItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #region VariableNames

        private String _VariableNames = null;
        public String VariableNames
        {
            get
            {
                return _VariableNames;
            }
            set
            {
                _VariableNames = value;
                RaisePropertyChanged("VariableNames");
            }
        }

        #endregion
    }
}
