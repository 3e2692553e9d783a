/*
 * Loads and saves a task flow, made of an Id, a Name and a list of command configurations, as XML.
 * The static constructor maps an element name to an XmlSerializer for each BaseCommandConfig
 * subclass in this assembly. ReadXml uses that map to pick the concrete type of each child
 * element, and WriteXml writes each command under the same name. ReadFromFile and Save run
 * XmlSerializer on TaskFlowConfig, which hands the work to these IXmlSerializable methods.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Xml;
using System.IO;
using System.Reflection;

namespace Kingdee.BOS.CmdScheduler
{
    [Serializable]
    [XmlRoot("TaskFlow")]
    [System.Xml.Serialization.XmlInclude(typeof(BatchCommandConfig))]
    [System.Xml.Serialization.XmlInclude(typeof(CommandConfig))]
  
    public class TaskFlowConfig : IXmlSerializable
    {
        /// <summary>
        /// Shared by all instances and filled once per AppDomain; TryAdd keeps the first serializer
        /// when two types share an element name.
        /// </summary>
        static ConcurrentDictionary<string, XmlSerializer> serializers;
        static  TaskFlowConfig()
        {
             serializers = new ConcurrentDictionary<string, XmlSerializer>();
          
            var types = Assembly.GetExecutingAssembly().GetTypes();
            foreach (var t in types)
            {
                if (t.IsSubclassOf(typeof(BaseCommandConfig)))
                {
                    // The element name is the XmlRoot name if one is given, else the class name,
                    // so BatchCommandConfig is read from a BatchCommand element.
                    XmlRootAttribute xra = t.GetCustomAttributes(typeof(XmlRootAttribute), false).FirstOrDefault() as XmlRootAttribute;
                    if (xra == null)
                        serializers.TryAdd(t.Name, new XmlSerializer(t));
                    else
                    {
                        serializers.TryAdd(xra.ElementName, new XmlSerializer(t));
                    }
                }
            }
        }
        [XmlAttribute]
        public string Id { get; set; }
        [XmlAttribute]
        public string Name { get; set; }

        public List<BaseCommandConfig> Commands = new List<BaseCommandConfig>();

        #region 序列化和反序列化相关
        public static TaskFlowConfig ReadFromFile(string file)
        {
            if (!File.Exists(file)) throw new FileNotFoundException("TaskFlow配置文件未找到", file);
            XmlSerializer xmlser = new XmlSerializer(typeof(TaskFlowConfig));
            using (XmlReader xr = XmlReader.Create(file))
            {
                return xmlser.Deserialize(xr) as TaskFlowConfig;
            }
        }
        public void Save(string file)
        {
            XmlSerializer xmlser = new XmlSerializer(typeof(TaskFlowConfig));
            using (XmlWriter xr = XmlWriter.Create(file))
            {
                xmlser.Serialize(xr, this);
            }
        }

        #endregion

        #region IXmlSerializable 成员

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(System.Xml.XmlReader reader)
        {
            // Read before moving on, because after Read the reader no longer sits on the start
            // element; an empty TaskFlow element has no end tag to consume.
            bool isempty = reader.IsEmptyElement;
            this.Name = reader.GetAttribute("Name");
            this.Id = reader.GetAttribute("Id");
            reader.Read();

            if (isempty) return;

            while (reader.NodeType != XmlNodeType.EndElement)
            {
                XmlSerializer ser;
                // Elements with no registered serializer are skipped, so unknown command kinds are
                // dropped rather than failing the load.
                if (serializers.TryGetValue(reader.Name, out ser))
                {
                    var cc = ser.Deserialize(reader) as BaseCommandConfig;
                    Commands.Add(cc);
                }
                else
                    reader.Skip();
                // Skips whitespace so the loop next sees either a command element or the closing
                // tag.
                reader.MoveToContent();
            }
            reader.ReadEndElement();
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            XmlSerializerNamespaces xmlns = new XmlSerializerNamespaces();
            xmlns.Add("", "");
            // An empty Id or Name is left out of the output rather than written as an empty
            // attribute.
            writer.WriteAttribute("Id", this.Id);
            writer.WriteAttribute("Name", this.Name);
            foreach (var cc in Commands)
            {
                string elname;
                var xra = cc.GetType().GetCustomAttributes(typeof(XmlRootAttribute), false).SingleOrDefault() as XmlRootAttribute;
                if (xra == null)
                      elname = cc.GetType().Name;
                else
                    elname=xra.ElementName;
                var xs = serializers.GetOrAdd(elname, new XmlSerializer(cc.GetType()));
              
                // The empty namespace mapping keeps xmlns declarations off each command element.
                xs.Serialize(writer, cc, xmlns);
            }
        }

        #endregion
    }
    public static class XmlEx
    {
        /// <summary>
        /// Writes the attribute only when both its name and its value are non-empty; otherwise
        /// nothing is written.
        /// </summary>
        public static void WriteAttribute(this XmlWriter writer, string attr,string value)
        {
            if (!string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(attr))
            {
                writer.WriteStartAttribute(attr);

                writer.WriteString(value);
                writer.WriteEndAttribute();
            }
        }
    }
}
