/*
 * Converts an eight-character identification to and from six octets holding eight 6-bit codes. A
 * small code table maps the letters A to Z, space and the digits to codes. SetBytes splits the
 * octets into codes and looks each one up. SetObject pads the text, finds each character's code by
 * search and packs the codes back. Both methods build the table afresh before use.
 */
using System;
using System.Collections.Generic;

namespace AsterixTranscoder
{
    public class TargetIdentification : FixedLengthDataField
    {
        /// <summary>
        /// Created anew in SetBytes and SetObject before LoadIA5, since Add throws
        /// ArgumentException on a key already present.
        /// </summary>
        private Dictionary<int, char>               IA5;
        protected string                            targetIdentification;

        public TargetIdentification(byte[] data) : base(data) { }

        public TargetIdentification(params Object[] b) : base(b) {}

        public override void SetBytes(byte[] b)
        {
            IA5 = new Dictionary<int, char>();
            LoadIA5();
            byte[] bytes = new byte[8];
            // Each 3 octets hold 4 codes: the top 6 bits, then 2 + 4 bits, then 4 + 2 bits, then
            // the low 6 bits. Example: b[0] = 0x04 and b[1] = 0x20 give codes 1 and 2, read as 'A'
            // and 'B'.
            bytes[0] = (byte)(((b[0] & 252) / 4));
            bytes[1] = (byte)(((b[0] & 3) * 16) + ((b[1] & 240) / 16));
            bytes[2] = (byte)(((b[1] & 15) * 4) + ((b[2] & 192) / 64));
            bytes[3] = (byte)(b[2] & 63);
            bytes[4] = (byte)((b[3] & 252) / 4);
            bytes[5] = (byte)(((b[3] & 3) * 16) + ((b[4] & 240) / 16));
            bytes[6] = (byte)(((b[4] & 15) * 4) + ((b[5] & 192) / 64));
            bytes[7] = (byte)(b[5] & 63);

            targetIdentification = "";
            for (int i = 0; i < bytes.Length; i++)
            {
                int key = Convert.ToUInt16(bytes[i]);
                // A code with no table entry, such as 0x1B or 0x3F, makes the indexer throw
                // KeyNotFoundException.
                targetIdentification += IA5[key].ToString();
            }         
        }

        public override void SetObject(params Object[] p)
        {
            IA5 = new Dictionary<int, char>();
            LoadIA5();
            targetIdentification = (string)p[0];
            char[] chars = targetIdentification.PadRight(8).ToCharArray();
            // Shorter input is padded with spaces to 8 characters, because keys[0] to keys[7] are read.
            // Extra characters are ignored.
            int[] keys = new int[chars.Length];
            for (int i = 0; i < chars.Length; i++)
                keys[i] = ReturnKey(chars[i]);
            // Packs the codes four at a time into three octets, splitting the second and third
            // codes across octet boundaries exactly as SetBytes rejoins them.
            byte aux1 = Tools.GetBytes((int)keys[0], 6, 2, 1, false)[1];
            byte[] aux2 = Tools.GetBytes((int)keys[1], 6, 4, 1, false);
            byte[] aux3 = Tools.GetBytes((int)keys[2], 6, 6, 1, false);
            byte aux4 = (Tools.GetBytes((int)keys[3], 6, 0, 1, false))[0];
            byte aux5 = Tools.GetBytes((int)keys[4], 6, 2, 1, false)[1];
            byte[] aux6 = Tools.GetBytes((int)keys[5], 6, 4, 1, false);
            byte[] aux7 = Tools.GetBytes((int)keys[6], 6, 6, 1, false);
            byte aux8 = Tools.GetBytes((int)keys[7], 6, 0, 1, false)[0];
            data = new byte[] { (byte)(aux1 | aux2[0]), (byte)(aux2[1] | aux3[0]), (byte)(aux3[1] | aux4), (byte)(aux5 | aux6[0]), (byte)(aux6[1] | aux7[0]), (byte)(aux7[1] | aux8) };
        }

        public bool GetTargetIdentification(out string targetIdentification)
        {
            targetIdentification = this.targetIdentification;
            // Returns false only for an empty string. After SetObject this means an empty string
            // was passed, even though the data then holds eight spaces.
            if (targetIdentification == "") return false;
            return true;
        }

        private void LoadIA5()
        {
            IA5.Add(0x01, 'A');
            IA5.Add(0x02, 'B');
            IA5.Add(0x03, 'C');
            IA5.Add(0x04, 'D');
            IA5.Add(0x05, 'E');
            IA5.Add(0x06, 'F');
            IA5.Add(0x07, 'G');
            IA5.Add(0x08, 'H');
            IA5.Add(0x09, 'I');
            IA5.Add(0x0A, 'J');
            IA5.Add(0x0B, 'K');
            IA5.Add(0x0C, 'L');
            IA5.Add(0x0D, 'M');
            IA5.Add(0x0E, 'N');
            IA5.Add(0x0F, 'O');
            IA5.Add(0x10, 'P');
            IA5.Add(0x11, 'Q');
            IA5.Add(0x12, 'R');
            IA5.Add(0x13, 'S');
            IA5.Add(0x14, 'T');
            IA5.Add(0x15, 'U');
            IA5.Add(0x16, 'V');
            IA5.Add(0x17, 'W');
            IA5.Add(0x18, 'X');
            IA5.Add(0x19, 'Y');
            IA5.Add(0x1A, 'Z');
            IA5.Add(0x20, ' ');
            IA5.Add(0x30, '0');
            IA5.Add(0x31, '1');
            IA5.Add(0x32, '2');
            IA5.Add(0x33, '3');
            IA5.Add(0x34, '4');
            IA5.Add(0x35, '5');
            IA5.Add(0x36, '6');
            IA5.Add(0x37, '7');
            IA5.Add(0x38, '8');
            IA5.Add(0x39, '9');
        }

        private int ReturnKey(char c)
        {
            // Linear search over the table; characters outside it, such as lowercase letters,
            // yield -1.
            foreach (var item in IA5)
                if (item.Value == c)
                    return item.Key;
            return -1;
        }

        public static bool IsCompulsory()
        {
            return false;
        }
    }
}
