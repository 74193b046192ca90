namespace Marea
{
    internal sealed class DispatchIService
    {
        public IService service;
        public object data;

        public DispatchIService(IService service, object data)
        {
            this.service = service;
            this.data = data;
        }
    }

    internal sealed class DispatchCoder
    {
        public ICoder coder;
        public byte[] buffer;
        public int received;

        public DispatchCoder(ICoder coder, byte[] buffer, int received)
        {
            this.coder = coder;
            this.buffer = buffer;
            this.received = received;
        }
    }
}
