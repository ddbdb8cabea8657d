/*
 * Builds the web-service clients from the configuration's endpoints and places a fault-reading
 * binding element at the top of each binding's channel stack. That element builds a factory that
 * wraps every request channel it makes, so each reply passes through the wrapper before the client
 * proxy sees it. In the wrapper, Send turns WebException and IOException into
 * CommunicationException first. Then ReadFault turns a serviceFault reply into a Bravaza
 * FaultException. All other replies pass back as fresh messages. Only the request-reply channel
 * shape is supported.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.Xml.Serialization;
using log4net;

namespace Bravaza.Providers
{
    /// <summary>
    /// Makes the web-service clients from the configuration and hands their service faults on as
    /// Bravaza FaultExceptions with the fault's code, the only fault type the callers catch, and
    /// their failed connections as CommunicationExceptions.
    /// </summary>
    internal static class ServiceClient
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ServiceClient));

        /// <summary>
        /// Makes a client for the named endpoint of the configuration's client section. The
        /// endpoint is read here rather than by WCF, because Mono's WCF finds the contract by
        /// loading every type of the program, and the WPF types do not load there.
        /// </summary>
        public static T Create<T>(string endpointName, Func<Binding, EndpointAddress, T> create)
        {
            var section = (ClientSection)ConfigurationManager.GetSection("system.serviceModel/client");
            // First throws InvalidOperationException when no endpoint has the given name.
            var endpoint = section.Endpoints.Cast<ChannelEndpointElement>().First(e => e.Name == endpointName);
            // The named basicHttpBinding configuration is loaded and its elements are copied into
            // a CustomBinding, so that another element can be inserted.
            var binding = new CustomBinding(new BasicHttpBinding(endpoint.BindingConfiguration));
            // Index 0 is the outermost element, so the fault reader sees each reply after the
            // inner encoding and transport elements have produced it.
            binding.Elements.Insert(0, new FaultReadingElement());
            // The caller's delegate builds the typed client from the binding and the endpoint's
            // address.
            return create(binding, new EndpointAddress(endpoint.Address));
        }

        /// <summary>
        /// Reads the serviceFault detail of a fault reply and throws it as a Bravaza
        /// FaultException. WCF would read it as FaultException&lt;ServiceFault&gt; on Windows, but
        /// Mono's WCF reads fault details only with the DataContractSerializer and fails on them.
        /// </summary>
        private static Message ReadFault(Message reply)
        {
            // Null replies and non-fault replies are handed back unchanged.
            if (reply == null || !reply.IsFault)
            {
                return reply;
            }
            // Reading a message consumes it. The buffered copy allows one copy to be parsed for
            // the fault while a fresh copy is returned. int.MaxValue sets no buffer size limit.
            var buffer = reply.CreateBufferedCopy(int.MaxValue);
            var fault = MessageFault.CreateFault(buffer.CreateMessage(), int.MaxValue);
            if (fault.HasDetail)
            {
                var reader = fault.GetReaderAtDetailContents();
                // Faults with no detail, or with a detail other than serviceFault, fall through to
                // the caller as ordinary WCF faults.
                if (reader.LocalName == "serviceFault")
                {
                    // The root namespace is taken from the reader, so the serializer accepts the
                    // detail in whatever namespace the service puts it.
                    var detail = (ServiceFault)new XmlSerializer(typeof(ServiceFault), new XmlRootAttribute("serviceFault") { Namespace = reader.NamespaceURI }).Deserialize(reader);
                    Log.InfoFormat("Service fault {0}: {1}", detail.code, detail.message);
                    throw new Model.Exceptions.FaultException(detail.code, detail.message);
                }
            }
            // The original reply was consumed by CreateBufferedCopy, so a new message from the
            // buffer is returned in its place.
            return buffer.CreateMessage();
        }

        /// <summary>
        /// Hands a failed connection on as WCF does on Windows, as a CommunicationException, which
        /// the callers catch; Mono's WCF lets the WebException or IOException through.
        /// </summary>
        private static Message Send(Func<Message> request)
        {
            // Only WebException and IOException are wrapped, each kept as the inner exception.
            // Every other exception, including the FaultException from ReadFault, passes through
            // unchanged.
            try
            {
                return request();
            }
            catch (WebException e)
            {
                throw new CommunicationException(e.Message, e);
            }
            catch (IOException e)
            {
                throw new CommunicationException(e.Message, e);
            }
        }

        private class FaultReadingElement : BindingElement
        {
            /// <summary>
            /// The element holds no state, so a new instance is a full copy for WCF's binding
            /// builds.
            /// </summary>
            public override BindingElement Clone()
            {
                return new FaultReadingElement();
            }

            public override T GetProperty<T>(BindingContext context)
            {
                return context.GetInnerProperty<T>();
            }

            public override bool CanBuildChannelFactory<TChannel>(BindingContext context)
            {
                // Returning false for any other channel shape makes WCF refuse this binding for
                // that shape rather than build a channel without fault reading.
                return typeof(TChannel) == typeof(IRequestChannel) && context.CanBuildInnerChannelFactory<TChannel>();
            }

            public override IChannelFactory<TChannel> BuildChannelFactory<TChannel>(BindingContext context)
            {
                // The cast holds because CanBuildChannelFactory admits only IRequestChannel.
                return (IChannelFactory<TChannel>)new FaultReadingFactory(context.BuildInnerChannelFactory<IRequestChannel>());
            }
        }

        private class FaultReadingFactory : ChannelFactoryBase<IRequestChannel>
        {
            private readonly IChannelFactory<IRequestChannel> _inner;

            public FaultReadingFactory(IChannelFactory<IRequestChannel> inner)
            {
                _inner = inner;
            }

            protected override IRequestChannel OnCreateChannel(EndpointAddress address, Uri via)
            {
                // Passing this as the manager registers the wrapper with this factory, so the
                // factory's close and abort reach it.
                return new FaultReadingChannel(this, _inner.CreateChannel(address, via));
            }

            protected override void OnOpen(TimeSpan timeout)
            {
                _inner.Open(timeout);
            }

            protected override IAsyncResult OnBeginOpen(TimeSpan timeout, AsyncCallback callback, object state)
            {
                return _inner.BeginOpen(timeout, callback, state);
            }

            protected override void OnEndOpen(IAsyncResult result)
            {
                _inner.EndOpen(result);
            }

            protected override void OnClose(TimeSpan timeout)
            {
                // The base close runs first and closes the channels this factory made; the inner
                // factory is closed after them.
                base.OnClose(timeout);
                _inner.Close(timeout);
            }

            protected override void OnAbort()
            {
                base.OnAbort();
                _inner.Abort();
            }
        }

        private class FaultReadingChannel : ChannelBase, IRequestChannel
        {
            private readonly IRequestChannel _inner;

            public FaultReadingChannel(ChannelManagerBase manager, IRequestChannel inner) : base(manager)
            {
                _inner = inner;
            }

            public EndpointAddress RemoteAddress
            {
                get { return _inner.RemoteAddress; }
            }

            public Uri Via
            {
                get { return _inner.Via; }
            }

            /// <summary>
            /// Send catches transport failures first, and ReadFault then inspects the reply that
            /// came back.
            /// </summary>
            public Message Request(Message message)
            {
                return ReadFault(Send(() => _inner.Request(message)));
            }

            public Message Request(Message message, TimeSpan timeout)
            {
                return ReadFault(Send(() => _inner.Request(message, timeout)));
            }

            public IAsyncResult BeginRequest(Message message, AsyncCallback callback, object state)
            {
                // The asynchronous start is forwarded untouched; failures and faults are
                // translated when EndRequest collects the reply.
                return _inner.BeginRequest(message, callback, state);
            }

            public IAsyncResult BeginRequest(Message message, TimeSpan timeout, AsyncCallback callback, object state)
            {
                return _inner.BeginRequest(message, timeout, callback, state);
            }

            public Message EndRequest(IAsyncResult result)
            {
                // Connection errors of an asynchronous request surface here, so they are wrapped
                // at this point rather than at BeginRequest.
                return ReadFault(Send(() => _inner.EndRequest(result)));
            }

            public override T GetProperty<T>()
            {
                // Properties such as the message version come from the inner channel, since this
                // wrapper adds none.
                return _inner.GetProperty<T>();
            }

            /// <summary>
            /// Open, close and abort are forwarded, so the inner channel's lifetime follows this
            /// wrapper's.
            /// </summary>
            protected override void OnOpen(TimeSpan timeout)
            {
                _inner.Open(timeout);
            }

            protected override IAsyncResult OnBeginOpen(TimeSpan timeout, AsyncCallback callback, object state)
            {
                return _inner.BeginOpen(timeout, callback, state);
            }

            protected override void OnEndOpen(IAsyncResult result)
            {
                _inner.EndOpen(result);
            }

            protected override void OnClose(TimeSpan timeout)
            {
                _inner.Close(timeout);
            }

            protected override IAsyncResult OnBeginClose(TimeSpan timeout, AsyncCallback callback, object state)
            {
                return _inner.BeginClose(timeout, callback, state);
            }

            protected override void OnEndClose(IAsyncResult result)
            {
                _inner.EndClose(result);
            }

            protected override void OnAbort()
            {
                _inner.Abort();
            }
        }
    }
}
