/*
 * Bindable holder for variable names, values and syntax. Each setter raises PropertyChanged with
 * its property name, and Clone copies the three values into a fresh instance.
 */
using System;
using System.ComponentModel;

namespace AutoMate.Plugins.SNMP.Binders.SNMP
{
    public class ParametersBinder : INotifyPropertyChanged,ICloneable
    {
        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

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

        private Actions.VariableSyntax _Syntax;
        public Actions.VariableSyntax Syntax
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

        #region ICloneable Members

        /// <summary>
        /// Copies the three property values, but not the event handlers, so the clone starts with
        /// no subscribers. The setters run during initialization, before any handler can be
        /// attached, so no notifications reach anyone.
        /// </summary>
        public object Clone()
        {
            return new ParametersBinder
            {
                VariableNames = this.VariableNames,
                VariableValues = this.VariableValues,
                Syntax = this.Syntax
            };
        }

        #endregion
    }
}
