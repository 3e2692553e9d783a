/*
 * Holds command templates keyed by Id. They are loaded once per AppDomain into Current from
 * app_data\taskflows\CommandTemplateLib.xml under the application base directory, or the library
 * is left empty when that file does not exist. The dictionary-like members act directly on the
 * inner Dictionary. ReadXml and WriteXml store the library as a CTLib element whose children are
 * CT templates, and reading files every template under its own Id.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System.Xml;
using System.Diagnostics.Contracts;

namespace Kingdee.BOS.CmdScheduler
{
         [Serializable]
    [XmlRoot("CTLib")]
    [XmlInclude(typeof(CommandTemplate))]
    public class CommandTemplateLib :  IXmlSerializable
    {
        static string configfile;
        /// <summary>
        /// Runs on first use of the type; if the file fails to parse, the static constructor throws
        /// and the type cannot be used for the rest of the AppDomain.
        /// </summary>
        static CommandTemplateLib()
        {
            configfile = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "app_data", "taskflows", "CommandTemplateLib.xml");
            if(File.Exists(configfile))
            {
                XmlSerializer xs = new XmlSerializer(typeof(CommandTemplateLib));
                using (XmlReader xr = XmlReader.Create(configfile))
                {
                    current = xs.Deserialize(xr) as CommandTemplateLib;
                }
            }
            else
            {
                current = new CommandTemplateLib();
            }
        }
        static CommandTemplateLib current;
        public static CommandTemplateLib Current
        {
            get 
            {
                return current;
            }
        }
        private   Dictionary<string, CommandTemplate> dicts = new Dictionary<string, CommandTemplate>();
       
      
        /// <summary>
        /// Reading an absent Id throws KeyNotFoundException; setting stores under the given key
        /// without touching the template's own Id.
        /// </summary>
        public CommandTemplate this[string Id]
        {
            set
            {
                dicts[Id] = value;
            }
            get
            {
                return dicts[Id];
            }
        }

        /// <summary>
        /// A null template is ignored; a template replaces any earlier one with the same Id, and a
        /// null Id makes the dictionary throw ArgumentNullException.
        /// </summary>
        public void AddOrUpdate( CommandTemplate ct)
        {
            if (ct == null) 
                return;
            if (!dicts.ContainsKey(ct.Id)) dicts.Add(ct.Id, ct);
            else if (dicts[ct.Id] != ct)
                dicts[ct.Id] = ct;
        }
        #region IDictionary<string,CommandTemplate> 成员
        /// <summary>
        /// Overwrites value.Id with key so that the key and the template's Id match.
        /// </summary>
        public void Add(string key, CommandTemplate value)
        {
            if (value == null) return;
            value.Id = key;
            this.AddOrUpdate(value);
        }

        public bool ContainsKey(string key)
        {
            return dicts.ContainsKey(key);
        }

        public ICollection<string> Keys
        {
            get { return dicts.Keys; }
        }

        public bool Remove(string key)
        {
            return dicts.Remove(key);
        }

        public bool TryGetValue(string key, out CommandTemplate value)
        {
            return dicts.TryGetValue(key, out value);
        }

        public ICollection<CommandTemplate> Values
        {
            get { return dicts.Values; }
        }

        #endregion

        #region ICollection<KeyValuePair<string,CommandTemplate>> 成员

        public void Clear()
        {
            dicts.Clear();
        }

        public int Count
        {
            get { return dicts.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        #endregion

        #region IEnumerable<KeyValuePair<string,CommandTemplate>> 成员

        public IEnumerator<KeyValuePair<string, CommandTemplate>> GetEnumerator()
        {
            return dicts.GetEnumerator();
        }

        #endregion

        #region IXmlSerializable 成员

        public void ReadXml(System.Xml.XmlReader reader)
        {
            XmlSerializer xs = new XmlSerializer(typeof(CommandTemplate));
          bool isempty= reader.IsEmptyElement;
          reader.Read();
          if (isempty) return;
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                // Each child must be a CT template; it is filed under its Id, so a later duplicate
                // Id replaces an earlier one.
                var ct = (CommandTemplate)xs.Deserialize(reader);
                this.AddOrUpdate(ct);
                reader.MoveToContent();
            }
            reader.ReadEndElement();
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            XmlSerializer xs = new XmlSerializer(typeof(CommandTemplate));
            XmlSerializerNamespaces xmlns = new XmlSerializerNamespaces();  //直接xs.Serializer(writer,o)会出现两个xmlns声明
            xmlns.Add("", "");
            // Only the templates are written, not the keys, so a template stored through the
            // indexer under a key other than its Id comes back under its Id after a save and load.
            foreach (var key in this.Keys)
            {
                var o = this[key];
                xs.Serialize(writer, o, xmlns);
            }
        }

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        #endregion

        #region IDictionary<string,CommandTemplate> 成员


        /// <summary>
        /// Looks the entry up by item.Id, not by the object itself.
        /// </summary>
        public bool Remove(CommandTemplate item)
        {
            return dicts.Remove(item.Id);
        }

        #endregion
    }
}
