// Stands in for the Bravaza web services: UserService v4 and StoreService v2 (SOAP 1.1 over HTTP,
// document/literal, every operation with Action="") and the analytics collect and update-check
// endpoints. Requests
// are dispatched on the body's wrapper element; state is kept in memory.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using Bravaza.Providers;

namespace BravazaServer
{
    /// <summary>
    /// The stand-in server. Serves /UserService, /StoreService, /collect, /version and /download/
    /// under BaseAddress.
    /// Requests are handled one at a time on the listener thread.
    /// </summary>
    public partial class BravazaServer : IDisposable
    {
        private const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string UserFaultNamespace = "http://www.vendor.example/bravaza/wsdl/UserService/v4.0";
        private const string StoreFaultNamespace = "http://schema.bravaza.example/storeservice/v2.0";

        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, MethodInfo> _operations = new Dictionary<string, MethodInfo>();
        private readonly Dictionary<Type, XmlSerializer> _serializers = new Dictionary<Type, XmlSerializer>();
        private Thread _thread;

        /// <summary>
        /// Listens on the given loopback port, or on a free one when the port is 0.
        /// </summary>
        public BravazaServer(int port = 0)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            BaseAddress = string.Format("http://127.0.0.1:{0}/", port);
            _listener.Prefixes.Add(BaseAddress);

            // Each operation is a method taking its request message; the wrapper element names it.
            foreach (var method in GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic))
            {
                var parameters = method.GetParameters();
                if (parameters.Length != 1) continue;
                var contract = parameters[0].ParameterType.GetCustomAttribute<MessageContractAttribute>();
                if (contract == null) continue;
                _operations[contract.WrapperNamespace + " " + contract.WrapperName] = method;
            }
        }

        public string BaseAddress { get; private set; }

        /// <summary>
        /// Codes that checkAuthorizationCode accepts.
        /// </summary>
        public ICollection<string> AuthorizationCodes { get; } = new HashSet<string>();

        /// <summary>
        /// The analytics hits posted to /collect, one parameter collection per hit. Lock it to read
        /// it while the server runs.
        /// </summary>
        public IList<NameValueCollection> Hits { get; } = new List<NameValueCollection>();

        public void Start()
        {
            _listener.Start();
            _thread = new Thread(Listen) { IsBackground = true, Name = "BravazaServer" };
            _thread.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    // Each answer closes its connection: Mono's listener now and then drops a kept
                    // connection that a client is about to use again, and the call then fails.
                    context.Response.KeepAlive = false;
                    Handle(context);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        /// <summary>
        /// Reads "name=value&amp;..." form data. System.Web's parser is not used: loading it under
        /// Mono replaces the process's configuration system.
        /// </summary>
        private static NameValueCollection ParseQuery(string query)
        {
            var values = new NameValueCollection();
            foreach (var pair in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split(new[] { '=' }, 2);
                values.Add(Uri.UnescapeDataString(parts[0].Replace('+', ' ')), parts.Length > 1 ? Uri.UnescapeDataString(parts[1].Replace('+', ' ')) : "");
            }
            return values;
        }

        private void Handle(HttpListenerContext context)
        {
            var path = context.Request.Url.AbsolutePath.TrimEnd('/');
            if (path == "/collect")
            {
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    lock (Hits)
                    {
                        Hits.Add(ParseQuery(reader.ReadToEnd()));
                    }
                }
                return;
            }
            if (HandleUpdate(path, context.Response))
            {
                return;
            }
            var faultNamespace = path == "/UserService" ? UserFaultNamespace : path == "/StoreService" ? StoreFaultNamespace : null;
            if (faultNamespace == null)
            {
                context.Response.StatusCode = 404;
                return;
            }

            var output = new MemoryStream();
            using (var reader = XmlReader.Create(context.Request.InputStream))
            using (var writer = XmlWriter.Create(output, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
            {
                reader.ReadToFollowing("Body", SoapNamespace);
                reader.ReadStartElement();
                reader.MoveToContent();
                writer.WriteStartElement("s", "Envelope", SoapNamespace);
                writer.WriteStartElement("s", "Body", SoapNamespace);
                MethodInfo method;
                if (!_operations.TryGetValue(reader.NamespaceURI + " " + reader.LocalName, out method))
                {
                    WriteFault(writer, faultNamespace, new Fault(0, "Operation not served: " + reader.LocalName));
                    context.Response.StatusCode = 500;
                }
                else
                {
                    var request = Read(reader, method.GetParameters()[0].ParameterType);
                    try
                    {
                        Write(writer, method.Invoke(this, new[] { request }));
                    }
                    catch (TargetInvocationException e) when (e.InnerException is Fault)
                    {
                        WriteFault(writer, faultNamespace, (Fault)e.InnerException);
                        context.Response.StatusCode = 500;
                    }
                }
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = output.Length;
            output.WriteTo(context.Response.OutputStream);
        }

        /// <summary>
        /// Reads a wrapped message into its message class, with the same XML mapping the client uses.
        /// </summary>
        private object Read(XmlReader reader, Type type)
        {
            var fields = BodyMembers(type);
            var values = (object[])Serializer(type).Deserialize(reader);
            var message = Activator.CreateInstance(type);
            for (int i = 0; i < fields.Length; i++)
            {
                fields[i].SetValue(message, values[i]);
            }
            return message;
        }

        private void Write(XmlWriter writer, object message)
        {
            Serializer(message.GetType()).Serialize(writer, BodyMembers(message.GetType()).Select(f => f.GetValue(message)).ToArray());
        }

        private static void WriteFault(XmlWriter writer, string faultNamespace, Fault fault)
        {
            writer.WriteStartElement("s", "Fault", SoapNamespace);
            writer.WriteElementString("faultcode", "s:Server");
            writer.WriteElementString("faultstring", fault.Message);
            writer.WriteStartElement("detail");
            new XmlSerializer(typeof(ServiceFault), new XmlRootAttribute("serviceFault") { Namespace = faultNamespace })
                .Serialize(writer, new ServiceFault { code = fault.Code, message = fault.Message });
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        private static FieldInfo[] BodyMembers(Type type)
        {
            return type.GetFields()
                .Where(f => f.IsDefined(typeof(MessageBodyMemberAttribute)))
                .OrderBy(f => f.GetCustomAttribute<MessageBodyMemberAttribute>().Order)
                .ToArray();
        }

        private XmlSerializer Serializer(Type type)
        {
            XmlSerializer serializer;
            if (!_serializers.TryGetValue(type, out serializer))
            {
                var contract = type.GetCustomAttribute<MessageContractAttribute>();
                var members = BodyMembers(type).Select(f => new XmlReflectionMember
                {
                    MemberName = f.Name,
                    MemberType = f.FieldType,
                    XmlAttributes = new XmlAttributes(f)
                }).ToArray();
                var mapping = new XmlReflectionImporter().ImportMembersMapping(contract.WrapperName, contract.WrapperNamespace, members, true);
                serializer = _serializers[type] = XmlSerializer.FromMappings(new[] { mapping })[0];
            }
            return serializer;
        }

        /// <summary>
        /// A service fault with the code the client reads from its detail.
        /// </summary>
        private class Fault : Exception
        {
            public Fault(int code, string message) : base(message)
            {
                Code = code;
            }

            public int Code { get; private set; }
        }
    }
}
