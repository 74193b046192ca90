/*
 * Pairs a byte offset with a length, stored as ushort, so at most 65535.
 */
namespace Marea.FileProtocol
{
    public class DataTransferUnit
    {
        public int Offset;
        public ushort Length;

        public DataTransferUnit(int Offset, ushort Length)
        {
            this.Offset = Offset;
            this.Length = Length;
        }
    }
}
