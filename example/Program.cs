// The host's part of AutoMate for the SNMP action, in one console program (AutoMate itself is not
// rebuilt): it lists the action, and finds, loads, describes and saves steps written in AML.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Aml.Engine;
using AutoMate.Plugins.SNMP.Actions;

namespace AutoMate.Plugins.SNMP.Example
{
    // The host's cipher for the passwords that a step stores, keyed by the action's CryptPassphrase.
    public class HostContext : IContext
    {
        /// <summary>
        /// The salt is fixed, so the key depends only on the passphrase: text encrypted by one run
        /// of the program decrypts in any later run, as the tests' saved steps need.
        /// </summary>
        private static readonly byte[] Salt = Encoding.UTF8.GetBytes("AutoMate.Plugins.SNMP");
        private readonly byte[] _key;

        public HostContext(string passphrase)
        {
            // PBKDF2 with SHA-256 and 10000 iterations yields 32 bytes, an AES-256 key, derived
            // once here and reused by every Encrypt and Decrypt call.
            _key = Rfc2898DeriveBytes.Pbkdf2(passphrase, Salt, 10000, HashAlgorithmName.SHA256, 32);
        }

        public string Encrypt(string text)
        {
            using var aes = Aes.Create();
            aes.Key = _key;
            // Reading aes.IV before setting it makes a fresh random IV, so the same text encrypts
            // differently on each call. The result is the 16-byte IV followed by the PKCS7-padded
            // CBC cipher, all in Base64. For "secret", 6 bytes pad to one 16-byte block, giving 32
            // bytes and 44 Base64 characters.
            return Convert.ToBase64String(aes.IV.Concat(aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV)).ToArray());
        }

        public string Decrypt(string text)
        {
            byte[] data = Convert.FromBase64String(text);
            using var aes = Aes.Create();
            aes.Key = _key;
            // Reverses Encrypt: the first 16 bytes are the IV and the rest the cipher. A decoded
            // text shorter than 16 bytes makes AsSpan throw.
            return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16)));
        }
    }

    public static class Host
    {
        public static readonly SNMPAction Action = new SNMPAction();
        /// <summary>
        /// Static fields initialize in textual order, so Action exists before its passphrase is
        /// read here; placed above Action, this line would throw NullReferenceException.
        /// </summary>
        public static readonly IContext Context = new HostContext(Action.CryptPassphrase);
        private static readonly ActionAttribute Markup = typeof(SNMPAction).GetCustomAttribute<ActionAttribute>();

        private static string Text(MetadataAttribute metadata, string name) => new ResourceManager(metadata.ResourceClass).GetString(name);

        private static string Id(Type activity) => activity.GetCustomAttribute<ActivityAttribute>().Id;

        /// <summary>
        /// Lazily yields the group, then the action's title, tag and description. Next comes one
        /// line per activity in ActivityOrder with its Id, label and old tag, then one line per
        /// declared exception. StepTests parses these lines by their leading text.
        /// </summary>
        public static IEnumerable<string> List()
        {
            var action = typeof(SNMPAction).GetCustomAttribute<ActionMetadataAttribute>();
            yield return "Group: " + new SNMPPlugin().Group;
            yield return $"Action: {Text(action, action.TitleResource)} <{Markup.Tag}>: {Text(action, action.DescriptionResource)}";
            foreach (Type activity in Action.ActivityOrder)
            {
                var metadata = activity.GetCustomAttribute<ActivityMetadataAttribute>();
                yield return $"  {Id(activity)}: {Text(metadata, metadata.LabelResource)}, old tag {activity.GetCustomAttribute<LegacyActivityAttribute>().ActionTag}"
                    + (activity == Markup.DefaultActivity ? " (default)" : "");
            }
            var exceptions = new List<AutoMateException>();
            Action.DeclareExceptions(exceptions);
            // Each declared exception must be an ActivityException or the foreach cast throws; its
            // code prints first as a number and then as a member name, e.g. "20206 NoResponse".
            foreach (ActivityException e in exceptions) yield return $"  {Convert.ToInt32(e.Code)} {e.Code}: {e.Message}";
        }

        // The action's tag with ACTIVITY matched to an activity's Id (none: the default activity), or an old step's tag.
        public static Type FindActivity(XElement step)
        {
            string tag = step.Name.LocalName, id = (string)step.Attribute("ACTIVITY");
            bool current = tag.Equals(Markup.Tag, StringComparison.OrdinalIgnoreCase);
            // Tags match ignoring case, but ACTIVITY must equal an Id exactly. The first activity
            // in ActivityOrder that matches wins, so a step tagged AMSNMPGETREQUEST finds get.
            return Action.ActivityOrder.FirstOrDefault(activity => current
                    ? (id == null ? activity == Markup.DefaultActivity : Id(activity) == id)
                    : tag.Equals(activity.GetCustomAttribute<LegacyActivityAttribute>().ActionTag, StringComparison.OrdinalIgnoreCase))
                ?? throw new ArgumentException("No SNMP activity for " + step);
        }

        public static GenericBinder Load(XElement step, Type activity)
        {
            var binder = (GenericBinder)Activator.CreateInstance(activity.GetCustomAttribute<ActivityAttribute>().BinderType);
            var p = new AmlParam();
            // Every attribute is copied by local name, its namespace dropped. AmlParam compares
            // names ignoring case, so HOST and host become one parameter and the later one wins.
            foreach (XAttribute attribute in step.Attributes()) p[attribute.Name.LocalName] = attribute.Value;
            binder.Load(p, Context);
            return binder;
        }

        public static string Describe(Type activity, GenericBinder binder)
        {
            var args = new DescribeStepArgs(binder);
            ((ActivityInfo)Activator.CreateInstance(activity)).DescribeStep(args);
            return args.Builder.ToString();
        }

        public static XElement Save(Type activity, GenericBinder binder)
        {
            var p = new AmlParam();
            binder.Save(p, Context);
            // Every step is saved under the current tag in upper case with ACTIVITY first, so an
            // old-tag step comes back in the new form and later loads match it by Id.
            return new XElement(Markup.Tag.ToUpperInvariant(), new XAttribute("ACTIVITY", Id(activity)),
                p.Select(pair => new XAttribute(pair.Key, pair.Value)));
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            // && binds tighter than ||, so the usage text shows for no arguments, or for encrypt
            // without its text.
            if (args.Length == 0 || args[0] == "encrypt" && args.Length < 2)
            {
                Console.WriteLine("usage: list | encrypt TEXT | '<AMSNMP ACTIVITY=\"get\" HOST=\"...\" ... />' ...");
            }
            else if (args[0] == "list")
            {
                foreach (string line in Host.List()) Console.WriteLine(line);
            }
            else if (args[0] == "encrypt")
            {
                Console.WriteLine(Host.Context.Encrypt(args[1]));
            }
            else
            {
                // Each argument is one step, handled in turn. Malformed XML, or a step with no
                // matching activity, throws and ends the run before the remaining steps.
                foreach (string aml in args)
                {
                    XElement step = XElement.Parse(aml);
                    Type activity = Host.FindActivity(step);
                    GenericBinder binder = Host.Load(step, activity);
                    Console.WriteLine(Host.Describe(activity, binder));
                    Console.WriteLine(Host.Save(activity, binder));
                }
            }
        }
    }
}
