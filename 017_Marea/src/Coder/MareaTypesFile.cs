using System;
using Dalrezo.Coder;

namespace Marea.Coder
{
    public static partial class MareaTypes
    {
        #region FileDescription
        /// <summary>
        /// Name and Description travel, each as a string or 127 for null; the stream, path and id
        /// only mean something on the publishing node.
        /// </summary>
        public static int FromFileDescription(FileDescription description, byte[] buffer, int offset)
        {
            int bytesWritted = FromNullableString(description.Name, buffer, offset);
            bytesWritted += FromNullableString(description.Description, buffer, offset + bytesWritted);
            return bytesWritted;
        }

        public static FileDescription ToFileDescription(byte[] buffer, int offset, out int bytesRead)
        {
            FileDescription description = new FileDescription();
            bytesRead = offset;
            bytesRead += ToNullableString(buffer, bytesRead, out description.Name);
            bytesRead += ToNullableString(buffer, bytesRead, out description.Description);
            return description;
        }
        #endregion

        /// <summary>
        /// A string, or 127 for null, as the description codecs write them.
        /// </summary>
        private static int FromNullableString(string s, byte[] buffer, int offset)
        {
            if (s != null) return BasicTypes.FromString(s, buffer, offset);
            buffer[offset] = 127;
            return 1;
        }

        private static int ToNullableString(byte[] buffer, int offset, out string s)
        {
            s = null;
            return buffer[offset] == 127 ? 1 : BasicTypes.ToString(buffer, offset, out s);
        }
    }
}
