/*
 * Encodes and decodes the three gateway messages to and from a byte buffer, handing each field to
 * MareaTypes or MareaCoder. Every From method writes its fields one after another starting at
 * offset and returns the number of bytes it wrote. Every To method reads the same fields in the
 * same order. Through bytesRead it reports the absolute buffer position just past the last field,
 * which is an end position rather than a count.
 */
using log4net;

namespace Marea.Coder
{
    public static class GatewayTypes
    {
        private static readonly ILog log = LogManager.GetLogger("Marea.Coder.GatewayTypes");

        /// <summary>
        /// Layout is the control address followed by the id address, and ToGatewayDiscover reads
        /// them back in that order.
        /// </summary>
        public static int FromGatewayDiscover(GatewayDiscover message, byte[] buffer, int offset)
        {
            int position = 0;
            position += MareaTypes.FromTransportAddress(message.control, buffer, offset + position);
            position += MareaTypes.FromTransportAddress(message.id, buffer, offset + position);
            return position;
        }

        /// <summary>
        /// bytesRead starts at offset and each read moves it forward. If each address took 6 bytes,
        /// an offset of 10 would leave bytesRead at 22.
        /// </summary>
        public static GatewayDiscover ToGatewayDiscover(byte[] buffer, int offset, out int bytesRead)
        {
            bytesRead = offset;
            GatewayDiscover m = new GatewayDiscover();
            m.control = MareaTypes.ToTransportAddress(buffer, bytesRead, out bytesRead);
            m.id = MareaTypes.ToTransportAddress(buffer, bytesRead, out bytesRead);
            return m;
        }

        public static int FromGatewayPublish(GatewayPublish message, byte[] buffer, int offset)
        {
            int position = 0;
            position += MareaTypes.FromTransportAddress(message.control, buffer, offset + position);
            position += MareaTypes.FromTransportAddress(message.id, buffer, offset + position);
            return position;
        }

        public static GatewayPublish ToGatewayPublish(byte[] buffer, int offset, out int bytesRead)
        {
            bytesRead = offset;
            GatewayPublish m = new GatewayPublish();
            m.control = MareaTypes.ToTransportAddress(buffer, bytesRead, out bytesRead);
            m.id = MareaTypes.ToTransportAddress(buffer, bytesRead, out bytesRead);
            return m;
        }

        /// <summary>
        /// Only the wrapped Message is written, and the return value counts the bytes MareaCoder
        /// wrote past offset.
        /// </summary>
        public static int FromGatewayMessage(GatewayMessage message, byte[] buffer, int offset)
        {
            int position = 0;
            position += MareaCoder._Serialize(message.m, true, buffer, position + offset, true);
            return position;
        }

        public static GatewayMessage ToGatewayMessage(byte[] buffer, int offset, out int bytesRead)
        {
            bytesRead = offset;
            GatewayMessage m = new GatewayMessage();
            // The decoded object is cast to Message, so any other object at this position throws
            // InvalidCastException.
            m.m = (Message)MareaCoder._Deserialize(buffer, true, bytesRead, out bytesRead);
            return m;
        }
    }
}
