using System.Threading;

namespace AlriRex
{
    public partial class VELVETRAConfigData
    {
        /// <summary>
        /// Starts the dashboard file watch: FileMonitorThread.WorkerThreadProc on WorkerThread, a
        /// background thread waiting on a new auto-reset WorkerThreadSignalEvent. Setting
        /// IsAppClosing signals the event and the thread ends.
        /// </summary>
        public void StartFileMonitorThread()
        {
            FileMonitorThread.WorkerThreadSignalEvent = new EventWaitHandle(false, EventResetMode.AutoReset);
            WorkerThread = new Thread(FileMonitorThread.WorkerThreadProc) { IsBackground = true, Name = "FileMonitorThread" };
            WorkerThread.Start();
        }
    }
}
