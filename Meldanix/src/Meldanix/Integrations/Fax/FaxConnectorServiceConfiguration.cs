using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;

namespace Meldanix.Integrations.Fax
{
    /// <summary>
    /// The service's part of the configuration data contract: its XML form, as
    /// DataContractSerializer writes the contract, is what config.xml and an export hold.
    /// </summary>
    public partial class FaxConnectorServiceConfiguration
    {
        private static readonly DataContractSerializer _serializer = new DataContractSerializer(typeof(FaxConnectorServiceConfiguration));

        /// <summary>
        /// A new configuration, with no rules.
        /// </summary>
        public FaxConnectorServiceConfiguration()
        {
            this.IsNew = true;
            this.Rules = new List<FaxRule>();
        }

        /// <summary>
        /// Reads a configuration from its XML. A null or empty string gives a new configuration.
        /// Each rule gets the configuration's processing date range; a missing bound leaves that
        /// side open.
        /// </summary>
        public FaxConnectorServiceConfiguration(string xml) : this()
        {
            if (string.IsNullOrEmpty(xml))
            {
                return;
            }
            using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
            {
                object read = _serializer.ReadObject(reader);
                foreach (FieldInfo field in typeof(FaxConnectorServiceConfiguration).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                {
                    field.SetValue(this, field.GetValue(read));
                }
            }
            this.IsNew = false;
            this.Rules = this.Rules ?? new List<FaxRule>();
            foreach (FaxRule rule in this.Rules)
            {
                rule.ProcessStartDate = this.ProcessStartDate ?? DateTime.MinValue;
                rule.ProcessEndDate = this.ProcessEndDate ?? DateTime.MaxValue;
            }
        }

        /// <summary>
        /// Writes this configuration as XML.
        /// </summary>
        public string SaveToXML()
        {
            StringWriter writer = new StringWriter();
            using (XmlWriter xml = XmlWriter.Create(writer, new XmlWriterSettings { Indent = true }))
            {
                _serializer.WriteObject(xml, this);
            }
            return writer.ToString();
        }
    }
}
