/*
 * Converts objects to and from a compact byte format in which each value may be tagged with a
 * one-byte type id, and passes those bytes between a transport and a service container. Serialize
 * and _Serialize choose an encoder from the runtime type's full name. Primitives, their
 * one-dimensional arrays and a fixed set of Marea message types get their own ids and encoders in
 * BasicTypes, MareaTypes, FileProtocolTypes and GatewayTypes; other objects fall back to
 * reflection, writing an optional type name and then the instance fields in GetFields order.
 * Deserialize runs the same path backwards: _Deserialize(bool) turns an id into a Type,
 * _Deserialize(Type) picks the decoder, and names are resolved through FindInAssemblies, which
 * admits only types that IsMessageType accepts. Start must run before Send or DataReceived, since
 * it supplies the transport and the container that both use.
 */
using System;
using Dalrezo.Coder;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using log4net;

namespace Marea.Coder
{
    /// <summary>
    /// Coder plugged into the Marea stack: Send serializes an outgoing Message and hands the bytes
    /// to the transport, and DataReceived deserializes incoming bytes and passes the result to the
    /// container. All encoding and decoding lives in static methods, so they can also be called
    /// without an instance.
    /// </summary>
    public class MareaCoder : Marea.ICoder
    {
        /// <summary>
        /// Single named logger shared by all instances; each debug message below is guarded by
        /// IsDebugEnabled, so no message strings are built when debug logging is off.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger("Marea.Coder");

        /// <summary>
        /// Size of the scratch buffer that Serialize allocates for one message. An object needing
        /// more bytes makes a write past the end throw IndexOutOfRangeException, because no write
        /// checks the remaining room.
        /// </summary>
        private static readonly int MAX_SERIALIZED_SIZE = 150000;


        /// <summary>
        /// Set by Start and used by Send; until Start runs it is null, so Send fails.
        /// </summary>
        protected ITransport transport;
        /// <summary>
        /// Reference to container to add new messages and control main lifecycle
        /// </summary>
        protected IServiceContainer container;

        /// <summary>
        /// Static, so it is shared by every MareaCoder in the process; FindInAssemblies reads it
        /// before scanning assemblies, and Stop clears it.
        /// </summary>
        protected static Dictionary<string, Type> classToTypeCache = new Dictionary<string, Type>();

        /// <summary>
        /// Selects the layout used by SerializeDefaultArray and DeserializeDefaultArray, and so
        /// decides which id the enclosing call writes: 0x7E for an ArrayList, 0x80 for any other
        /// array.
        /// </summary>
        public enum ArrayType
        {
            /// <summary>
            /// An ArrayList: count, then each element with its own id, in the same layout as a
            /// top-level value.
            /// </summary>
            ArrayList = 0,
            /// <summary>
            /// An array of any element type outside the fixed list: count, element type name, then
            /// each element with a one-byte prefix.
            /// </summary>
            Vector = 1
        }

        /// <summary>
        /// Serializes an objec to an array of byte
        /// </summary>
        /// <param name="o">Object to be serialized</param>
        /// <returns>Number of bytes written to the buffer</returns>
        public static int _Serialize(object o,bool _id,byte[] buffer,int offset,bool InsertName)
        {
            // Absolute write position, starting at offset; the method returns bytesWritten -
            // offset, the number of bytes this call added, so nested calls can add their result to
            // the caller's position.
            int bytesWritten = offset;
            // Type id for this value. It is written only when _id is true; with _id false the
            // reader must already know the type from the field it is filling.
            byte t=0;
            // A null writes the 0x7F marker whatever _id says. DeserializeClass relies on this
            // when it checks the first byte of a reference field for 0x7F.
            if (o == null)
            {
                buffer[bytesWritten++] = 0x7F;
                // Returns 1 directly; a null has nothing but the marker.
                return 1;
            }
            // Runtime type, not the declared one, decides the encoding: an object held in an
            // Object field is written as whatever it really is.
            Type ot = o.GetType();

            // Arrays are matched on the whole full name below; everything else is matched segment
            // by segment on its namespace path.
            if (ot.IsArray == false)
            {
                // Splits the full name on dots: "System.Net.IPEndPoint" gives
                // ["System","Net","IPEndPoint"] and "Marea.Publish" gives ["Marea","Publish"], so
                // type[1] is the class name for types directly in System or Marea.
                String[] type = ot.FullName.Split('.');

                

                // Only types whose first namespace segment is System or Marea can get a dedicated
                // id; types in any other namespace go straight to the reflection fallback.
                switch (type[0])
                {
                       
                    case "System":
                        // For types directly in System, type[1] is the type name, which selects a
                        // fixed-size or string encoder; for nested namespaces it is the namespace,
                        // as with Net and Collections.
                        switch (type[1])
                        {
                            case "Net":
                                #region System.Net
                                // Only IPEndPoint has its own id in System.Net; any other
                                // System.Net type is written field by field by reflection.
                                if (type[2] == "IPEndPoint")
                                {
                                    t = 0x20;
                                    if (_id) buffer[bytesWritten++]=t;
                                    IPEndPoint ep = o as IPEndPoint;
                                    // MareaTypes.FromIpEndPoint returns the bytes it wrote, which
                                    // move the position on.
                                    bytesWritten += MareaTypes.FromIpEndPoint(ep, buffer, bytesWritten);
                                }
                                else
                                    bytesWritten += _SerializeUnkownClassCase(o,_id,buffer, bytesWritten, InsertName);
                                #endregion System.Net
                                break;
                            case "Collections":
                                // A non-generic ArrayList is written with id 0x7E and its elements
                                // each with their own id, so it can hold mixed types.
                                if (type[2] == "ArrayList")
                                {
                                    t = 0x7E;
                                    if (_id) buffer[bytesWritten++]=t;
                                    bytesWritten += SerializeDefaultArray(o, buffer, bytesWritten, ArrayType.ArrayList);
                                }
                                else if (type[2] == "Generic")
                                    throw new NotSupportedException("System.Collections.Generic classes are not supported!!!");
                                else
                                    bytesWritten += _SerializeUnkownClassCase(o, _id, buffer, bytesWritten, InsertName); 
                                break;

                            case "Int32":
                                // Example with _id true at offset 0: the value 42 writes 0x01 at
                                // position 0 and the int into positions 1 to 4, and the method
                                // returns 5.
                                t = 0x01;
                                if (_id) buffer[bytesWritten++]=t;
                                Int32 int32 = (Int32)o;
                                // BasicTypes.FromInt returns nothing that is used here, so the
                                // caller adds the fixed width of 4 itself; the same pattern holds
                                // for the other fixed-width writers below.
                                BasicTypes.FromInt(int32, buffer, bytesWritten);
                                bytesWritten += 4;
                                break;

                            case "UInt32":
                                t = 0x02;
                                if (_id) buffer[bytesWritten++]=t;
                                UInt32 uint32 = (UInt32)o;
                                BasicTypes.FromUInt(uint32, buffer, bytesWritten);
                                bytesWritten += 4;
                                break;

                            case "Int16":
                                t = 0x03;
                                if (_id) buffer[bytesWritten++]=t;
                                Int16 int16 = (Int16)o;
                                BasicTypes.FromShort(int16, buffer, bytesWritten);
                                bytesWritten += 2;
                                break;

                            case "UInt16":
                                t = 0x04;
                                if (_id) buffer[bytesWritten++]=t;
                                UInt16 uint16 = (UInt16)o;
                                BasicTypes.FromUShort(uint16, buffer, bytesWritten);
                                bytesWritten += 2;
                                break;

                            case "Int64":
                                t = 0x05;
                                if (_id) buffer[bytesWritten++]=t;
                                Int64 i64 = (Int64)o;
                                BasicTypes.FromLong(i64, buffer, bytesWritten);
                                bytesWritten += 8;
                                break;

                            case "Single":
                                t = 0x06;
                                if (_id) buffer[bytesWritten++]=t;
                                float f = (float)o;
                                // Unlike the integer writers, FromFloat returns the number of
                                // bytes it wrote, and that count moves the position on.
                                bytesWritten += BasicTypes.FromFloat(f, buffer, bytesWritten);
                                break;

                            case "Double":
                                t = 0x07;
                                if (_id) buffer[bytesWritten++]=t;
                                double d = (double)o;
                                bytesWritten += BasicTypes.FromDouble(d, buffer, bytesWritten);
                                break;

                            case "Char":
                                t = 0x08;
                                if (_id) buffer[bytesWritten++]=t;
                                char c = (char)o;
                                // A char takes one byte: it is cast to byte, and the reader widens
                                // that byte back to char.
                                buffer[bytesWritten++] = (byte)c;
                                break;

                            case "String":
                                t = 0x09;
                                if (_id) buffer[bytesWritten++]=t;
                                string s = (string)o;
                                // FromString returns its own length in bytes, since the encoded
                                // size of a string depends on its contents.
                                bytesWritten += BasicTypes.FromString(s, buffer, bytesWritten);
                                break;

                            case "DateTime":
                                t = 0x0A;
                                if (_id) buffer[bytesWritten++]=t;
                                DateTime dt = (DateTime)o;
                                // A DateTime takes a fixed 8 bytes; the reader advances by the
                                // same 8.
                                BasicTypes.FromDateTime(dt, buffer, bytesWritten);
                                bytesWritten += 8;
                                break;

                            case "Byte":
                                t = 0x0B;
                                if (_id) buffer[bytesWritten++]=t;
                                // A Byte is copied as is: one byte, after the id if there is one.
                                buffer[bytesWritten++] = (Byte)o;
                                break;

                            case "Boolean":
                                t = 0x0C;
                                if (_id) buffer[bytesWritten++]=t;
                                bool b = (bool)o;
                                BasicTypes.FromBoolean(b, buffer, bytesWritten);
                                // FromBoolean writes one byte, so the position moves by 1.
                                bytesWritten++;
                                break;

                            default:
                                // Types directly in System with no case above, such as enums or
                                // structs declared there, are written field by field by
                                // reflection.
                                bytesWritten += _SerializeUnkownClassCase(o, _id, buffer, bytesWritten, InsertName); //o is a normal class
                                break;
                        }
                        break;
                    case "Marea":
                        // Marea.FileProtocol types are matched on type[2], their class name; the
                        // other Marea types are matched on type[1].
                        if (type[1] == "FileProtocol")
                        {
                            #region Marea.FileProtocol
                            switch (type[2])
                            {
                                case "DTU":
                                    t = 0x17;
                                    if (_id) buffer[bytesWritten++]=t;
                                    // Each file protocol message is written by its own
                                    // FileProtocolTypes encoder, which returns the byte count.
                                    bytesWritten += FileProtocolTypes.FromDTU(o as Marea.FileProtocol.DTU, buffer, bytesWritten);
                                    break;
                                case "StatusRequest":
                                    t = 0x18;
                                    if (_id) buffer[bytesWritten++]=t;
                                    bytesWritten += FileProtocolTypes.FromStatusRequest(o as Marea.FileProtocol.StatusRequest, buffer, bytesWritten);
                                    break;
                                case "TransferDescription":
                                    t = 0x19;
                                    if (_id) buffer[bytesWritten++]=t;
                                    bytesWritten += FileProtocolTypes.FromTransferDescription(o as Marea.FileProtocol.TransferDescription, buffer, bytesWritten);
                                    break;
                                case "Nack":
                                    t = 0x1A;
                                    if (_id) buffer[bytesWritten++]=t;
                                    bytesWritten += FileProtocolTypes.FromNack(o as Marea.FileProtocol.Nack, buffer, bytesWritten);
                                    break;
                                case "Done":
                                    t = 0x1B;
                                    if (_id) buffer[bytesWritten++]=t;
                                    bytesWritten += FileProtocolTypes.FromDone(o as Marea.FileProtocol.Done, buffer, bytesWritten);
                                    break;
                                case "Quit":
                                    t = 0x1C;
                                    if (_id) buffer[bytesWritten++]=t;
                                    bytesWritten += FileProtocolTypes.FromQuit(o as Marea.FileProtocol.Quit, buffer, bytesWritten);
                                    break;
                                case "GetUpdate":
                                    t = 0x1D;
                                    if (_id) buffer[bytesWritten++]=t;
                                    bytesWritten += FileProtocolTypes.FromGetUpdate(o as Marea.FileProtocol.GetUpdate, buffer, bytesWritten);
                                    break;
                                default:
                                    // A file protocol class with no dedicated id falls back to the
                                    // reflection path.
                                    bytesWritten += _SerializeUnkownClassCase(o, _id, buffer, bytesWritten, InsertName); //o is a normal class
                                    break;
                            }
                            #endregion Marea.FileProtocol
                        }
                        else
                        {
                            // The protocol messages directly in Marea: each gets a fixed id and a
                            // MareaTypes or GatewayTypes encoder. The ids must match the table in
                            // _Deserialize(byte[], bool, ...), because the reader maps each id
                            // back to the same type.
                            switch (type[1])
                            {
                                case "Publish":
                                    t = 0x0D;
                                    if (_id) buffer[bytesWritten++]=t;
                                    // The "as" cast only turns o into the declared type; that type
                                    // was already chosen from the full name, so the cast matches
                                    // the object.
                                    bytesWritten += MareaTypes.FromPublish(o as Publish, buffer, bytesWritten);
                                    break;

                                case "Discover":
                                    t = 0x0E;
                                    if (_id) buffer[bytesWritten++]=t;
                                    bytesWritten += MareaTypes.FromDiscover(o as Discover, buffer, bytesWritten);
                                    break;

                                case "Unpublish":
                                    t = 0x0F;
                                    if (_id) buffer[bytesWritten++]=t;
                                    bytesWritten += MareaTypes.FromUnpublish(o as Unpublish, buffer, bytesWritten);
                                    break;

                                case "Subscribe":
                                    t = 0x10;
                                    if (_id) buffer[bytesWritten++]=t;
                                    bytesWritten += MareaTypes.FromSubscribe(o as Subscribe, buffer, bytesWritten);
                                    break;

                                case "SubscribeACK":
                                    t = 0x11;
                                    if (_id) buffer[bytesWritten++]=t;
                                    bytesWritten += MareaTypes.FromSubscribeACK(o as SubscribeACK, buffer, bytesWritten);
                                    break;

                                case "Unsubscribe":
                                    t = 0x12;
                                    if (_id) buffer[bytesWritten++]=t;
                                    bytesWritten += MareaTypes.FromUnsubscribe(o as Unsubscribe, buffer, bytesWritten);
                                    break;

                                case "SlowData":
                                    t = 0x13;
                                    if (_id) buffer[bytesWritten++]=t;
                                    bytesWritten += MareaTypes.FromSlowData(o as SlowData, buffer, bytesWritten);
                                    break;

                                case "DialogueError":
                                    t = 0x14;
                                    if (_id) buffer[bytesWritten++]=t;
                                    bytesWritten += MareaTypes.FromDialogueError(o as DialogueError, buffer, bytesWritten);
                                    break;

                                case "CallFunction":
                                    t = 0x15;
                                    if (_id) buffer[bytesWritten++]=t;
                                    bytesWritten += MareaTypes.FromCallFunction(o as CallFunction, buffer, bytesWritten);
                                    break;

                                case "ReturnFunction":
                                    t = 0x16;
                                    if (_id) buffer[bytesWritten++]=t;
                                    bytesWritten += MareaTypes.FromReturnFunction(o as ReturnFunction, buffer, bytesWritten);
                                    break;

                                case "IpTransportAddress":
                                    t = 0x1E;
                                    if (_id) buffer[bytesWritten++]=t;
                                    // Transport addresses have their own ids, so fields declared
                                    // as Marea.TransportAddress, which SerializeClass writes with
                                    // an id, can hold either kind.
                                    bytesWritten += MareaTypes.FromIpTransportAddress(o as IpTransportAddress, buffer, bytesWritten);
                                    break;

                                case "SerialTransportAddress":
                                    t = 0x1F;
                                    if (_id) buffer[bytesWritten++]=t;
                                    bytesWritten += MareaTypes.FromSerialTransportAddress(o as SerialTransportAddress, buffer, bytesWritten);
                                    break;

                                case "ServiceDescription":
                                    t = 0x21;
                                    if (_id) buffer[bytesWritten++]=t;
                                    bytesWritten += MareaTypes.FromServiceDescription(o as ServiceDescription, buffer, bytesWritten);
                                    break;
                                #region Gateway classes
                                case "GatewayMessage":
                                    t = 0x22;
                                    if (_id) buffer[bytesWritten++] = t;
                                    // The gateway messages have their own ids and use the
                                    // GatewayTypes encoders.
                                    bytesWritten += GatewayTypes.FromGatewayMessage(o as GatewayMessage, buffer, bytesWritten);
                                    break;
                                case "GatewayDiscover":
                                    t = 0x23;
                                    if (_id) buffer[bytesWritten++] = t;
                                    bytesWritten += GatewayTypes.FromGatewayDiscover(o as GatewayDiscover, buffer, bytesWritten);
                                    break;
                                case "GatewayPublish":
                                    t = 0x24;
                                    if (_id) buffer[bytesWritten++] = t;
                                    bytesWritten += GatewayTypes.FromGatewayPublish(o as GatewayPublish, buffer, bytesWritten);
                                    break;
                                #endregion
                                default:
                                    // A type directly in Marea with no dedicated id, including any
                                    // new message class, falls back to reflection with its name
                                    // written.
                                    bytesWritten += _SerializeUnkownClassCase(o, _id, buffer, bytesWritten, InsertName); //o is a normal class
                                    break;
                            }
                        }
                        break;
                    default:
                        // Any namespace other than System or Marea ends up here.
                        bytesWritten += _SerializeUnkownClassCase(o, _id, buffer, bytesWritten, InsertName); //o is a normal class
                        break;
                }
            }
            else
            {
                // Matching on FullName covers only one-dimensional arrays of the listed element
                // types; arrays of anything else fall to the default case.
                switch (ot.FullName)
                {
                    case "System.Int32[]":
                        // Every typed array below uses the same layout: the id, a 4-byte element
                        // count written by FromInt, then the elements back to back. Example: new
                        // int[]{7, 8} with _id true takes 1 + 4 + 4 + 4 = 13 bytes.
                        t = 0x81;
                        if (_id) buffer[bytesWritten++]=t;
                        Int32[] int32s = o as Int32[];
                        BasicTypes.FromInt(int32s.Length, buffer, bytesWritten);
                        bytesWritten += 4;
                        foreach (Int32 int32 in int32s)
                        {
                            BasicTypes.FromInt(int32, buffer, bytesWritten);
                            bytesWritten += 4;
                        }
                        break;

                    case "System.UInt32[]":
                        t = 0x82;
                        if (_id) buffer[bytesWritten++]=t;
                        UInt32[] uint32s = o as UInt32[];
                        // The count is written with FromInt even for unsigned and narrow element
                        // types, so every array count takes 4 bytes and is read back by ToInt.
                        BasicTypes.FromInt(uint32s.Length, buffer, bytesWritten);
                        bytesWritten += 4;
                        foreach (UInt32 uint32 in uint32s)
                        {
                            BasicTypes.FromUInt(uint32, buffer, bytesWritten);
                            bytesWritten += 4;
                        }
                        break;

                    case "System.Int16[]":
                        // Example: new short[]{1, 2} with _id true takes 1 + 4 + 2 + 2 = 9 bytes.
                        t = 0x83;
                        if (_id) buffer[bytesWritten++]=t;
                        Int16[] int16s = o as Int16[];
                        BasicTypes.FromInt(int16s.Length, buffer, bytesWritten);
                        bytesWritten += 4;
                        foreach (Int16 int16 in int16s)
                        {
                            BasicTypes.FromShort(int16, buffer, bytesWritten);
                            bytesWritten += 2;
                        }
                        break;

                    case "System.UInt16[]":
                        t = 0x84;
                        if (_id) buffer[bytesWritten++]=t;
                        UInt16[] uint16s = o as UInt16[];
                        BasicTypes.FromInt(uint16s.Length, buffer, bytesWritten);
                        bytesWritten += 4;
                        foreach (UInt16 uint16 in uint16s)
                        {
                            BasicTypes.FromUShort(uint16, buffer, bytesWritten);
                            bytesWritten += 2;
                        }
                        break;

                    case "System.Int64[]":
                        t = 0x85;
                        if (_id) buffer[bytesWritten++]=t;
                        Int64[] int64s = o as Int64[];
                        BasicTypes.FromInt(int64s.Length, buffer, bytesWritten);
                        bytesWritten += 4;
                        foreach (Int64 int64 in int64s)
                        {
                            BasicTypes.FromLong(int64, buffer, bytesWritten);
                            bytesWritten += 8;
                        }
                        break;

                    case "System.Single[]":
                        t = 0x86;
                        if (_id) buffer[bytesWritten++]=t;
                        float[] floats = o as float[];
                        BasicTypes.FromInt(floats.Length, buffer, bytesWritten);
                        bytesWritten += 4;
                        foreach (float f in floats)
                        {
                            // Float and double elements add the width each writer reports, as the
                            // single values above do.
                            bytesWritten += BasicTypes.FromFloat(f, buffer, bytesWritten);
                        }
                        break;

                    case "System.Double[]":
                        t = 0x87;
                        if (_id) buffer[bytesWritten++]=t;
                        double[] doubles = o as double[];
                        BasicTypes.FromInt(doubles.Length, buffer, bytesWritten);
                        bytesWritten += 4;
                        foreach (double d in doubles)
                        {
                            bytesWritten += BasicTypes.FromDouble(d, buffer, bytesWritten);
                        }
                        break;

                    case "System.Char[]":
                        t = 0x88;
                        if (_id) buffer[bytesWritten++]=t;
                        char[] chars = o as char[];
                        BasicTypes.FromInt(chars.Length, buffer, bytesWritten);
                        bytesWritten += 4;
                        foreach (char c in chars)
                        {
                            // One byte per char, the same as a single char.
                            buffer[bytesWritten++] = (Byte)c;
                        }
                        break;

                    case "System.String[]":
                        t = 0x89;
                        if (_id) buffer[bytesWritten++]=t;
                        string[] strings = o as string[];
                        BasicTypes.FromInt(strings.Length, buffer, bytesWritten);
                        bytesWritten += 4;
                        foreach (string s in strings)
                        {
                            // Each string element writes its own length-dependent size, which
                            // FromString returns.
                            bytesWritten += BasicTypes.FromString(s, buffer, bytesWritten);
                        }
                        break;

                    case "System.DateTime[]":
                        t = 0x8A;
                        if (_id) buffer[bytesWritten++]=t;
                        DateTime[] dts = o as DateTime[];
                        BasicTypes.FromInt(dts.Length, buffer, bytesWritten);
                        bytesWritten += 4;
                        foreach (DateTime dt in dts)
                        {
                            BasicTypes.FromDateTime(dt, buffer, bytesWritten);
                            bytesWritten += 8;
                        }
                        break;

                    case "System.Byte[]":
                        t = 0x8B;
                        if (_id) buffer[bytesWritten++]=t;
                        byte[] bytes = o as byte[];
                        BasicTypes.FromInt(bytes.Length, buffer, bytesWritten);
                        bytesWritten += 4;
                        foreach (Byte b in bytes)
                        {
                            // Bytes are copied one at a time after the count; an empty array
                            // writes only the id and a count of zero.
                            buffer[bytesWritten++] = b;
                        }
                        break;

                    case "System.Boolean[]":
                        t = 0x8C;
                        if (_id) buffer[bytesWritten++]=t;
                        bool[] bools = o as bool[];
                        BasicTypes.FromInt(bools.Length, buffer, bytesWritten);
                        bytesWritten += 4;
                        foreach (bool b in bools)
                        {
                            BasicTypes.FromBoolean(b, buffer, bytesWritten);
                            bytesWritten++;
                        }
                        break;

                    default:
                        if (log.IsDebugEnabled)
                            log.Debug("Serializing an unknown type class (array)");
                        // Object arrays of other element types, including arrays of Marea message
                        // classes, get 0x80 and the per-element layout of SerializeDefaultArray.
                        t = 0x80;
                        if (_id) buffer[bytesWritten++]=t;
                        bytesWritten += SerializeDefaultArray(o, buffer, bytesWritten,ArrayType.Vector);
                        break;
                }
            }
            // Returns the size of this value alone, excluding the bytes that were already in the
            // buffer before offset.
            return bytesWritten - offset;
        }

        /// <summary>
        /// Fallback for any object with no dedicated encoder: the 0x00 id if _id is set, then the
        /// optional type name and the fields. The 0x00 tells _Deserialize to read a type name next.
        /// </summary>
        private static int _SerializeUnkownClassCase(object o, bool _id,byte[] buffer, int offset, bool insertName)
        {
            if (log.IsDebugEnabled)
                log.Debug("Serializing an unknown type class");

            int bytesWritten=0;
            // The id goes at offset + 0, so bytesWritten counts from zero here, unlike in
            // _Serialize, which counts from offset.
            if (_id) buffer[offset + bytesWritten++] = 0x00;
            // Whether a name follows depends on insertName and on the base type; the reader's 0x00
            // case always expects one.
            bytesWritten += SerializeDefault(o, buffer, offset + bytesWritten, insertName);
            return bytesWritten;
        }

        /// <summary>
        /// Serializes an objec to an array of byte
        /// </summary>
        /// <param name="o">Object to be serialized</param>
        /// <returns>An array od bytes with the object serialized</returns>
        public static Byte[] Serialize(Object o)
        {
            // Writes into a fixed scratch buffer and then copies out exactly the bytes used, so
            // the returned array has no padding. Example: Serialize(42) returns a 5-byte array
            // starting with 0x01.
            byte[] buffer = new byte[MAX_SERIALIZED_SIZE];

            int bytes_written = 0;
            
            // A top-level value is written with its id and, for reflected classes, its name, so
            // Deserialize can rebuild it with no type known in advance.
            bytes_written += _Serialize(o, true, buffer, bytes_written,true);

            byte[] tmp_buffer = new byte[bytes_written];
            Array.Copy(buffer, tmp_buffer, bytes_written);
            return tmp_buffer;
        }

        /// <summary>
        /// Writes the full type name first when asked, or when the base type is abstract. Structs
        /// and enums derive from the abstract ValueType and Enum, so they get their name even with
        /// InsertName false, which is the case the non-primitive value-type check in
        /// _Deserialize(Type) reads back.
        /// </summary>
        public static int SerializeDefault(object o, byte[] buffer, int offset, bool InsertName)
        {
            int bytesWritten=0;
            
            if (InsertName || o.GetType().BaseType.IsAbstract)  //name insertion
            {
                // The name is written without "[]" or other decoration, as Type.FullName gives it,
                // and FindInAssemblies looks it up by that string.
                bytesWritten += BasicTypes.FromString(o.GetType().FullName, buffer, offset);
            }

            // The fields follow the name directly, with no length prefix, so the reader has to
            // decode each field to find where the object ends.
            bytesWritten += SerializeClass(o, buffer, offset + bytesWritten);
            return bytesWritten;
        }

        public static int SerializeDefaultArray(object o, byte[] buffer, int offset,ArrayType arraytype)
        {
            // Absolute position; the method returns the bytes it added, as _Serialize does.
            int bytesWritten = offset;
            switch (arraytype)
            {
                case ArrayType.ArrayList:
                    // ArrayList layout: count, then each element written by _Serialize with id and
                    // name, so elements can be of any supported type or null (0x7F).
                    ArrayList objs = o as ArrayList;
                    BasicTypes.FromInt(objs.Count, buffer, bytesWritten);
                    bytesWritten += 4;
                    foreach (object obj in objs)
                    {
                        object ob = obj;
                        // Each element returns its own size, which moves the position on past it.
                        bytesWritten += _Serialize(ob, true, buffer, bytesWritten,true);
                    }
                    break;
                case ArrayType.Vector:
                    // Relies on array covariance: an array of a reference element type, such as
                    // Publish[], can be viewed as object[].
                    object[] objects = o as object[];

                    //Write the number of elements of the array

                    BasicTypes.FromInt(objects.Length, buffer, bytesWritten);
                    // The count is written before the element type name, and
                    // DeserializeDefaultArray reads them in that order.
                    bytesWritten += 4;

                    //Write in string format the type of the array
                    string ArrayFullType=o.GetType().FullName;
                    // Cutting the last two characters turns a one-dimensional array name into its
                    // element name, for example "Marea.Foo[]" into "Marea.Foo".
                    ArrayFullType= ArrayFullType.Substring(0,ArrayFullType.Length-2);//We remove the [] of the array

                    // The element type name lets the reader create an array of the right element
                    // type, not just object[].
                    bytesWritten+= BasicTypes.FromString(ArrayFullType, buffer, bytesWritten);

                    foreach (object obj in objects)
                    {
                        object ob = obj;
                        
                        if (ob == null)
                        {
                            // A null element is the single byte 0x7F, which the reader's default
                            // case passes to _Deserialize and gets back as null.
                            bytesWritten += _Serialize(null , true, buffer, bytesWritten, true);
                        }
                        else 
                        {
                            if (ob.GetType().FullName == ArrayFullType)//The first byte is to differenciate between this two cases
                            {
                                // An element whose type is exactly the array's element type is
                                // marked 0xFF and written by SerializeDefault with its name; the
                                // reader skips the 0xFF and reads with _id false, which takes the
                                // name-reading 0x00 path.
                                buffer[bytesWritten++]=0xFF;
                                bytesWritten += SerializeDefault(ob, buffer, bytesWritten, true);                                
                            }
                            else
                            {
                                //It is necessary to insert the name 
                                bytesWritten += _Serialize(ob, true, buffer, bytesWritten, true);
                            }
                        }
                        
                    }
                    break;
            }
            // Size of the array's payload, excluding the id, which the caller wrote.
            return bytesWritten - offset;
        }

        /// <summary>
        /// Serialize all fields of objects
        /// </summary>
        /// <param name="o"></param>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public static int SerializeClass(object o, byte[] buffer, int offset)
        {
            // Fields are written one after another with no names or tags, so the reader must see
            // the same fields in the same GetFields order; adding, removing or reordering an
            // instance field changes the format. Private fields are included, and so are fields
            // inherited from base classes that GetFields returns.
            int bytesWritten = offset;
            FieldInfo[] fields = o.GetType().GetFields(BindingFlags.Instance
                               | BindingFlags.Public | BindingFlags.NonPublic);
            foreach (FieldInfo field in fields)
            {
                // Fields declared as Object or Marea.TransportAddress can hold several concrete
                // types, so they are written with a type id, and DeserializeClass reads them the
                // same way.
                if (field.FieldType.FullName == "Marea.TransportAddress" || field.FieldType.FullName == "System.Object")
                {
                    // With InsertName false, a reflected class in such a field carries its name
                    // only when its base type is abstract.
                    bytesWritten += _Serialize(field.GetValue(o), true, buffer, bytesWritten, false);
                }
                else
                {
                    // A reference written without its type id is preceded by 0x00, as a null one is
                    // written as 0x7F, so that a value beginning with 0x7F is not read as a null.
                    object value = field.GetValue(o);
                    if (value != null && !field.FieldType.IsValueType) buffer[bytesWritten++] = 0x00;
                    // With _id false the field's declared type tells the reader what to decode;
                    // value types have no marker byte and are decoded straight from their first
                    // byte.
                    bytesWritten += _Serialize(value, false, buffer, bytesWritten, false);
                }
            }

            // Bytes added by all fields together.
            return bytesWritten - offset;
        }

        public static object Deserialize(byte[] buffer)
        {
            int bytesRead;
            // Top-level decoding starts at offset 0 and expects a type id first, matching
            // Serialize; the count of bytes read is not needed here, so it is dropped.
            return _Deserialize(buffer, true, 0, out bytesRead);
        }


        public static object _Deserialize(byte[] buffer,bool _id, int offset, out int bytesRead)
        {
            // Absolute read position. Passing bytesRead both as the offset and as the out argument
            // in the calls below works because the offset is copied by value before the callee
            // sets the out parameter.
            bytesRead = offset;

            object o = null;
            
            // With _id false no byte is read and byteType stays 0x00, so the value is taken to
            // start with a type name. SerializeDefaultArray uses this for elements marked 0xFF.
            byte byteType=0x00;
            if (_id)
                byteType = buffer[bytesRead++];

            string type;
                        // Each id maps to the Type that _Serialize wrote it for, and the typed
                        // overload decodes the payload. An id missing from this switch leaves o
                        // null, having read only the id byte.
                        switch (byteType)
            {
                    case 0x00:
                        // A reflected object: the length-prefixed full name comes first, and then
                        // DeserializeDefault resolves it and reads the fields.
                        bytesRead += BasicTypes.ToString(buffer, bytesRead, out type);
                        o = DeserializeDefault(buffer, bytesRead,type, out bytesRead);
                        break;
                    case 0x80:
                        // 0x80 and 0x7E are read by DeserializeDefaultArray, which reads the count
                        // itself.
                        o = DeserializeDefaultArray(buffer, bytesRead, out bytesRead,ArrayType.Vector);
                        break;
                    case 0x7E:
                        o = DeserializeDefaultArray(buffer, bytesRead, out bytesRead,ArrayType.ArrayList);
                        break;
                    case 0x7F:
                        // A null carries nothing after its marker, so the position stays just past
                        // it.
                        o = null;
                        break;
                    case 0x01:
                        // The primitive ids 0x01 to 0x0C go to the typed overload, which reads the
                        // fixed-size or string payload.
                        o = _Deserialize(buffer, typeof(System.Int32), bytesRead, out bytesRead);
                        break;
                    case 0x02:
                        o = _Deserialize(buffer, typeof(System.UInt32), bytesRead, out bytesRead);
                        break;
                    case 0x03:
                        o = _Deserialize(buffer, typeof(System.Int16), bytesRead, out bytesRead);
                        break;
                    case 0x04:
                        o = _Deserialize(buffer, typeof(System.UInt16), bytesRead, out bytesRead);
                        break;
                    case 0x05:
                        o = _Deserialize(buffer, typeof(System.Int64), bytesRead, out bytesRead);
                        break;
                    case 0x06:
                        o = _Deserialize(buffer, typeof(System.Single), bytesRead, out bytesRead);
                        break ;
                    case 0x07:
                        o = _Deserialize(buffer, typeof(System.Double), bytesRead, out bytesRead);
                        break;
                    case 0x08:
                        o = _Deserialize(buffer, typeof(System.Char), bytesRead, out bytesRead);
                        break;
                    case 0x09:
                        o = _Deserialize(buffer, typeof(System.String), bytesRead, out bytesRead);
                        break;
                    case 0x0A:
                        o = _Deserialize(buffer, typeof(System.DateTime), bytesRead, out bytesRead);
                        break;
                    case 0x0B:
                        o = _Deserialize(buffer, typeof(System.Byte), bytesRead, out bytesRead);
                        break;
                    case 0x0C:
                        o = _Deserialize(buffer, typeof(System.Boolean), bytesRead, out bytesRead);
                        break;
                    case 0x0D:
                        // The Marea message ids, from 0x0D upwards, are decoded by the same
                        // per-type readers the writer used.
                        o = _Deserialize(buffer, typeof(Publish), bytesRead, out bytesRead);
                        break;
                    case 0x0E:
                        o = _Deserialize(buffer, typeof(Discover), bytesRead, out bytesRead);
                        break;
                    case 0x0F:
                        o = _Deserialize(buffer, typeof(Unpublish), bytesRead, out bytesRead);
                        break;
                    case 0x10:
                        o = _Deserialize(buffer, typeof(Subscribe), bytesRead, out bytesRead);
                        break;
                    case 0x11:
                        o = _Deserialize(buffer, typeof(SubscribeACK), bytesRead, out bytesRead);
                        break;
                    case 0x12:
                        o = _Deserialize(buffer, typeof(Unsubscribe), bytesRead, out bytesRead);
                        break;
                    case 0x13:
                        o = _Deserialize(buffer, typeof(SlowData), bytesRead, out bytesRead);
                        break;
                    case 0x14:
                        o = _Deserialize(buffer, typeof(DialogueError), bytesRead, out bytesRead);
                        break;
                    case 0x15:
                        o = _Deserialize(buffer, typeof(CallFunction), bytesRead, out bytesRead);
                        break;
                    case 0x16:
                        o = _Deserialize(buffer, typeof(ReturnFunction), bytesRead, out bytesRead);
                        break;
                    case 0x17:
                        o = _Deserialize(buffer, typeof(Marea.FileProtocol.DTU), bytesRead, out bytesRead);
                        break;
                    case 0x18:
                        o = _Deserialize(buffer, typeof(Marea.FileProtocol.StatusRequest), bytesRead, out bytesRead);
                        break;
                    case 0x19:
                        o = _Deserialize(buffer, typeof(Marea.FileProtocol.TransferDescription), bytesRead, out bytesRead);
                        break;
                    case 0x1A:
                        o = _Deserialize(buffer, typeof(Marea.FileProtocol.Nack), bytesRead, out bytesRead);
                        break;
                    case 0x1B:
                        o = _Deserialize(buffer, typeof(Marea.FileProtocol.Done), bytesRead, out bytesRead);
                        break;
                    case 0x1C:
                        o = _Deserialize(buffer, typeof(Marea.FileProtocol.Quit), bytesRead, out bytesRead);
                        break;
                    case 0x1D:
                        o = _Deserialize(buffer, typeof(Marea.FileProtocol.GetUpdate), bytesRead, out bytesRead);
                        break;
                    case 0x1E:
                        o = _Deserialize(buffer, typeof(IpTransportAddress), bytesRead, out bytesRead);
                        break;
                    case 0x1F:
                        o = _Deserialize(buffer, typeof(SerialTransportAddress), bytesRead, out bytesRead);
                        break;
                    case 0x20:
                        o = _Deserialize(buffer, typeof(System.Net.IPEndPoint), bytesRead, out bytesRead);
                        break;
                    case 0x21:
                        o = _Deserialize(buffer, typeof(ServiceDescription), bytesRead, out bytesRead);
                        break;
                    #region Gateway
                    case 0x22:
                        o = _Deserialize(buffer, typeof(GatewayMessage), bytesRead, out bytesRead);
                        break;
                    case 0x23:
                        o = _Deserialize(buffer, typeof(GatewayDiscover), bytesRead, out bytesRead);
                        break;
                    case 0x24:
                        o = _Deserialize(buffer, typeof(GatewayPublish), bytesRead, out bytesRead);
                        break;
                        #endregion
                    case 0x81:
                        // Typed array ids are the single-value ids plus 0x80, for example 0x01 for
                        // Int32 and 0x81 for Int32[].
                        o = _Deserialize(buffer, typeof(Int32[]), bytesRead, out bytesRead);
                        break;
                    case 0x82:
                        o = _Deserialize(buffer, typeof(UInt32[]), bytesRead, out bytesRead);
                        break;
                    case 0x83:
                        o = _Deserialize(buffer, typeof(Int16[]), bytesRead, out bytesRead);
                        break;
                    case 0x84:
                        o = _Deserialize(buffer, typeof(UInt16[]), bytesRead, out bytesRead);
                        break;
                    case 0x85:
                        o = _Deserialize(buffer, typeof(Int64[]), bytesRead, out bytesRead);
                        break;
                    case 0x86:
                        o = _Deserialize(buffer, typeof(float[]), bytesRead, out bytesRead);
                        break ;
                    case 0x87:
                        o = _Deserialize(buffer, typeof(double[]), bytesRead, out bytesRead);
                        break;
                    case 0x88:
                        o = _Deserialize(buffer, typeof(char[]), bytesRead, out bytesRead);
                        break;
                    case 0x89:
                        o = _Deserialize(buffer, typeof(string[]), bytesRead, out bytesRead);
                        break;
                    case 0x8A:
                        o = _Deserialize(buffer, typeof(DateTime[]), bytesRead, out bytesRead);
                        break;
                    case 0x8B:
                        o = _Deserialize(buffer, typeof(Byte[]), bytesRead, out bytesRead);
                        break;
                    case 0x8C:
                        o = _Deserialize(buffer, typeof(bool[]), bytesRead, out bytesRead);
                        break;
            }
            // Returns null for a 0x7F, for an unknown id and for a name that cannot be resolved;
            // callers cannot tell these cases apart.
            return o;
        }

        /// <summary>
        /// Decodes a value whose type is already known, either from an id or from a field's
        /// declared type. The return value is the object; bytesRead is the absolute position after
        /// it.
        /// </summary>
        public static object _Deserialize(byte[] buffer, Type t, int offset, out int bytesRead)
        {
            bytesRead = offset;
            
            if (t.IsValueType && !t.IsPrimitive && t != typeof(DateTime)) // an enum or struct: written with its name, as its base class is abstract
            {
                string name;
                // The name written before a struct or enum is read only to skip past it; the
                // declared type t decides what is built.
                bytesRead += BasicTypes.ToString(buffer, bytesRead, out name);
                return DeserializeDefault(buffer, bytesRead, t.FullName, out bytesRead);
            }
            if (t.IsArray == false)
            {
                // Same segment dispatch as _Serialize, so a type is decoded by the decoder
                // matching the encoder that wrote it.
                string[] type = t.FullName.Split('.');

                switch (type[0])
                {


                    case "System":
                        switch (type[1])
                        {
                            case "Net":
                                #region System.Net
                                // Only IPEndPoint has a dedicated decoder in System.Net; other
                                // types there are read field by field by name.
                                if (t.FullName == "System.Net.IPEndPoint")
                                {
                                    IPEndPoint ep = MareaTypes.ToIpEndPoint(buffer, bytesRead, out bytesRead);
                                    return ep;
                                }

                                #endregion System.Net
                                if (log.IsDebugEnabled)
                                    log.Debug("Deserializing an unknown type class");

                                // No type name is read here: DeserializeDefault is given
                                // t.FullName, so the bytes must hold only the fields.
                                object netObject = DeserializeDefault(buffer, bytesRead, t.FullName, out bytesRead);
                                return netObject;

                            case "Boolean":
                                // Boolean takes one byte, matching FromBoolean on the writing
                                // side.
                                bool b = BasicTypes.ToBoolean(buffer, bytesRead);
                                bytesRead++;
                                return b;

                            case "Int32":
                                // Fixed-width integers are read at the current position, and the
                                // reader then adds their width, 4, 2 or 8 bytes, as the writer
                                // did.
                                Int32 int32 = BasicTypes.ToInt(buffer, bytesRead);
                                bytesRead += 4;
                                return int32;

                            case "UInt32":
                                UInt32 uint32 = BasicTypes.ToUInt(buffer, bytesRead);
                                bytesRead += 4;
                                return uint32;

                            case "Int16":
                                Int16 int16 = BasicTypes.ToShort(buffer, bytesRead);
                                bytesRead += 2;
                                return int16;

                            case "UInt16":
                                UInt16 uint16 = BasicTypes.ToUShort(buffer, bytesRead);
                                bytesRead += 2;
                                return uint16;

                            case "Int64":
                                Int64 i64 = BasicTypes.ToLong(buffer, bytesRead);
                                bytesRead += 8;
                                return i64;

                            case "Single":
                                float f = BasicTypes.ToFloat(buffer, bytesRead, out bytesRead);
                                return f;

                            case "Double":
                                double d = BasicTypes.ToDouble(buffer, bytesRead, out bytesRead);
                                return d;

                            case "Char":
                                // A char is read back from a single byte.
                                char c = (char)buffer[bytesRead++];
                                return c;

                            case "String":
                                string s;
                                // ToString returns the number of bytes it consumed, including its
                                // length prefix, which is added to the position.
                                bytesRead += BasicTypes.ToString(buffer, bytesRead, out s);
                                return s;

                            case "DateTime":
                                // DateTime takes 8 bytes, as on the writing side.
                                DateTime dt = BasicTypes.ToDateTime(buffer, bytesRead);
                                bytesRead += 8;
                                return dt;

                            case "Byte":
                                Byte by = buffer[bytesRead++];
                                return by;
                            default:
                                if (log.IsDebugEnabled)
                                    log.Debug("Deserializing an unknown type class");

                                // Types directly in System with no case above, such as primitives
                                // without their own id, are read field by field under their full
                                // name.
                                object no = DeserializeDefault(buffer, bytesRead, t.FullName, out bytesRead);
                                return no;//ERROR de tipo de datos básico
                        }
                    case "Marea":
                        if (type[1] == "FileProtocol")
                        {
                            #region Marea.FileProtocol
                            switch (type[2])
                            {
                                case "DTU":
                                    // File protocol messages use the FileProtocolTypes reader for
                                    // their class, which also sets the new position.
                                    Marea.FileProtocol.DTU dtu = FileProtocolTypes.ToDTU(buffer, bytesRead, out bytesRead);
                                    return dtu;

                                case "StatusRequest":
                                    Marea.FileProtocol.StatusRequest statusRequest= FileProtocolTypes.ToStatusRequest(buffer, bytesRead, out bytesRead);
                                    return statusRequest;

                                case "TransferDescription":
                                    Marea.FileProtocol.TransferDescription transferDescription = FileProtocolTypes.ToTransferDescription(buffer, bytesRead, out bytesRead);
                                    return transferDescription;

                                case "Nack":
                                    Marea.FileProtocol.Nack nack = FileProtocolTypes.ToNack(buffer, bytesRead, out bytesRead);
                                    return nack;

                                case "Done":
                                    Marea.FileProtocol.Done done = FileProtocolTypes.ToDone(buffer, bytesRead, out bytesRead);
                                    return done;

                                case "Quit":
                                    Marea.FileProtocol.Quit quit = FileProtocolTypes.ToQuit(buffer, bytesRead, out bytesRead);
                                    return quit;

                                case "GetUpdate":
                                    Marea.FileProtocol.GetUpdate getUpdate = FileProtocolTypes.ToGetUpdate(buffer, bytesRead, out bytesRead);
                                    return getUpdate;
                                default:
                                    if (log.IsDebugEnabled)
                                        log.Debug("Deserializing an unknown type class");

                                    // A file protocol class with no dedicated reader is decoded by
                                    // reflection.
                                    object no = DeserializeDefault(buffer, bytesRead, t.FullName, out bytesRead);
                                    return no;//ERROR de tipo de datos básico
                            }
                            #endregion Marea.FileProtocol
                        }
                        else
                        {
                            switch (type[1])
                            {
                                #region publish messages
                                case "IpTransportAddress":
                                    // The concrete transport address types are what
                                    // TransportAddress fields decode to, through their ids 0x1E
                                    // and 0x1F.
                                    IpTransportAddress ita = MareaTypes.ToIpTransportAddress(buffer, bytesRead, out bytesRead);
                                    return ita;
                                case "SerialTransportAddress":
                                    SerialTransportAddress sta = MareaTypes.ToSerialTransportAddress(buffer, bytesRead, out bytesRead);
                                    return sta;

                                case "Publish":
                                    // Each Marea message reader returns the message and the
                                    // position after it through its out argument.
                                    Publish publish = MareaTypes.ToPublish(buffer, bytesRead, out bytesRead);
                                    return publish;

                                case "Discover":
                                    Discover discover = MareaTypes.ToDiscover(buffer, bytesRead, out bytesRead);
                                    return discover;

                                case "Unpublish":
                                    Unpublish unpublish = MareaTypes.ToUnpublish(buffer, bytesRead, out bytesRead);
                                    return unpublish;
                                case "Subscribe":
                                    Subscribe subscribe = MareaTypes.ToSubscribe(buffer, bytesRead, out bytesRead);
                                    return subscribe;

                                case "SubscribeACK":
                                    SubscribeACK subscribeACK = MareaTypes.ToSubscribeACK(buffer, bytesRead, out bytesRead);
                                    return subscribeACK;
                                case "Unsubscribe":
                                    Unsubscribe unsubscribe = MareaTypes.ToUnsubscribe(buffer, bytesRead, out bytesRead);
                                    return unsubscribe;

                                case "SlowData":
                                    SlowData slowData = MareaTypes.ToSlowData(buffer, bytesRead, out bytesRead);
                                    return slowData;
                                #endregion
                                #region dialogue messages
                                case "DialogueError":
                                    DialogueError dialogueError = MareaTypes.ToDialogueError(buffer, bytesRead, out bytesRead);
                                    return dialogueError;

                                case "CallFunction":
                                    CallFunction callFunctionData = MareaTypes.ToCallFunction(buffer, bytesRead, out bytesRead);
                                    return callFunctionData;

                                case "ReturnFunction":
                                    ReturnFunction returnFunction = MareaTypes.ToReturnFunction(buffer, bytesRead, out bytesRead);
                                    return returnFunction;
                                #endregion 
                                case "ServiceDescription":
                                    ServiceDescription serviceDescription = MareaTypes.ToServiceDescription(buffer, bytesRead, out bytesRead);
                                    return serviceDescription;
                                #region Gateway
                                case "GatewayMessage":
                                    // The gateway messages use the GatewayTypes readers, matching
                                    // the writer's gateway ids.
                                    GatewayMessage gatewayMessage = GatewayTypes.ToGatewayMessage(buffer, bytesRead, out bytesRead);
                                    return gatewayMessage;
                                case "GatewayDiscover":
                                    GatewayDiscover gatewayDiscover = GatewayTypes.ToGatewayDiscover(buffer, bytesRead, out bytesRead);
                                    return gatewayDiscover;
                                case "GatewayPublish":
                                    GatewayPublish gatewayPublish = GatewayTypes.ToGatewayPublish(buffer, bytesRead, out bytesRead);
                                    return gatewayPublish;
                                #endregion
                                default:
                                    if (log.IsDebugEnabled)
                                        log.Debug("Deserializing an unknown type class");

                                    // A class directly in Marea with no dedicated reader is
                                    // rebuilt by reflection from its full name.
                                    object no = DeserializeDefault(buffer, bytesRead, t.FullName, out bytesRead);
                                    return no;//ERROR de tipo de datos básico
                            }
                        }
                    default:
                        {
                            if (log.IsDebugEnabled)
                                log.Debug("Deserializing an unknown type class");
                            // Types from any other namespace are rebuilt by reflection from the
                            // field's declared type name.
                            object no = DeserializeDefault(buffer, bytesRead, t.FullName, out bytesRead);
                            return no;
                        }
                } // switch type.[0]
             }  
            else // is array
            {
                // Typed arrays mirror the writer: a 4-byte count read by ToInt, then that many
                // elements of fixed or self-described size.
                switch (t.FullName)
                {
                    case "System.Int32[]":
                        Int32[] int32s;
                        {
                            // The count sets the size of the new array directly; with a count of
                            // zero the loop does not run and an empty array is returned.
                            int l = BasicTypes.ToInt(buffer, bytesRead);
                            bytesRead += 4;
                            
                            int32s = new Int32[l];
                            for (int i = 0; i < l; i++)
                            {
                                int32s[i] = BasicTypes.ToInt(buffer, bytesRead);
                                bytesRead += 4;
                            }
                            return int32s;
                        }
                    case "System.UInt32[]":
                        UInt32[] uint32s;
                        {
                            int l = BasicTypes.ToInt(buffer, bytesRead);
                            bytesRead += 4;

                            uint32s = new UInt32[l];
                            for (int i = 0; i < l; i++)
                            {
                                uint32s[i] = BasicTypes.ToUInt(buffer, bytesRead);
                                bytesRead += 4;
                            }
                            return uint32s;
                        }
                    case "System.Int16[]":
                        Int16[] int16s;
                        {
                            int l = BasicTypes.ToInt(buffer, bytesRead);
                            bytesRead += 4;

                            int16s = new Int16[l];
                            for (int i = 0; i < l; i++)
                            {
                                int16s[i] = BasicTypes.ToShort(buffer, bytesRead);
                                bytesRead += 2;
                            }
                            return int16s;
                        }
                    case "System.UInt16[]":
                        UInt16[] uint16s;
                        {
                            int l = BasicTypes.ToInt(buffer, bytesRead);
                            bytesRead += 4;

                            uint16s = new UInt16[l];
                            for (int i = 0; i < l; i++)
                            {
                                uint16s[i] = BasicTypes.ToUShort(buffer, bytesRead);
                                bytesRead += 2;
                            }
                            return uint16s;
                        }
                    case "System.Int64[]":
                        Int64[] int64s;
                        {
                            int l = BasicTypes.ToInt(buffer, bytesRead);
                            bytesRead += 4;

                            int64s = new Int64[l];
                            for (int i = 0; i < l; i++)
                            {
                                int64s[i] = BasicTypes.ToLong(buffer, bytesRead);
                                bytesRead += 8;
                            }
                            return int64s;
                        }
                    case "System.Single[]":
                        float[] floats;
                        {
                            int l = BasicTypes.ToInt(buffer, bytesRead);
                            bytesRead += 4;

                            floats = new float[l];
                            for (int i = 0; i < l; i++)
                            {
                                // Each ToFloat call advances bytesRead itself, so the loop does
                                // not add a width.
                                floats[i] = BasicTypes.ToFloat(buffer, bytesRead, out bytesRead);
                            }
                            return floats;
                        }
                    case "System.Double[]":
                        double[] doubles;
                        {
                            int l = BasicTypes.ToInt(buffer, bytesRead);
                            bytesRead += 4;

                            doubles = new double[l];
                            for (int i = 0; i < l; i++)
                            {
                                doubles[i] = BasicTypes.ToDouble(buffer, bytesRead, out bytesRead);
                            }
                            return doubles;
                        }
                    case "System.Char[]":
                        char[] chars;
                        {
                            int l = BasicTypes.ToInt(buffer, bytesRead);
                            bytesRead += 4;

                            chars = new char[l];
                            for (int i = 0; i < l; i++)
                            {
                                // Each char comes from one byte, as SerializeDefaultArray and
                                // _Serialize wrote it.
                                chars[i] = (char)buffer[bytesRead++];
                            }
                            return chars;
                        }
                    case "System.String[]":
                        {
                            int l = BasicTypes.ToInt(buffer, bytesRead);
                            bytesRead += 4;

                            //I use an ArrayList and the convert it to an array
                            //Because of I am not able to create a new instance of a array to only one
                            //dimension
                            string[] strings = (string[])Array.CreateInstance(typeof(string), l);
                            ArrayList alstr = new ArrayList();
                            for (int i = 0; i < l; i++)
                            {
                                string s;
                                bytesRead += BasicTypes.ToString(buffer, bytesRead, out s);
                                alstr.Add(s);
                            }

                            // The strings read are copied from the ArrayList into the typed array
                            // in order, so index i holds the i-th string written.
                            Array aux = alstr.ToArray();
                            int j = 0;
                            foreach (object s in aux)
                            {
                                strings[j++] = (string)s;
                            }
                            return strings;

                        }

                    case "System.DateTime[]":
                        DateTime[] dts;
                        {
                            int l = BasicTypes.ToInt(buffer, bytesRead);
                            bytesRead += 4;

                            dts = new DateTime[l];
                            for (int i = 0; i < l; i++)
                            {
                                // Each DateTime takes 8 bytes.
                                dts[i] = BasicTypes.ToDateTime(buffer, bytesRead);
                                bytesRead += 8;
                            }
                            return dts;
                        }
                    case "System.Byte[]":
                        Byte[] bytes;
                        {
                            int l = BasicTypes.ToInt(buffer, bytesRead);
                            bytesRead += 4;

                            bytes = new byte[l];
                            for (int i = 0; i < l; i++)
                            {
                                // Bytes are copied one at a time from the buffer after the count.
                                bytes[i] = buffer[bytesRead++];
                            }
                            return bytes;
                        }
                    case "System.Boolean[]":
                        bool[] bools;
                        {
                            int l = BasicTypes.ToInt(buffer, bytesRead);
                            bytesRead += 4;

                            bools = new bool[l];
                            for (int i = 0; i < l; i++)
                            {
                                // One byte per bool, decoded by ToBoolean.
                                bools[i] = BasicTypes.ToBoolean(buffer, bytesRead);
                                bytesRead++;
                            }
                            return bools;
                        }
                    default:
                        {
                            if (log.IsDebugEnabled)
                                log.Debug("Deserializing an unknown type class (array)");
                            int m = 0;
                            // Arrays of other element types use the per-element layout of
                            // SerializeDefaultArray, whose new position comes back through m.
                            object no = DeserializeDefaultArray(buffer, bytesRead, out m,ArrayType.Vector);
                            bytesRead = m;
                            return no;
                        }

                }// switch Type.FullName
            }

        }

        /// <summary>
        /// Rebuilds an object of type t by reading its fields in GetFields order, which must be the
        /// same order SerializeClass used for the same type. The return value is the object;
        /// bytesRead ends after the last field.
        /// </summary>
        public static Object DeserializeClass(byte[] buffer, Type t, int offset, out int bytesRead)
        {
            bytesRead = offset;

            int bytesreadbeforeread = 0; //Ayuda en el caso del TransportAddress 
            
            //We only deserialize with _id = true when t is Object or
            // t is an abstract type

            object o=null;

            // For an abstract declared type, or Marea.TransportAddress, the bytes must start with
            // a type id that says which concrete type follows, so the id-reading overload is used.
            if (t.FullName == "Marea.TransportAddress" || t.IsAbstract)
            {
                o = _Deserialize(buffer, true, offset, out bytesreadbeforeread);
                bytesRead = bytesreadbeforeread;
            }
            else
            {
                
                //This abstraction is too hight!!
                o = Activator.CreateInstance(t); //&constructor(void), or a struct's default

                FieldInfo[] fields = t.GetFields(BindingFlags.Instance
                                   | BindingFlags.Public | BindingFlags.NonPublic);

                foreach (FieldInfo field in fields)
                {
                    object ob = null;
                    // Matches the writer: fields of these declared types were written with an id,
                    // so they are read with one.
                    if (field.FieldType.FullName == "System.Object" || field.FieldType.FullName == "Marea.TransportAddress")
                    {
                        ob = _Deserialize(buffer, true, bytesRead, out bytesreadbeforeread);
                    }
                    else if (!field.FieldType.IsValueType && buffer[bytesRead++] == 0x7F)
                    {
                        bytesreadbeforeread = bytesRead; // null written by _Serialize; a value follows a 0x00
                    }
                    else
                    {
                        // The 0x00 marker of a non-null reference was consumed by the check above;
                        // value-type fields had no marker, so they are read from their first byte.
                        ob = _Deserialize(buffer, field.FieldType,bytesRead, out bytesreadbeforeread);
                    }
                    // Moves the position past the field whichever branch decoded it, including the
                    // null branch, which already stored the position after the marker.
                    bytesRead  = bytesreadbeforeread;
                    if (log.IsDebugEnabled && ob == null)
                    {
                        log.Debug(field.Name + " field is null");
                    }
                    
                    // Array fields need an extra step because DeserializeDefaultArray may return
                    // an object[] when the element type could not be resolved, and SetValue does
                    // not convert between array types.
                    if (field.FieldType.IsArray)
                    {
                        switch (field.FieldType.FullName)
                        {
                            case "Marea.TransportAddress[]":
                                if (ob == null) break; // a null array stays null
                                // Copies element by element into a TransportAddress[], which works
                                // whether ob came back as object[] or already typed, since both
                                // can be viewed as object[].
                                TransportAddress[] array = new TransportAddress[((object[])ob).Length];
                                object[] items = (object[])ob;
                                for (int i = 0; i < array.Length; i++)
                                {
                                    array[i] = (TransportAddress)items[i];
                                }
                                field.SetValue(o, array);
                                break;
                            default:
                                try
                                {
                                    // Typed arrays from the fixed list already have the field's
                                    // exact type. Example: a Foo[] field whose element name did
                                    // not resolve gets an object[], SetValue throws, and this
                                    // becomes NotImplementedException.
                                    field.SetValue(o, ob);
                                }
                                catch
                                {
                                    throw new NotImplementedException("This array type is not implemented in the Coder");
                                }
                                break;
                        }
                    }
                    else
                    {
                        // Non-array fields are set directly; a null from an unresolved nested type
                        // leaves the field null.
                        field.SetValue(o, ob);
                    }

                }
            }
            return o;
        }

        /// <summary>
        /// Reads what SerializeDefaultArray wrote, starting after the id: a 4-byte count, then the
        /// elements in the layout arraytype selects. bytesRead is the absolute position after the
        /// last element.
        /// </summary>
        public static object DeserializeDefaultArray(byte[] buffer, int offset, out int bytesRead,ArrayType arraytype)
        {
            bytesRead = offset;

            // A null array never comes here: it is the type id 0x7F, or the 0x7F that DeserializeClass
            // reads for a null field, so a count whose first byte is 0x7F is a count.
            int len = BasicTypes.ToInt(buffer, bytesRead);

            // Both layouts start with the 4-byte count, so it is read before the switch.
            bytesRead += 4;

            switch (arraytype)
            {
                case ArrayType.ArrayList:
                    ArrayList objs = new ArrayList();
                    for (int i = 0; i < len; i++)
                    {
                        // ArrayList elements each carry their own id, so the id-reading overload
                        // decodes them and sets the new position.
                        object obj = _Deserialize(buffer,true, bytesRead, out bytesRead);
                        objs.Add(obj);
                    }
                    return objs;
                case ArrayType.Vector:
                    string fullType;
                    // The element type name follows the count, as SerializeDefaultArray wrote it.
                    bytesRead += BasicTypes.ToString(buffer, bytesRead, out fullType);

                    Type t = FindInAssemblies(fullType);
                    // An element type that FindInAssemblies cannot resolve, or rejects, gives an
                    // object[] of the same length, so the elements are still read in place.
                    object[] objects = (object[])Array.CreateInstance(t ?? typeof(object), len);
                    for (int i = 0; i < len; i++)
                    {
                        object obj;
                        // The prefix byte is read without moving the position, because in the
                        // default case it is the element's own type id.
                        Byte b = buffer[bytesRead];
                        switch(b)
                        {
                            case 0x00:
                                {
                                    // A 0x00 prefix is a reflected element of another type: the
                                    // name that follows is resolved and passed to the typed
                                    // overload as the type to build.
                                    bytesRead++;
                                    // Obtain class name and look for it
                                    String fullTypeAux;
                                    bytesRead += BasicTypes.ToString(buffer, bytesRead, out fullTypeAux);
                                    
                                    // A name that is not resolved leaves typeAux null, so the
                                    // typed overload throws on it; DataReceived catches exceptions
                                    // of this kind.
                                    Type typeAux = FindInAssemblies(fullTypeAux);

                                    obj = _Deserialize(buffer,typeAux, bytesRead, out bytesRead);
                                }break;
                            case 0xFF:
                                bytesRead++; 
                                // A 0xFF prefix is an element of exactly the array's element type;
                                // reading with _id false takes the 0x00 path, which reads the name
                                // SerializeDefault wrote.
                                obj = _Deserialize(buffer,false, bytesRead, out bytesRead);break;
                            default:
                                // Any other byte, including 0x7F for null, is the element's own
                                // type id and is decoded with it.
                                obj = _Deserialize(buffer,true, bytesRead, out bytesRead);break;
                        }
                        objects[i] = obj;
                    }
                    return objects;
            }
            // Reached only for an ArrayType value with no case above.
            return null;
            
        }

        /// <summary>
        /// Resolves a full type name to a Type, returning null when no loaded assembly defines it
        /// or when IsMessageType rejects it. A null makes DeserializeDefault discard the value.
        /// </summary>
        static Type FindInAssemblies(string strName)
        {
            Type t = null;
            // A name already in classToTypeCache is returned as stored, without the assembly scan
            // or the IsMessageType check.
            if (classToTypeCache.ContainsKey(strName))
            {
                if (log.IsDebugEnabled)
                    log.Debug("Found " + strName + " type in Coder cache");

                t = classToTypeCache[strName];
            }
            else
            {
                // Only assemblies already loaded into the current AppDomain are searched, and the
                // first one that defines the name wins.
                Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();

                foreach (Assembly a in assemblies)
                {
                    //Obtain exactly the class contained in the a Messages Assembly
                    // the t differs if the 'o' classname is contained in MareaInterface 
                    // and does not if is contained in other assembly
                    t = a.GetType(strName, false);
                    if (t != null)
                        break;
                }
                // A type that is found but does not pass IsMessageType is treated as not found.
                if (t != null && !IsMessageType(t))
                    t = null;
            }
            return t;
        }

        /// <summary>
        /// Whether a type named in a message may be built: the program's own serializable types,
        /// none of the framework's.
        /// </summary>
        internal static bool IsMessageType(Type t)
        {
            // All three conditions must hold: the type is marked serializable, it is not in the
            // assembly that defines System.Object, and its assembly was not loaded from the global
            // assembly cache.
            return t.IsSerializable && t.Assembly != typeof(object).Assembly && !t.Assembly.GlobalAssemblyCache;
        }

        /// <summary>
        /// Builds an object from a resolved type name: classes and non-generic structs by reading
        /// their fields, enums from their underlying integer, generic structs through
        /// DeserializeGenerics. The return value is the object, or null for a name that is not
        /// resolved.
        /// </summary>
        public static object DeserializeDefault(byte[] buffer, int offset, String FullNameType, out int bytesRead)
        {
            bytesRead = offset;

            object o;
            // The name comes from the message bytes or from a declared field type, and
            // FindInAssemblies applies the IsMessageType rule to it.
            Type t=FindInAssemblies(FullNameType);

            //If we dont have the class type  we just ignore the rest of the message
            if (t != null)
            {
                if (t.IsClass == true)
                {
                    // Classes read their fields in order, or read an id first if the class is
                    // abstract.
                    o = DeserializeClass(buffer, t, bytesRead, out bytesRead);
                }
                else if (t.IsEnum)
                {
                    // An enum's only instance field holds its underlying value, so the writer's
                    // field loop wrote just that number; it is read as the underlying type and
                    // converted back to the enum.
                    o = Enum.ToObject(t, _Deserialize(buffer, Enum.GetUnderlyingType(t), bytesRead, out bytesRead));
                }
                else //Generic case
                {
                    // Value types that are neither enums nor classes are structs; a generic one is
                    // passed its first type argument, and a plain one goes through
                    // DeserializeClass.
                    Type[] generics = t.GetGenericArguments();

                    if (generics.Length > 0)
                        o = DeserializeGenerics(buffer, t, generics[0], bytesRead, out bytesRead);
                    else
                    {
                        o = DeserializeClass(buffer, t, bytesRead, out bytesRead); // a struct: its fields, as a class's
                    }
                    
                }
            }
            else
            {
                if (log.IsDebugEnabled)
                    log.Debug("Message received discarded. Type: " + FullNameType);
                // bytesRead stays at offset, so the unread fields are not skipped. At top level
                // this makes Deserialize return null, and DataReceived passes that null to the
                // container.
                return null; //we discard the message received but no the packet
            }

            return o;
        }

        //We only have to deserialize the atributte that id generic
        //because of that we send il that is generic a parameter
        public static Object DeserializeGenerics(byte[] buffer, Type type, Type GenericAttribute, int offset, out int bytesRead)
        {
            // Creates the struct and fills its fields in GetFields order, reading a marker byte
            // before each reference field the way DeserializeClass does. Value-type fields are
            // decoded by their declared type.
            bytesRead = offset;

            // For a struct, Activator.CreateInstance gives the default value, whose fields are
            // then overwritten one by one.
            object o = Activator.CreateInstance(type);

            FieldInfo[] fields = type.GetFields(BindingFlags.Instance
                               | BindingFlags.Public | BindingFlags.NonPublic);

            foreach (FieldInfo field in fields)
            {
                // A reference comes after a 0x00, or is the 0x7F of a null, as SerializeClass writes it.
                object ob = !field.FieldType.IsValueType && buffer[bytesRead++] == 0x7F ? null : _Deserialize(buffer, field.FieldType, bytesRead, out bytesRead);
                // SetValue on a boxed struct changes the boxed copy, which is the object returned
                // below.
                field.SetValue(o, ob);
            }

            return o;
        }

        /// <summary>
        /// Receives one datagram from the transport and hands the decoded Message, or null, to the
        /// container together with the sender's address.
        /// </summary>
        public void DataReceived(byte[] data, int offset, int length, TransportAddress ta)
        {
           
            Message om = null;
            // Copies the received slice into its own array, so Deserialize can start at index 0
            // whatever offset the transport used.
            byte[] buff = new byte[length];
            System.Array.Copy(data, offset, buff, 0 ,length);
            try
            {
                // A decoded object that is not a Message makes this cast throw
                // InvalidCastException, which the catch below handles like any decoding failure.
                om = (Message)Deserialize(buff);
            }
            catch (Exception e)
            {
                // A failure of any kind is only logged, and om stays null.
                log.Warn("Message cannot be deserializad!!", e);
            }
            // Runs after both success and failure, so the container also receives null messages
            // and has to handle them.
            container.MessageReceived(om, ta);
        }

        public void Send(TransportAddress t, Message m)
        {
            // Serialize throws for values it refuses, such as generic collections, and for
            // messages larger than MAX_SERIALIZED_SIZE; those exceptions reach the caller of Send.
            byte[] buff = Serialize(m);
            // Uses the transport given to Start; calling Send before Start finds it null and
            // throws.
            transport.Send(t, buff);
        }

        public void Start(IServiceContainer container, ITransport transport)
        {
            // The container is kept for DataReceived, which passes every decoded message on to it.
            this.container = container;
            
            this.transport = transport;
            
        }
        public void Stop()
        {
            // Clears the type cache, which is static and so shared by all coders in the process.
            classToTypeCache.Clear();
        }
    }
}
