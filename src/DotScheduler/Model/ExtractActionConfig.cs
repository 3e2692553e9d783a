/*
 * Holds an extraction rule for XML serialization. ContentKey is an attribute, and Expression is
 * written as a CDATA element so line breaks and markup characters keep their form.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace Kingdee.BOS.CmdScheduler
{
    [Serializable]
    [XmlRoot("ExtractAction")]
    public class ExtractActionConfig
    {
        [XmlAttribute]
        public string ContentKey { get; set; }

        [XmlIgnore]
        public string Expression { get; set; }

        /// <summary>
        /// The getter builds a new CDATA node from Expression on each read, and the setter keeps
        /// only its text.
        /// </summary>
        [XmlElement("Expression", typeof(XmlCDataSection))]
        public XmlCDataSection ExpressionData
        {
            get
            {
                var xmlDoc = new XmlDocument();
                return xmlDoc.CreateCDataSection(Expression);
            }
            set
            {
                Expression = value.Data;
            }
        }
    }
}
