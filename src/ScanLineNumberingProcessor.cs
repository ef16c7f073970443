using AcousticInspectionDataTypes;

namespace MathildaCrossHatchGUI.Controllers
{
    /// <summary>
    /// Stamps each vector's PacketNo with a running scan line number, 1, 2, 3, ... in arrival
    /// order.
    /// </summary>
    public class ScanLineNumberingProcessor : AcousticInspectionDataProcessor
    {
        int _scanLineNumber;

        protected override void ProcessData(AcousticInspectionData acousticInspectionData)
        {
            foreach (A1560V01AcousticInspectionVector vector in acousticInspectionData)
            {
                vector.PacketNo = ++_scanLineNumber;
            }
            OnDataProcessed(acousticInspectionData);
        }
    }
}
