namespace Marea.Proprietary.AP04GCS02
{
    /// <summary>
    /// Byte values used to frame messages on the wire.
    /// </summary>
    internal enum MagicBytes:byte
    {
        /// <summary>
        /// All messages start with this magic byte.
        /// </summary>
        DLE=0x10,

        /// <summary>
        /// This magic byte is appended to the messages and onyle used in serial media
        /// </summary>
        ETX=0x03
    }
}
