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
        /// thread. It is written under a lock on itself, so a reader locks it too.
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
            // Copied before later stages change the vectors in place, so that a take keeps them as
            // they were received.
            var received = new AcousticInspectionData(data.Count);
            foreach (A1560V01AcousticInspectionVector vector in data)
            {
                var copy = new A1560V01AcousticInspectionVector { Ctp = vector.Ctp, PacketNo = vector.PacketNo };
                copy.AddRange(vector);
                received.Add(copy);
            }
            _queue.QueueData(received);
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
                var ramData = RamData;
                lock (ramData)
                {
                    ramData.AddRange(data);
                }
            }
        }

        public void Dispose()
        {
            _queue?.Stop();
            _queue?.Dispose();
        }
    }
}
