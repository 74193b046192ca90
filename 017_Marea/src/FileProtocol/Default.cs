/*
 * Shared static defaults for the file protocol, changeable at run time since none are readonly.
 */
namespace Marea.FileProtocol
{
    struct Default
    {
        public static byte ProtocolVersion = 2;
        public static ushort DtuLength = 1400;
        public static ushort MinDtu_Block = 8000;
        public static int WaitTime = 600;
    }
}
