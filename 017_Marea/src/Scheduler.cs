/*
 * Queues work on the .NET thread pool and moves its maximum thread counts up or down by one.
 */
using System.Threading;
using log4net;


namespace Marea { 
public class Scheduler {

    private static readonly ILog log = LogManager.GetLogger("Marea.Utils.Scheduler");

    static Scheduler instance = new Scheduler();

    public static Scheduler GetInstance()
    {
        return instance;    
    }



    public void AddTask(WaitCallback w, object o)
    {
        if (!ThreadPool.QueueUserWorkItem(w, o))
            log.Error("Could not add task to the scheduler: "+w+"\t"+o);

    }
    
    public void AddTask(WaitCallback w)
    {
        if (!ThreadPool.QueueUserWorkItem(w))
            log.Error("Could not add task to the scheduler: " + w);

    }
    
    public void IncreaseThreads()
    {
        int wmin, iomin;

        // Both the worker and I/O maximums are raised by one.
        ThreadPool.GetMaxThreads(out wmin, out iomin);

        wmin++;
        iomin++;

        ThreadPool.SetMaxThreads(wmin, iomin);
    }

    public void DecreaseThreads()
    {
        int wmin, iomin;

        ThreadPool.GetMaxThreads(out wmin, out iomin);

        // If either maximum is already one, neither is lowered.
        if (wmin == 1 || iomin == 1)
            return;

        wmin--;
        iomin--;

        ThreadPool.SetMaxThreads(wmin, iomin);
    }
}



}
