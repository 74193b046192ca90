/*
 * Contract for data fields that convert between raw bytes and typed values.
 */
namespace AsterixTranscoder
{
    public interface DataFields
    {
        byte[] GetBytes();

        object GetObject();

        void SetObject(params object[] p);

        void SetBytes(byte[] b);
    }
}
