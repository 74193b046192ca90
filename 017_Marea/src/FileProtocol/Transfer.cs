/*
 * Shared base for file transfers. The static constructor fetches the service container, scheduler,
 * link manager and lane manager once, and every transfer uses them. Each instance holds the data
 * stream, its block layout, IDs, pass counter and destination. CopyLocally copies a stream in
 * place of the network path.
 */
using System.IO;
using Marea;

namespace Marea.FileProtocol
{
    public abstract class Transfer
    {
        protected static ServiceContainer container;
        protected static Scheduler scheduler;
        protected static ILinkManager links;
        protected static LaneManager lanes;

        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger("Marea.Primitive.File");

        protected Stream Data;
        protected uint ProductSize;
        protected Block[] Blocks;
        internal int FileID;
        internal byte ProductID;
        protected string transferName;
        protected ushort Pass = 0;
        internal TransportAddress destination;

        static Transfer()
        {
            container = ServiceContainer.GetInstance();
            scheduler = Scheduler.GetInstance();
            links = ILinkManager.GetInstance();
            lanes = LaneManager.GetInstance();
        }

        public static void CopyLocally(Stream input, Stream output, FileIdConsumer_ fi)
        {
            long pos = 0;
            int read;
            byte[] buffer = new byte[32768];

            // Position is set inside the lock before each Read, so other code that locks the same
            // stream cannot move it between the seek and the read.
            while (pos != input.Length)
            {
                lock(input) {
                    input.Position = pos;
                    read = input.Read(buffer, 0, buffer.Length);
                }
                if (read > 0)
                {
                    output.Write(buffer, 0, read);
                    pos += read;
                }
                else
                {
                    log.Error("Could not copy entire file locally!");
                    return;
                }
            }

            output.Flush();
            if(fi.closeStream)
                output.Close();

            fi._completed++;
            fi._transfers--;
            // Completion is queued on the scheduler with fi as state, so
            // InTransfer.DispatchComplete runs after the counters are updated.
            scheduler.AddTask(
                new System.Threading.WaitCallback(InTransfer.DispatchComplete),
                fi);
        }
    }
}
