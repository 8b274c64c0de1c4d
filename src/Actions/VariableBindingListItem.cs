/*
 * Bindable row holding the variable names, values and syntax. Each setter stores the value and
 * then raises PropertyChanged with that property's name, even when the value is unchanged.
 */
using System;
using System.ComponentModel;

namespace AutoMate.Plugins.SNMP.Actions
{
    public class VariableBindingListItem : INotifyPropertyChanged
    {
        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null check skips raising the event when no handler is attached.
        /// </summary>
        protected void RaisePropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion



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



        #region VariableValues

        private String _VariableValues = null;
        public String VariableValues
        {
            get
            {
                return _VariableValues;
            }
            set
            {
                _VariableValues = value;
                RaisePropertyChanged("VariableValues");
            }
        }

        #endregion



        #region Syntax

        private VariableSyntax _Syntax;
        public VariableSyntax Syntax
		{
			get
			{
				return _Syntax;
			}
			set
			{
				_Syntax = value;
                RaisePropertyChanged("Syntax");
                
			}
		}

        #endregion
        
    }
}
