/*
 * Turns Marea protocol messages, transport addresses and service descriptions into bytes at a
 * given offset of a caller-supplied buffer, and turns those bytes back into objects. Each From*
 * writer returns how many bytes it wrote. Each To* reader instead reports through its out
 * parameter the absolute buffer position just past what it consumed, so readers chain by passing
 * that position straight into the next call. Messages are built from shared pieces in a fixed
 * order: a string via BasicTypes, often a primitive byte, then tagged transport addresses, or
 * arrays and values handed to MareaCoder. Writer and reader of each pair must keep the same field
 * order, because the bytes carry no field names or lengths beyond what each piece encodes.
 */
using System;
using Dalrezo.Coder;

using System.Net;
using log4net;

namespace Marea.Coder
{
    /// <summary>
    /// Converts some Marea objects to bytes
    /// </summary>
    public static partial class MareaTypes
    {
        /// <summary>
        /// Shared logger; here it is only used to note, at debug level, that a null transport
        /// address was written.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(MareaTypes));

        #region IPEndPoint
        /// <summary>
        /// Layout: the IP address as text through BasicTypes.FromString, then the port as a 2-byte
        /// short. The result is the string's byte count plus 2. Nothing here checks that the buffer
        /// has room.
        /// </summary>
        public static int FromIpEndPoint(IPEndPoint theIpEndPoint, byte[] buffer, int offset)
        {
            int bytesWritted = 0;
            IPAddress ip = theIpEndPoint.Address;
            bytesWritted += BasicTypes.FromString(ip.ToString(), buffer, offset);
            // The port is narrowed to short, so ports above 32767 are stored as negatives. For
            // example 50000 becomes -15536, and ToIpEndPoint's cast to ushort turns it back into
            // 50000.
            short port = (short)theIpEndPoint.Port;
            // The return value of FromShort is not used; the fixed width of 2 is added on the next
            // line instead.
            BasicTypes.FromShort(port, buffer, offset + bytesWritted);
            bytesWritted += 2;
            return bytesWritted;
        }
        /// <summary>
        /// Reads the address text and the port in the same order FromIpEndPoint wrote them. The
        /// local counter is relative to offset, but the out value is absolute.
        /// </summary>
        public static IPEndPoint ToIpEndPoint(byte[] buffer, int offset, out int bytesRead)
        {
            int bytesReaded = 0;
            string ip;
            bytesReaded += BasicTypes.ToString(buffer, bytesReaded + offset, out ip);
            short port = BasicTypes.ToShort(buffer, bytesReaded + offset);
            bytesReaded += 2;
            // This adds offset back in, so the caller gets a position, not a count. For example,
            // with offset 10 and a string taking 11 bytes, bytesRead becomes 10 + 11 + 2 = 23.
            bytesRead = bytesReaded + offset;
            // IPAddress.Parse throws FormatException when the decoded text is not a valid IPv4 or
            // IPv6 address.
            IPAddress iPAddress = IPAddress.Parse(ip);
            return new IPEndPoint(iPAddress, (ushort)port);
        }
        #endregion
        #region Publish
        /// <summary>
        /// Publish layout: the name string, one primitive byte, then the control transport address
        /// with its tag byte. Primitive is cast to byte, so only its low 8 bits are kept.
        /// </summary>
        public static int FromPublish(Publish message, byte[] buffer, int offset)
        {
            int bytesWritted = 0;
            bytesWritted += BasicTypes.FromString(message.name, buffer, (offset + bytesWritted));

            // The post-increment writes at the current end and advances the count in one step.
            // Every single-byte field in this class is written this way.
            buffer[offset + bytesWritted++] = (byte)message.primitive;
            bytesWritted += FromTransportAddress(message.control, buffer, (offset + bytesWritted));
            return bytesWritted;
        }

        /// <summary>
        /// bytesRead starts at offset and is used as a running absolute position. Values returned
        /// by BasicTypes.ToString are added to it as lengths, while nested To* calls overwrite it
        /// through their out parameter.
        /// </summary>
        public static Publish ToPublish(byte[] buffer, int offset, out int bytesRead)
        {
            Publish message = new Publish();
            bytesRead = offset;
            string name;
            bytesRead += BasicTypes.ToString(buffer, bytesRead, out name);
            message.name = name;
            message.primitive = (Primitive)buffer[bytesRead++];
            // The current position goes in and the new position comes back in the same variable,
            // which is why the nested reader must report an absolute position.
            message.control = ToTransportAddress(buffer, bytesRead, out bytesRead);
            return message;
        }
        #endregion

        #region TransportAddress
        /// <summary>
        /// Writes one tag byte and then the fields for that kind of address: 'I' is followed by the
        /// IP fields and 'S' by the serial fields. A null address is the single byte 'N'. Any other
        /// subclass throws before anything is written, because bytesWritted is still 0 at that
        /// point.
        /// </summary>
        public static int FromTransportAddress(TransportAddress ta, byte[] buffer, int offset)
        {
            int bytesWritted = 0;
            if(ta != null)
            {
                if(ta is IpTransportAddress)
                {
                    buffer[offset + bytesWritted++] = (byte)'I';
                    bytesWritted += FromIpTransportAddress(ta as IpTransportAddress, buffer, offset + bytesWritted);
                }
                else if (ta is SerialTransportAddress)
                {
                    buffer[offset + bytesWritted++] = (byte)'S';
                    bytesWritted += FromSerialTransportAddress(ta as SerialTransportAddress, buffer, offset + bytesWritted);
                }
                else
                {
                    throw new Exception("Message corrupted");
                }
            }
            else
            {
                buffer[offset + bytesWritted++] = (byte)'N';
                log.Debug("Null Transport Address");
            }
            return bytesWritted;
        }
        /// <summary>
        /// Mirrors FromTransportAddress. An unknown tag byte throws. For 'N' the position has
        /// already moved past the tag, so a null address consumes exactly one byte.
        /// </summary>
        public static TransportAddress ToTransportAddress(byte[] buffer, int offset, out int bytesRead)
        {
            bytesRead = offset;
            // The byte is widened to char so that it can be compared with the ASCII tag letters
            // written by FromTransportAddress.
            char type = (char)buffer[bytesRead++];
            if (type == 'I')
            {
                return ToIpTransportAddress(buffer, bytesRead, out bytesRead);
            }
            else if (type == 'S')
            {
                return ToSerialTransportAddress(buffer, bytesRead, out bytesRead);
            }
            else if (type == 'N')
            {
                return null;
            }
            else
            {
                throw new Exception("Message corrupted");
            }
        }
        #endregion
        #region IpTransportAddress
        /// <summary>
        /// IP transport layout: the endpoint from FromIpEndPoint, followed by one transport-mode
        /// byte. The initial 0 is simply replaced by the endpoint's byte count.
        /// </summary>
        public static int FromIpTransportAddress(IpTransportAddress ipta, byte[] buffer, int offset)
        {
            int bytesWritted = 0;
            bytesWritted = FromIpEndPoint(ipta.ipEndPoint, buffer, offset);
            buffer[offset + bytesWritted++] = (byte)ipta.transportMode;
            return bytesWritted;
        }
        /// <summary>
        /// The preset bytesRead is overwritten by ToIpEndPoint's absolute end position. The mode
        /// byte is read from there, so the result is correct for any offset.
        /// </summary>
        public static IpTransportAddress ToIpTransportAddress(byte[] buffer, int offset, out int bytesRead)
        {
            bytesRead = offset;
            IpTransportAddress ipta = new IpTransportAddress();
            ipta.ipEndPoint = ToIpEndPoint(buffer, offset, out bytesRead);
            ipta.transportMode = (TransportMode)buffer[bytesRead++];
            return ipta;
        }
        #endregion
        #region SerialTransportAddress
        /// <summary>
        /// Serial layout: a forceACK flag byte (1 or 0), the serial port name string, then the
        /// transport-mode byte. The flag comes first here, while for IP addresses the mode byte
        /// comes last.
        /// </summary>
        public static int FromSerialTransportAddress(SerialTransportAddress sta, byte[] buffer, int offset)
        {
            int bytesWritted = 0;
            buffer[offset + bytesWritted++] = (byte)(sta.forceACK ? 1 : 0);
            bytesWritted += BasicTypes.FromString(sta.serialport, buffer, offset + bytesWritted);
            buffer[offset + bytesWritted++] = (byte)sta.transportMode;
            return bytesWritted;
        }
        public static SerialTransportAddress ToSerialTransportAddress(byte[] buffer, int offset, out int bytesRead)
        {
            bytesRead = offset;
            SerialTransportAddress sta = new SerialTransportAddress();
            // Only a byte equal to exactly 1 reads as true; every other value, not just 0, yields
            // false.
            sta.forceACK = (buffer[bytesRead++] == 1 ? true : false);
            // The decoded string is written straight into the field through out, and its length
            // advances the position.
            bytesRead += BasicTypes.ToString(buffer, bytesRead, out sta.serialport);
            sta.transportMode = (TransportMode)buffer[bytesRead++];
            return sta;
        }
        #endregion

        #region Discover
        /// <summary>
        /// Discover carries no transport address, only the name string and the primitive byte, so
        /// it is one byte longer than its encoded name.
        /// </summary>
        public static int FromDiscover(Discover message, byte[] buffer, int offset)
        {
            int bytesWritted = BasicTypes.FromString(message.name, buffer, offset);
            buffer[offset + bytesWritted++] = (byte)message.primitive;
            return bytesWritted;
        }
        /// <summary>
        /// The reader consumes the same two fields in the same order and leaves bytesRead just past
        /// the primitive byte.
        /// </summary>
        public static Discover ToDiscover(byte[] buffer, int offset, out int bytesRead)
        {
            bytesRead = offset;
            Discover discover = new Discover();
            bytesRead += BasicTypes.ToString(buffer, bytesRead, out discover.name);
            discover.primitive = (Primitive)buffer[bytesRead++];
            return discover;
        }
        #endregion
        #region Unpublish
        /// <summary>
        /// Same byte layout as Publish. The bytes carry no message-kind marker here, so the caller
        /// must already know which To* method to use.
        /// </summary>
        public static int FromUnpublish(Unpublish message, byte[] buffer, int offset)
        {
            int bytesWritted = 0;
            bytesWritted += BasicTypes.FromString(message.name, buffer, (offset + bytesWritted));

            buffer[offset + bytesWritted++] = (byte)message.primitive;
            bytesWritted += FromTransportAddress(message.control, buffer, (offset + bytesWritted));
            return bytesWritted;
        }

        public static Unpublish ToUnpublish(byte[] buffer, int offset, out int bytesRead)
        {
            Unpublish message = new Unpublish();
            bytesRead = offset;
            bytesRead += BasicTypes.ToString(buffer, bytesRead, out message.name);
            message.primitive = (Primitive)buffer[bytesRead++];
            message.control = ToTransportAddress(buffer, bytesRead, out bytesRead);
            return message;
        }
        #endregion
        #region Subscribe
        /// <summary>
        /// Subscribe extends the Publish layout with a data array of transport addresses, written
        /// by MareaCoder.SerializeDefaultArray as a Vector after the control address.
        /// </summary>
        public static int FromSubscribe(Subscribe message, byte[] buffer, int offset)
        {
            int bytesWritted = 0;
            bytesWritted += BasicTypes.FromString(message.name, buffer, (offset + bytesWritted));

            buffer[offset + bytesWritted++] = (byte)message.primitive;
            bytesWritted += FromTransportAddress(message.control, buffer, (offset + bytesWritted));
            bytesWritted += MareaCoder.SerializeDefaultArray(message.data, buffer, offset+bytesWritted,
                MareaCoder.ArrayType.Vector);
            return bytesWritted;
        }
        /// <summary>
        /// Reads the name, the primitive and the control address, then decodes the data array with
        /// the same Vector kind that the writer used.
        /// </summary>
        public static Subscribe ToSubscribe(byte[] buffer, int offset, out int bytesRead)
        {
            Subscribe message = new Subscribe();
            bytesRead = offset;
            bytesRead += BasicTypes.ToString(buffer, bytesRead, out message.name);

            message.primitive = (Primitive)buffer[bytesRead++];
            message.control = ToTransportAddress(buffer, bytesRead, out bytesRead);

            // The decoder returns an object, which is treated as object[] here. Its elements are
            // then copied into a new TransportAddress[] so that message.data has the typed array.
            object o = MareaCoder.DeserializeDefaultArray(buffer, bytesRead, out bytesRead, MareaCoder.ArrayType.Vector);
            TransportAddress[] tas = new TransportAddress[((object[])o).Length];
            object[] tasO = (object[])o;
            // Array.Copy checks each reference while copying. Null elements copy as null, but an
            // element that is not a TransportAddress throws InvalidCastException.
            Array.Copy((Array)tasO, (Array)tas, tas.Length);
            message.data = tas;
            return message;
        }
        #endregion
        #region SubscribeACK
        /// <summary>
        /// SubscribeACK has no control address; its single data field is a transport address
        /// written right after the primitive byte.
        /// </summary>
        public static int FromSubscribeACK(SubscribeACK message, byte[] buffer, int offset)
        {
            int bytesWritted = 0;
            bytesWritted += BasicTypes.FromString(message.name, buffer, (offset + bytesWritted));

            buffer[offset + bytesWritted++] = (byte)message.primitive;
            bytesWritted += FromTransportAddress(message.data, buffer, (offset + bytesWritted));
            return bytesWritted;
        }
        /// <summary>
        /// Reads the same three fields in order. A data tag of 'N' leaves message.data null.
        /// </summary>
        public static SubscribeACK ToSubscribeACK(byte[] buffer, int offset, out int bytesRead)
        {
            SubscribeACK message = new SubscribeACK();
            bytesRead = offset;
            bytesRead += BasicTypes.ToString(buffer, bytesRead, out message.name);
            message.primitive = (Primitive)buffer[bytesRead++];
            message.data = ToTransportAddress(buffer, bytesRead, out bytesRead);
            return message;
        }
        #endregion
        #region Unsubscribe
        /// <summary>
        /// Unsubscribe writes two tagged transport addresses back to back, control first and then
        /// data. Either can be null and then takes just its one 'N' byte.
        /// </summary>
        public static int FromUnsubscribe(Unsubscribe message, byte[] buffer, int offset)
        {
            int bytesWritted = 0;
            bytesWritted += BasicTypes.FromString(message.name, buffer, (offset + bytesWritted));

            buffer[offset + bytesWritted++] = (byte)message.primitive;
            bytesWritted += FromTransportAddress(message.control, buffer, (offset + bytesWritted));
            bytesWritted += FromTransportAddress(message.data, buffer, (offset + bytesWritted));
            return bytesWritted;
        }
        /// <summary>
        /// The second ToTransportAddress starts at the position the first one returned, so the two
        /// addresses must be read in the same order they were written.
        /// </summary>
        public static Unsubscribe ToUnsubscribe(byte[] buffer, int offset, out int bytesRead)
        {
            Unsubscribe message = new Unsubscribe();
            bytesRead = offset;
            bytesRead += BasicTypes.ToString(buffer, bytesRead, out message.name);
            message.primitive = (Primitive)buffer[bytesRead++];
            message.control = ToTransportAddress(buffer, bytesRead, out bytesRead);
            message.data = ToTransportAddress(buffer, bytesRead, out bytesRead);
            return message;
        }
        #endregion
        #region SlowData
        /// <summary>
        /// SlowData: the name, the primitive byte, then the payload encoded by
        /// MareaCoder._Serialize with both boolean arguments true. ToSlowData passes true to
        /// _Deserialize, and the two sides must stay in step.
        /// </summary>
        public static int FromSlowData(SlowData message, byte[] buffer, int offset)
        {
            int bytesWritted = 0;
            bytesWritted += BasicTypes.FromString(message.name, buffer, (offset + bytesWritted));

            buffer[offset + bytesWritted++] = (byte)message.primitive;
            bytesWritted += MareaCoder._Serialize(message.data, true, buffer, offset + bytesWritted, true);
            return bytesWritted;
        }
        /// <summary>
        /// The payload reader reports its own absolute end position through out, which becomes this
        /// method's bytesRead.
        /// </summary>
        public static SlowData ToSlowData(byte[] buffer, int offset, out int bytesRead)
        {
            SlowData message = new SlowData();
            bytesRead = offset;
            bytesRead += BasicTypes.ToString(buffer, bytesRead, out message.name);
            message.primitive = (Primitive)buffer[bytesRead++];
            message.data = MareaCoder._Deserialize(buffer, true, bytesRead, out bytesRead);
            return message;
        }


        #endregion
        #region CallFunction
        /// <summary>
        /// CallFunction has no primitive byte. It writes the function name, a 4-byte invocation
        /// number, the reply transport address and the parameters as a Vector array. For example, a
        /// 9-byte name and a null reply give 9 + 4 + 1 bytes before the array.
        /// </summary>
        public static int FromCallFunction(CallFunction message, byte[] buffer, int offset)
        {
            int bytesWritted = BasicTypes.FromString(message.function, buffer, offset);
            // The return value of FromInt is not used; the fixed width of 4 is added just below.
            BasicTypes.FromInt(message.num_invocation, buffer, offset + bytesWritted);
            bytesWritted += 4;
            bytesWritted += FromTransportAddress(message.reply, buffer, (offset + bytesWritted));
            bytesWritted += MareaCoder.SerializeDefaultArray(message.parameters, buffer, offset + bytesWritted,
                MareaCoder.ArrayType.Vector);
            return bytesWritted;
        }

        /// <summary>
        /// Reads the fields in the writer's order: the name, then a 4-byte integer, then the reply
        /// address, then the parameter vector.
        /// </summary>
        public static CallFunction ToCallFunction(byte[] buffer, int offset, out int bytesRead)
        {
            bytesRead = offset;
            CallFunction function = new CallFunction();
            bytesRead += BasicTypes.ToString(buffer, bytesRead, out function.function);
            function.num_invocation = BasicTypes.ToInt(buffer, bytesRead);
            bytesRead += 4;
            function.reply = ToTransportAddress(buffer, bytesRead, out bytesRead);
            // Here the decoded array is cast directly to object[] and stored. Unlike ToSubscribe,
            // no element copy is needed because parameters is itself object[].
            function.parameters = (object[])MareaCoder.DeserializeDefaultArray(buffer, bytesRead, out bytesRead,
                MareaCoder.ArrayType.Vector);
            return function;
        }
        #endregion
        #region ReturnFunction
        /// <summary>
        /// ReturnFunction: the function name, the 4-byte invocation number, then the returned value
        /// through MareaCoder._Serialize. The flags are the same as SlowData's, so a null or typed
        /// value is left to that coder.
        /// </summary>
        public static int FromReturnFunction(ReturnFunction message, byte[] buffer, int offset)
        {
            int bytesWritted = BasicTypes.FromString(message.function, buffer, offset);
            BasicTypes.FromInt(message.num_invocation, buffer, offset + bytesWritted);
            bytesWritted += 4;
            bytesWritted += MareaCoder._Serialize(message.value, true, buffer, offset + bytesWritted, true);
            return bytesWritted;
        }

        /// <summary>
        /// Mirrors FromReturnFunction. The position after the name is advanced by exactly 4 for the
        /// integer before the value is decoded.
        /// </summary>
        public static ReturnFunction ToReturnFunction(byte[] buffer, int offset, out int bytesRead)
        {
            ReturnFunction function = new ReturnFunction();
            bytesRead = offset;
            bytesRead += BasicTypes.ToString(buffer, bytesRead, out function.function);
            function.num_invocation = BasicTypes.ToInt(buffer, bytesRead);
            bytesRead += 4;
            function.value = MareaCoder._Deserialize(buffer, true, bytesRead, out bytesRead);
            return function;
        }
        #endregion

        #region DialogueError
        /// <summary>
        /// Same shape as Publish (name, primitive byte, tagged address), with the address taken
        /// from publisherControlAddress.
        /// </summary>
        public static int FromDialogueError(DialogueError message, byte[] buffer, int offset)
        {
            int bytesWritted = 0;
            bytesWritted += BasicTypes.FromString(message.name, buffer, (offset + bytesWritted));

            buffer[offset + bytesWritted++] = (byte)message.primitive;
            bytesWritted += FromTransportAddress(message.publisherControlAddress, buffer, (offset + bytesWritted));
            return bytesWritted;
        }

        /// <summary>
        /// Reads the name, the primitive and the tagged address in the order FromDialogueError
        /// wrote them.
        /// </summary>
        public static DialogueError ToDialogueError(byte[] buffer, int offset, out int bytesRead)
        {
            DialogueError message = new DialogueError();
            bytesRead = offset;
            bytesRead += BasicTypes.ToString(buffer, bytesRead, out message.name);
            message.primitive = (Primitive)buffer[bytesRead++];
            message.publisherControlAddress = ToTransportAddress(buffer, bytesRead, out bytesRead);
            return message;
        }
        #endregion

        #region ServiceDescription
        /// <summary>
        /// ServiceDescription layout: Name and Description through FromNullableString, then four
        /// lists in the fixed order Variables, Events, Functions, Files. Each list is a single
        /// count byte, or 127 when the array is null, followed by its encoded elements.
        /// </summary>
        public static int FromServiceDescription(ServiceDescription description, byte[] buffer, int offset)
        {
            int bytesWritted = 0;
            bytesWritted += FromNullableString(description.Name, buffer, offset + bytesWritted);
            bytesWritted += FromNullableString(description.Description, buffer, offset + bytesWritted);
            
            if (description.Variables == null)
            {
                buffer[offset + bytesWritted++] = 127;
            }
            else
            {
                // The array length is narrowed to one byte, so the count field holds a value from
                // 0 to 255.
                buffer[offset + bytesWritted++] = (byte)description.Variables.Length;
                for (int i = 0; i < description.Variables.Length; i++)
                {
                    bytesWritted += MareaTypes.FromVariableDescription(description.Variables[i], buffer, offset + bytesWritted);
                }
            }
            
            if (description.Events == null)
            {
                buffer[offset + bytesWritted++] = 127;
            }
            else
            {
                buffer[offset + bytesWritted++] = (byte)description.Events.Length;
                for (int i = 0; i < description.Events.Length; i++)
                {
                    bytesWritted += MareaTypes.FromEventDescription(description.Events[i], buffer, offset + bytesWritted);
                }
            }
            
            if (description.Functions == null)
            {
                buffer[offset + bytesWritted++] = 127;
            }
            else
            {
                buffer[offset + bytesWritted++] = (byte)description.Functions.Length;
                for (int i = 0; i < description.Functions.Length; i++)
                {
                    bytesWritted += MareaTypes.FromFunctionDescription(description.Functions[i], buffer, offset + bytesWritted);
                }
            }
            
            if (description.Files == null)
            {
                buffer[offset + bytesWritted++] = 127;
            }
            else
            {
                buffer[offset + bytesWritted++] = (byte)description.Files.Length;
                for (int i = 0; i < description.Files.Length; i++)
                {
                    bytesWritted += MareaTypes.FromFileDescription(description.Files[i], buffer, offset + bytesWritted);
                }
            }
            
            return bytesWritted;
        }

        /// <summary>
        /// Reads the two nullable strings and then the four lists in the writer's order, reusing
        /// one size variable for each count byte.
        /// </summary>
        public static ServiceDescription ToServiceDescription(byte[] buffer, int offset, out int bytesRead)
        {
            ServiceDescription description = new ServiceDescription();
            bytesRead = offset;
            bytesRead += ToNullableString(buffer, bytesRead, out description.Name);
            bytesRead += ToNullableString(buffer, bytesRead, out description.Description);
            
            // The count byte is always consumed. A count of 0 gives an empty array, which stays
            // distinct from the null that 127 stands for.
            byte size = buffer[bytesRead++];
            if (size == 127)
            {
                description.Variables = null;
            }
            else
            {
                description.Variables = new VariableDescription[size];
                for (int i = 0; i < size; i++)
                {
                    // Each element reader takes the current absolute position and returns the next
                    // one, so the elements are read strictly in sequence.
                    description.Variables[i] = MareaTypes.ToVariableDescription(buffer, bytesRead, out bytesRead);
                }
            }
            
            size = buffer[bytesRead++];
            if (size == 127)
            {
                description.Events = null;
            }
            else
            {
                description.Events = new EventDescription[size];
                for (int i = 0; i < size; i++)
                {
                    description.Events[i] = MareaTypes.ToEventDescription(buffer, bytesRead, out bytesRead);
                }
            }
            size = buffer[bytesRead++];
            if (size == 127)
            {
                description.Functions = null;
            }
            else
            {
                description.Functions = new FunctionDescription[size];
                for (int i = 0; i < size; i++)
                {
                    description.Functions[i] = MareaTypes.ToFunctionDescription(buffer, bytesRead, out bytesRead);
                }
            }
            
            size = buffer[bytesRead++];
            if (size == 127)
            {
                description.Files = null;
            }
            else
            {
                description.Files = new FileDescription[size];
                for (int i = 0; i < size; i++)
                {
                    description.Files[i] = MareaTypes.ToFileDescription(buffer, bytesRead, out bytesRead);
                }
            }
            
            return description;
        }
        /// <summary>
        /// VariableDescription: three strings, Name, Description and Type. Each is either a
        /// BasicTypes string or, when null, the single byte 127.
        /// </summary>
        public static int FromVariableDescription(VariableDescription description, byte[] buffer, int offset)
        {
            int bytesWritted = 0;
            if (description.Name != null)
                bytesWritted += BasicTypes.FromString(description.Name, buffer, offset + bytesWritted);
            else
                buffer[offset + bytesWritted++] = 127;
            if (description.Description != null)
                bytesWritted += BasicTypes.FromString(description.Description, buffer, offset + bytesWritted);
            else
                buffer[offset + bytesWritted++] = 127;
            if (description.Type != null)
                bytesWritted += BasicTypes.FromString(description.Type, buffer, offset + bytesWritted);
            else
                buffer[offset + bytesWritted++] = 127;
            return bytesWritted;
        }

        /// <summary>
        /// For each field the reader peeks at the next byte without advancing. On 127 it sets the
        /// field to null and skips that one byte. Otherwise it decodes the whole string from that
        /// same position, so the peeked byte belongs to the string's own encoding.
        /// </summary>
        public static VariableDescription ToVariableDescription(byte[] buffer, int offset, out int bytesRead)
        {
            VariableDescription description = new VariableDescription();
            bytesRead = offset;
            // A non-null field is told apart from null only by this first byte, so an encoded
            // string must never begin with 127.
            byte b = buffer[bytesRead];
            if (b == 127)
            {
                description.Name = null;
                bytesRead += 1;
            }
            else
            {
                bytesRead += BasicTypes.ToString(buffer, bytesRead, out description.Name);
            }
            b = buffer[bytesRead];
            if (b == 127)
            {
                description.Description = null;
                bytesRead += 1;
            }
            else
            {
                bytesRead += BasicTypes.ToString(buffer, bytesRead, out description.Description);
            }
            b = buffer[bytesRead];
            if (b == 127)
            {
                description.Type = null;
                bytesRead += 1;
            }
            else
            {
                bytesRead += BasicTypes.ToString(buffer, bytesRead, out description.Type);
            }                
            return description;
        }


        /// <summary>
        /// EventDescription: six nullable strings in the fixed order Name, Description, Type,
        /// Units, MinRange, MaxRange. Each is a BasicTypes string, or the single byte 127 when
        /// null, and the range limits are kept as text.
        /// </summary>
        public static int FromEventDescription(EventDescription description, byte[] buffer, int offset)
        {
            int bytesWritted = 0;
            
            if(description.Name != null) 
                bytesWritted += BasicTypes.FromString(description.Name,buffer,offset+bytesWritted);
            else
                buffer[offset + bytesWritted++]=127;
            
            if(description.Description != null) 
                bytesWritted += BasicTypes.FromString(description.Description, buffer, offset+bytesWritted);
            else
                buffer[offset + bytesWritted++]=127;
            
            if(description.Type != null)             
                bytesWritted += BasicTypes.FromString(description.Type,buffer,offset+bytesWritted);
            else
                buffer[offset + bytesWritted++]=127;
            
            if(description.Units != null) 
                bytesWritted += BasicTypes.FromString(description.Units, buffer, offset+bytesWritted);
            else
                buffer[offset + bytesWritted++] = 127;
            
            if (description.MinRange != null) 
                bytesWritted += BasicTypes.FromString(description.MinRange, buffer, offset + bytesWritted);
            else
                buffer[offset + bytesWritted++] = 127;
            
            if (description.MaxRange != null) 
                bytesWritted += BasicTypes.FromString(description.MaxRange, buffer, offset + bytesWritted);
            else
                buffer[offset + bytesWritted++] = 127;
            
            return bytesWritted;
        }

        /// <summary>
        /// Uses the same peek-then-decide pattern as ToVariableDescription for all six fields. A
        /// null field advances the position by 1; a present field advances it by the string's
        /// length.
        /// </summary>
        public static EventDescription ToEventDescription(byte[] buffer, int offset, out int bytesRead)
        {
            EventDescription description=new EventDescription();
            bytesRead=offset;
            byte b=buffer[bytesRead];
            if(b==127)
            {
                description.Name = null;
                bytesRead += 1;
            }
            else
            {
                bytesRead += BasicTypes.ToString(buffer, bytesRead, out description.Name);
            }
            b = buffer[bytesRead];
            if (b == 127)
            {
                description.Description = null;
                bytesRead += 1;
            }
            else
            {
                bytesRead += BasicTypes.ToString(buffer, bytesRead, out description.Description);
            }
            b = buffer[bytesRead];
            if (b == 127)
            {
                description.Type = null;
                bytesRead += 1;
            }
            else
            {
                bytesRead += BasicTypes.ToString(buffer, bytesRead, out description.Type);
            }
            b = buffer[bytesRead];
            if (b == 127)
            {
                description.Units = null;
                bytesRead += 1;
            }
            else
            {
                bytesRead += BasicTypes.ToString(buffer, bytesRead, out description.Units);
            }
            b = buffer[bytesRead];
            if (b == 127)
            {
                description.MinRange = null;
                bytesRead += 1;
            }
            else
            {
                bytesRead += BasicTypes.ToString(buffer, bytesRead, out description.MinRange);
            }
            b = buffer[bytesRead];
            if (b == 127)
            {
                description.MaxRange = null;
                bytesRead += 1;
            }
            else
            {
                bytesRead += BasicTypes.ToString(buffer, bytesRead, out description.MaxRange);
            }
            return description;
        }

        /// <summary>
        /// FunctionDescription: three nullable strings (Name, Description, ReturnType), then a
        /// parameter list with a count byte, or 127 for null, followed by each
        /// ParameterDescription.
        /// </summary>
        public static int FromFunctionDescription(FunctionDescription description, byte[] buffer, int offset)
        {
            int bytesWritted = 0;
            if (description.Name != null)
                bytesWritted += BasicTypes.FromString(description.Name, buffer, offset + bytesWritted);
            else
                buffer[offset + bytesWritted++] = 127;
            if (description.Description != null)
                bytesWritted += BasicTypes.FromString(description.Description, buffer, offset + bytesWritted);
            else
                buffer[offset + bytesWritted++] = 127;
            if (description.ReturnType != null)
                bytesWritted += BasicTypes.FromString(description.ReturnType, buffer, offset + bytesWritted);
            else
                buffer[offset + bytesWritted++] = 127;
            if (description.parameters == null)
            {
                buffer[offset + bytesWritted++] = 127;
            }
            else
            {
                buffer[offset + bytesWritted++] = (byte)description.parameters.Length;
                for (int i = 0; i < description.parameters.Length; i++)
                {
                    bytesWritted += MareaTypes.FromParameterDescription(description.parameters[i], buffer, offset + bytesWritted);
                }
            }
            return bytesWritted;
        }

        /// <summary>
        /// The first three fields use the peek pattern, but the parameter count byte below is
        /// consumed with a post-increment whether or not it is 127.
        /// </summary>
        public static FunctionDescription ToFunctionDescription(byte[] buffer, int offset, out int bytesRead)
        {
            FunctionDescription description = new FunctionDescription();
            bytesRead = offset;
            byte b = buffer[bytesRead];
            if (b == 127)
            {
                description.Name = null;
                bytesRead += 1;
            }
            else
            {
                bytesRead += BasicTypes.ToString(buffer, bytesRead, out description.Name);
            }
            b = buffer[bytesRead];
            if (b == 127)
            {
                description.Description = null;
                bytesRead += 1;
            }
            else
            {
                bytesRead += BasicTypes.ToString(buffer, bytesRead, out description.Description);
            }
            b = buffer[bytesRead];
            if (b == 127)
            {
                description.ReturnType = null;
                bytesRead += 1;
            }
            else
            {
                bytesRead += BasicTypes.ToString(buffer, bytesRead, out description.ReturnType);
            }
            // As in ToServiceDescription, a 127 here means a null array, while 0 yields an empty
            // ParameterDescription array.
            byte size = buffer[bytesRead++];
            if (size == 127)
            {
                description.parameters = null;
            }
            else
            {
                description.parameters = new ParameterDescription[size];
                for (int i = 0; i < size; i++)
                {
                    description.parameters[i] = MareaTypes.ToParameterDescription(buffer, bytesRead, out bytesRead);
                }
            }
            return description;
        }

        /// <summary>
        /// ParameterDescription writes its three strings through the FromNullableString helper
        /// instead of the inline 127 checks. ToParameterDescription reads them back with
        /// ToNullableString in the same order: Name, Description, Type.
        /// </summary>
        public static int FromParameterDescription(ParameterDescription description, byte[] buffer, int offset)
        {
            int bytesWritted = 0;
            bytesWritted += FromNullableString(description.Name, buffer, offset + bytesWritted);
            bytesWritted += FromNullableString(description.Description, buffer, offset + bytesWritted);
            bytesWritted += FromNullableString(description.Type, buffer, offset + bytesWritted);
            return bytesWritted;
        }

        /// <summary>
        /// Each ToNullableString result is added to the running absolute position, exactly like
        /// BasicTypes.ToString elsewhere.
        /// </summary>
        public static ParameterDescription ToParameterDescription(byte[] buffer, int offset, out int bytesRead)
        {
            ParameterDescription description = new ParameterDescription();
            bytesRead = offset;
            bytesRead += ToNullableString(buffer, bytesRead, out description.Name);
            bytesRead += ToNullableString(buffer, bytesRead, out description.Description);
            bytesRead += ToNullableString(buffer, bytesRead, out description.Type);
            return description;
        }
        #endregion
    }
}
