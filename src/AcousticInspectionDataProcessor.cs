using System;
using A1560APICOM;
using AcousticInspectionDataTypes;

namespace MathildaCrossHatchGUI.Controllers
{
    /// <summary>
    /// Base of the pipeline stages: a device acquisition becomes a batch of one vector, and each
    /// batch goes to ProcessData, which raises DataOut through OnDataProcessed.
    /// </summary>
    public abstract class AcousticInspectionDataProcessor : IAcousticInspectionDataProcessor
    {
        public event Action<AcousticInspectionData> DataOut;

        public void OnDataIn(AcousticInspectionData acousticInspectionData)
        {
            ProcessData(acousticInspectionData);
        }

        public void OnVectorIn(AcquisitionData d)
        {
            var vector = new A1560V01AcousticInspectionVector { Ctp = d.Ctp };
            vector.AddRange(d.Vector);
            var data = new AcousticInspectionData(1);
            data.Add(vector);
            ProcessData(data);
        }

        protected abstract void ProcessData(AcousticInspectionData acousticInspectionData);

        protected void OnDataProcessed(AcousticInspectionData acousticInspectionData)
        {
            DataOut?.Invoke(acousticInspectionData);
        }

        public virtual void Dispose()
        {
        }
    }
}
