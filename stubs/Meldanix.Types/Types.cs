// Stand-in for Meldanix.Types, the client API of the DMS application server, which is the
// maker's own and not served. It holds the members OnBaseServer calls and sends each request list
// to the server's URI by HTTP POST in a plain XML form of its own:
//
//   <requestList>
//     <request name="StoreDocument" provider="FaxIntegration">
//       <authenticationToken><p n="username" t="String">admin</p>...</authenticationToken>
//       <p n="fhId" t="String">42</p>                          a string, number or bool: t is its
//                                                              TypeCode name, the text its invariant form
//       <p n="behaviors" t="Element"><element name="behaviors"><p .../>...</element></p>
//       <p n="krList" t="ElementList"><list type="keywordRecord"><element name="...">...</element></list></p>
//       <p n="none" t="Empty"/>                                a null value
//     </request>
//   </requestList>
//
// The server answers, with status 200 and in the same order, one response a request:
//
//   <responseList>
//     <response name="StoreDocument"><p n="docId" t="Int64">7</p>...</response>
//     <response name="Ping"><error>Invalid user name or password.</error></response>
//   </responseList>
//
// Response.Validate throws when the response carries an error.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace Meldanix.Types
{
    /// <summary>
    /// Named values of a request, a response or an authentication token.
    /// </summary>
    public class ParameterCollection
    {
        public ParameterCollection()
        {
            Values = new Dictionary<string, object>();
        }

        public Dictionary<string, object> Values { get; private set; }

        public ElementList AccessList(string name)
        {
            return (ElementList)Values[name];
        }
    }

    public abstract class ParameterizedObject
    {
        protected ParameterizedObject()
        {
            Parameters = new ParameterCollection();
        }

        public ParameterCollection Parameters { get; private set; }

        public void AddParameter(string name, object value)
        {
            Parameters.Values[name] = value;
        }
    }

    public class AuthenticationToken : ParameterizedObject
    {
    }

    public class Request : ParameterizedObject
    {
        public AuthenticationToken AuthenticationToken { get; set; }
        public string ServiceProvider { get; set; }
        public string Name { get; set; }
    }

    public class Response : ParameterizedObject
    {
        public string Name { get; set; }

        /// <summary>
        /// The server's error message; null when the request succeeded.
        /// </summary>
        public string Error { get; set; }

        public void Validate()
        {
            if (Error != null)
            {
                throw new InvalidOperationException(string.Format("{0} failed: {1}", Name, Error));
            }
        }
    }

    public class RequestList : List<Request>
    {
    }

    public class ResponseList : List<Response>
    {
    }

    public class Element
    {
        public Element()
        {
            Properties = new Dictionary<string, object>();
        }

        public string Name { get; set; }
        public Dictionary<string, object> Properties { get; private set; }
    }

    public class ElementList : List<Element>
    {
        public string CollectionType { get; set; }
    }

    /// <summary>
    /// The state of the desktop client a service client acts for; it carries nothing here.
    /// </summary>
    public class DesktopClientState
    {
    }

    public class SoapServiceClient
    {
        private readonly string _uri;

        private SoapServiceClient(string uri)
        {
            _uri = uri;
        }

        public static SoapServiceClient GetServiceClient(string uri, DesktopClientState state, string sessionID)
        {
            return new SoapServiceClient(uri);
        }

        public ResponseList Execute(RequestList requests)
        {
            using (WebClient web = new WebClient())
            {
                web.Encoding = Encoding.UTF8;
                web.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                string answer = web.UploadString(_uri, WireFormat.Write(requests).ToString());
                return WireFormat.ReadResponses(XElement.Parse(answer));
            }
        }
    }

    /// <summary>
    /// Writes and reads the XML form described at the top of this file.
    /// </summary>
    public static class WireFormat
    {
        public static XElement Write(RequestList requests)
        {
            return new XElement("requestList", requests.Select(r => new XElement("request",
                new XAttribute("name", r.Name ?? ""), new XAttribute("provider", r.ServiceProvider ?? ""),
                new XElement("authenticationToken", r.AuthenticationToken == null ? null : writeValues(r.AuthenticationToken.Parameters.Values)),
                writeValues(r.Parameters.Values))));
        }

        public static RequestList ReadRequests(XElement root)
        {
            RequestList list = new RequestList();
            foreach (XElement node in root.Elements("request"))
            {
                Request request = new Request { Name = (string)node.Attribute("name"), ServiceProvider = (string)node.Attribute("provider"), AuthenticationToken = new AuthenticationToken() };
                readValues(node.Element("authenticationToken"), request.AuthenticationToken.Parameters.Values);
                readValues(node, request.Parameters.Values);
                list.Add(request);
            }
            return list;
        }

        public static XElement Write(ResponseList responses)
        {
            return new XElement("responseList", responses.Select(r => new XElement("response",
                new XAttribute("name", r.Name ?? ""), r.Error == null ? null : new XElement("error", r.Error),
                writeValues(r.Parameters.Values))));
        }

        public static ResponseList ReadResponses(XElement root)
        {
            ResponseList list = new ResponseList();
            foreach (XElement node in root.Elements("response"))
            {
                Response response = new Response { Name = (string)node.Attribute("name"), Error = (string)node.Element("error") };
                readValues(node, response.Parameters.Values);
                list.Add(response);
            }
            return list;
        }

        private static IEnumerable<XElement> writeValues(Dictionary<string, object> values)
        {
            return values.Select(pair => writeValue(new XElement("p", new XAttribute("n", pair.Key)), pair.Value));
        }

        private static XElement writeValue(XElement node, object value)
        {
            Element element = value as Element;
            ElementList list = value as ElementList;
            if (element != null)
            {
                node.Add(new XAttribute("t", "Element"), writeElement(element));
            }
            else if (list != null)
            {
                node.Add(new XAttribute("t", "ElementList"), new XElement("list", new XAttribute("type", list.CollectionType ?? ""), list.Select(writeElement)));
            }
            else
            {
                node.Add(new XAttribute("t", Convert.GetTypeCode(value).ToString()), Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            return node;
        }

        private static XElement writeElement(Element element)
        {
            return new XElement("element", new XAttribute("name", element.Name ?? ""), writeValues(element.Properties));
        }

        private static void readValues(XElement parent, Dictionary<string, object> values)
        {
            foreach (XElement node in parent.Elements("p"))
            {
                values[(string)node.Attribute("n")] = readValue(node);
            }
        }

        private static object readValue(XElement node)
        {
            string type = (string)node.Attribute("t");
            if (type == "Element")
            {
                return readElement(node.Element("element"));
            }
            if (type == "ElementList")
            {
                XElement list = node.Element("list");
                ElementList result = new ElementList { CollectionType = (string)list.Attribute("type") };
                result.AddRange(list.Elements("element").Select(readElement));
                return result;
            }
            TypeCode code = (TypeCode)Enum.Parse(typeof(TypeCode), type);
            return code == TypeCode.Empty ? null : Convert.ChangeType(node.Value, code, CultureInfo.InvariantCulture);
        }

        private static Element readElement(XElement node)
        {
            Element element = new Element { Name = (string)node.Attribute("name") };
            readValues(node, element.Properties);
            return element;
        }
    }
}
