using System;
using System.Collections.Generic;
using System.Threading;
using AcousticInspectionDataTypes;
using Utilities;

namespace MathildaCrossHatchGUI.Controllers
{
    public class StorageController : IDisposable
    {
        public bool ReceivedDataRamStorageEnabled { set; get; }

        /// <summary>
        /// Written on the queue thread and replaced by ReceivedDataRamStorageClear on the caller's
        /// thread.
        /// </summary>
        public AcousticInspectionData RamData { private set; get; } = new AcousticInspectionData();
        ProcessingQueue<AcousticInspectionData> _queue;

        public StorageController()
        {
            _queue = new ProcessingQueue<AcousticInspectionData>(-1, ThreadPriority.Normal, "Internal Storage Queue");
            _queue.OnProcessData += Store;
            _queue.DoWork();
        }

        public void OnDataReceived(AcousticInspectionData data)
        {
            _queue.QueueData(data);
        }

        public void ReceivedDataRamStorageClear()
        {
            RamData = new AcousticInspectionData();
            GC.Collect(2);
        }

        void Store(AcousticInspectionData data)
        {
            if (ReceivedDataRamStorageEnabled)
            {
                // Storing is skipped entirely while disabled; vectors arriving then are lost.
                RamData.AddRange(data);
            }
        }

        public void Dispose()
        {
            _queue?.Stop();
            _queue?.Dispose();
        }
    }
}
