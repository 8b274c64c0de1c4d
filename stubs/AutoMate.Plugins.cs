// Stand-in for the AutoMate plug-in SDK (namespace AutoMate.Plugins). The host is not rebuilt:
// these are only the types and members that the SNMP action calls, plain enough to let it build
// and run under the example host.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Aml.Engine;

namespace AutoMate.Plugins
{
    public abstract class PluginInfo
    {
        public virtual string Group => string.Empty;
    }

    public abstract class ActionInfo
    {
        public virtual string CryptPassphrase => string.Empty;

        public virtual void DeclareExceptions(IList<AutoMateException> exceptions)
        {
        }

        protected virtual Type[] GetActivityOrder() => new Type[0];

        // The order in which the host shows the action's activities.
        public Type[] ActivityOrder => GetActivityOrder();
    }

    public abstract class ActivityInfo
    {
        public virtual void DeclareExceptions(IList<AutoMateException> exceptions)
        {
        }

        public abstract void DescribeStep(DescribeStepArgs args);
    }

    public abstract class GenericBinder : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public virtual void Load(AmlParam p, IContext context)
        {
        }

        public virtual void Save(AmlParam p, IContext context)
        {
        }
    }

    public class DescribeStepArgs
    {
        public DescribeStepArgs(GenericBinder binder)
        {
            Binder = binder;
            Builder = new StringBuilder();
        }

        public StringBuilder Builder { get; }

        public GenericBinder Binder { get; }
    }

    public class AutoMateException : Exception
    {
        public AutoMateException(string message) : base(message)
        {
        }
    }

    public class ActivityException : AutoMateException
    {
        public ActivityException(Enum code, string message) : base(message)
        {
            Code = code;
        }

        public Enum Code { get; }
    }

    public class MissingRequiredParameterException : AutoMateException
    {
        public MissingRequiredParameterException(string parameter) : base("Missing required parameter " + parameter)
        {
        }
    }

    public enum LicenseType
    {
        Volume,
    }

    public abstract class MetadataAttribute : Attribute
    {
        public string TitleResource { get; set; }
        public string KeywordsResource { get; set; }
        public int HelpId { get; set; }
        public Type ResourceClass { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActionMetadataAttribute : MetadataAttribute
    {
        public string DescriptionResource { get; set; }
        public string LicenseId { get; set; }
        public LicenseType LicenseNeeded { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActionAttribute : Attribute
    {
        public string Tag { get; set; }
        public Type DefaultActivity { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityMetadataAttribute : MetadataAttribute
    {
        public string LabelResource { get; set; }
        public string CategoryResource { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Id { get; set; }
        public Type BelongsTo { get; set; }
        public Type BinderType { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class LegacyActivityAttribute : Attribute
    {
        public string ActionTag { get; set; }
    }

    // Names the text that stands for an enum member in a step's AML.
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class EnumMarkupAttribute : Attribute
    {
        public Type ResourceClass { get; set; }
        public string Parameter { get; set; }
    }
}
