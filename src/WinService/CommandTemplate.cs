/*
 * Describes a reusable command as a CT XML element whose fields are all attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Kingdee.BOS.CmdScheduler
{
    [Serializable]
    [XmlRoot("CT")]
    public class CommandTemplate
    {
        [XmlAttribute]
        public string Id;
        [XmlAttribute]
        public string Name;
        [XmlAttribute]
        public string File;
        [XmlAttribute]
        public string FormatedArgument;
        [XmlAttribute]
        public bool IsPowerShell;
        [XmlAttribute]
        public long Timeout;
        [XmlIgnore]
        public List<string> RunAtServers = new List<string>();
         [XmlAttribute("RunAtServers")]
        public string RunAtServersString
        {
            get
            {
                return string.Join(";", RunAtServers);
            }
            set
            {
                RunAtServers = new List<string>(value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
            }
        }
    }
}
