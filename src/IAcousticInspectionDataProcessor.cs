/*
 * Contract for one chain stage: data enters through OnDataIn, or from the device through
 * OnVectorIn, and leaves through DataOut.
 */
using System;
using A1560APICOM;
using AcousticInspectionDataTypes;

namespace MathildaCrossHatchGUI.Controllers
{
    public interface IAcousticInspectionDataProcessor : IDisposable
    {
        event Action<AcousticInspectionData> DataOut;
        void OnDataIn(AcousticInspectionData acousticInspectionData);
        void OnVectorIn(AcquisitionData d);
    }
}
