/*
 * Turns Message objects into XML bytes for a transport and received bytes back into messages for a
 * service container. Start builds one XmlSerializer for the Message base type that knows every
 * concrete message and address class in the loaded assemblies. Send serializes into a shared
 * buffer and passes the bytes to the transport; DataReceived parses bytes and gives the message to
 * the container. Serialization failures are logged, not thrown.
 */
using System;
using System.IO;
using System.Collections.Generic;
using log4net;
using System.Xml.Serialization;
using System.Xml;


namespace Marea
{
    public class XmlSerializationCoder : ICoder
    {
        protected IServiceContainer container;
        protected ITransport transport;
        protected XmlSerializer formatter;

        private static readonly ILog log = LogManager.GetLogger("Marea.Coder.Xml");

        protected MemoryStream outputBuff = new MemoryStream();
        protected MemoryStream inputBuff = new MemoryStream();

        public void Start(IServiceContainer container, ITransport transport)
        {
            List<Type> types = new List<Type>();

            try
            {
                // Every message and address class loaded, so that fields of type Message and
                // TransportAddress may hold any of them; if creation fails this is only logged
                // and formatter stays null.
                foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] exported;
                    try { exported = a.GetExportedTypes(); }
                    catch (Exception) { continue; } // an assembly whose references cannot load here
                    foreach (Type t in exported)
                        if (!t.IsAbstract && (t.IsSubclassOf(typeof(Message)) || t.IsSubclassOf(typeof(TransportAddress))))
                            types.Add(t);
                }
                // Types in assemblies loaded after Start are unknown to this serializer.
                formatter = new XmlSerializer(typeof(Message), types.ToArray());
            }
            catch (Exception e)
            {
                log.Fatal("Formatter creation error!", e);
            }

            this.container = container;
            this.transport = transport;
        }

        public void Stop()
        {
        }

        public void Send(TransportAddress t, Message m)
        {
            try
            {

                byte[] data;
                // The output buffer is shared, so serializing, copying and resetting happen under
                // one lock; the send happens after the lock is released.
                lock (outputBuff)
                {

                    formatter.Serialize(outputBuff, m);

                    data = outputBuff.ToArray();
                    // Emptied so the next message starts at offset zero.
                    outputBuff.SetLength(0);
                }

                transport.Send(t, data);

            }
            catch (System.Runtime.Serialization.SerializationException e)
            {
                log.Error("Buffer cannot be serialized!", e);
            }
            catch (InvalidOperationException e)
            {
                log.Error("Buffer cannot be serialized!", e);
            }

        }

        public void DataReceived(byte[] data, int offset, int length, TransportAddress t)
        {

            try
            {
                Message m;
                lock (inputBuff)
                {
                    // The input buffer is rewritten from the start and then cut to length, so
                    // bytes from a longer earlier message do not trail this one.
                    inputBuff.Seek(0, SeekOrigin.Begin);
                    inputBuff.Write(data, offset, length);

                    inputBuff.Position = 0;
                    inputBuff.SetLength(length);

                    XmlReaderSettings settings = new XmlReaderSettings();
                    // DTDs are prohibited and no resolver is set, so the document cannot pull in
                    // external entities.
                    settings.DtdProcessing = DtdProcessing.Prohibit;
                    settings.XmlResolver = null;
                    using (XmlReader reader = XmlReader.Create(inputBuff, settings))
                        m = (Message)formatter.Deserialize(reader);

                }
                // The container is called outside the lock, so another message can be decoded
                // meanwhile.
                container.MessageReceived(m, t);

            }
            catch (System.Runtime.Serialization.SerializationException e)
            {
                log.Warn("Message cannot be deserializad!!", e);
            }
            catch (InvalidOperationException e)
            {
                // XmlSerializer reports malformed XML or an unknown type as
                // InvalidOperationException; the message is logged and dropped.
                log.Warn("Message cannot be deserializad!!", e);
            }

        }
    }
}
