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
            int bytesWritted = 0;
            if (description.Name != null)
                bytesWritted += BasicTypes.FromString(description.Name, buffer, offset + bytesWritted);
            else
                buffer[offset + bytesWritted++] = 127;
            if (description.Description != null)
                bytesWritted += BasicTypes.FromString(description.Description, buffer, offset + bytesWritted);
            else
                buffer[offset + bytesWritted++] = 127;
            return bytesWritted;
        }

        public static FileDescription ToFileDescription(byte[] buffer, int offset, out int bytesRead)
        {
            FileDescription description = new FileDescription();
            bytesRead = offset;
            if (buffer[bytesRead] == 127)
                bytesRead += 1;
            else
                bytesRead += BasicTypes.ToString(buffer, bytesRead, out description.Name);
            if (buffer[bytesRead] == 127)
                bytesRead += 1;
            else
                bytesRead += BasicTypes.ToString(buffer, bytesRead, out description.Description);
            return description;
        }
        #endregion
    }
}
