/*
 * Converts Message objects to byte arrays with BinaryFormatter for the transport, and turns bytes
 * the transport delivers back into Messages for the service container. Start must run first,
 * because Send and DataReceived use the container and transport it stores. A binder limits which
 * types deserialization may build. Each direction reuses one MemoryStream under its own lock.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

#pragma warning disable 0618

namespace Marea
{
    public class NetSerializationCoder : ICoder
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger("Marea.Coder.Net");

        protected IServiceContainer container;
        protected ITransport transport;
   
        protected MemoryStream outputBuff = new MemoryStream();
        protected MemoryStream inputBuff = new MemoryStream();
  
        protected BinaryFormatter formatter = new BinaryFormatter { Binder = new MessageBinder() };

        /// <summary>
        /// Lets the formatter build only what messages carry: the program's own serializable types
        /// and the endpoint of an IpTransportAddress.
        /// </summary>
        private class MessageBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type t = Type.GetType(typeName + ", " + assemblyName, false);
                // Type.GetType is called with false, so an unknown name gives null instead of an
                // exception; null and any type other than message types and the two endpoint types
                // are refused, which aborts Deserialize.
                if (t == null || !(Marea.Coder.MareaCoder.IsMessageType(t) || t == typeof(System.Net.IPEndPoint) || t == typeof(System.Net.IPAddress)))
                    throw new SerializationException("Type not carried by messages: " + typeName);
                return t;
            }
        }
 
        #region ICoder Methods
        public void Start(IServiceContainer container, ITransport transport)
        {
            this.container = container;
            this.transport = transport;
        }

        public void Stop()
        {
        }

        public void Send(TransportAddress t, Message m)
        {
            try {
                byte[] buffer;

                // The lock keeps concurrent sends from mixing their bytes; ToArray copies them out
                // before SetLength(0) empties the stream for the next message.
                lock (outputBuff) {
                    formatter.Serialize(outputBuff, m);
                    buffer = outputBuff.ToArray();
                    outputBuff.SetLength(0);
                }

                // The send happens outside the lock, so a slow transport does not hold up other
                // serializations.
                transport.Send(t, buffer);

            } catch (SerializationException e) {
                log.Error("Buffer cannot be serialized!", e);
            }
        }

        public void DataReceived(Byte[] data, int offset, int length, TransportAddress t)
        {
            Message m;

            try {
                lock (inputBuff) {
                    inputBuff.Seek(0, SeekOrigin.Begin);
                    inputBuff.Write(data, offset, length);
                    inputBuff.Position = 0;
                    // Truncating to length drops bytes left over from a longer earlier message;
                    // after a 200-byte message and then a 50-byte one, the stream ends at byte 50.
                    inputBuff.SetLength(length);
                    m = (Message)formatter.Deserialize(inputBuff);
                }

                container.MessageReceived(m, t);

            } catch (Exception e) {
                log.Warn("Message cannot be deserializad!!", e);
            }
        }


        #endregion
    }
}
