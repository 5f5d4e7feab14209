/*
 * Checks that the service's data contract types and the client assembly's like-named types,
 * reached through the extern alias client, describe the same XML. A sample configuration is
 * serialized by the service types, read and rewritten by the client types, then read back by the
 * service types. The test checks rules, permission objects, condition operators and keyword
 * mapping types after each crossing, and that the XML is unchanged by the round trip.
 */
extern alias client;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Linq;
using Meldanix.Integrations.Fax;
using Xunit;
using Client = client::Meldanix.Integrations.Fax;

namespace FaxConnector.Tests
{
    public class ClientContractTests
    {
        /// <summary>
        /// Uses a serializer built for the object's run-time type, so the root element and its
        /// namespace come from that type's data contract.
        /// </summary>
        private static string write(object graph)
        {
            StringWriter text = new StringWriter();
            using (XmlWriter xml = XmlWriter.Create(text))
            {
                new DataContractSerializer(graph.GetType()).WriteObject(xml, graph);
            }
            return text.ToString();
        }

        private static T read<T>(string xml)
        {
            using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
            {
                return (T)new DataContractSerializer(typeof(T)).ReadObject(reader);
            }
        }

        [Fact]
        public void AConfigurationCrossesBetweenTheServiceAndTheClientContractsWhole()
        {
            FaxConnectorServiceConfiguration config = ConfigurationTests.SampleConfiguration();
            string serviceXml = write(config);

            Client.FaxConnectorServiceConfiguration client = read<Client.FaxConnectorServiceConfiguration>(serviceXml);
            string clientXml = write(client);
            FaxConnectorServiceConfiguration back = read<FaxConnectorServiceConfiguration>(clientXml);

            Client.FaxRule clientRule = Assert.Single(client.Rules);
            Assert.Equal("SALES", Assert.Single(clientRule.Permissions.PermissionObjects).ID);
            Assert.Equal(Client.FaxRule.RuleCondition.RuleOperator.PhoneNumber, clientRule.Conditions[0].Operator);
            Assert.Equal(Client.FaxRule.ArchivalSettings.KeywordMapping.PropertyType.Static, clientRule.ArchivalInfo.KeywordMappings[0].Type);
            // DeepEquals compares names, namespaces, attributes and content, so any member that
            // the client contract drops, renames or reorders fails here. The client XML is the
            // failure message.
            Assert.True(XNode.DeepEquals(XElement.Parse(serviceXml), XElement.Parse(clientXml)), clientXml);
            Assert.True(back.Rules[0].Permissions.HasPermission(new PermissionObject("Ann", "ANN", "SALES")));
            Assert.True(XNode.DeepEquals(XElement.Parse(serviceXml), XElement.Parse(write(back))));
        }
    }
}
