/*
 * Forwards each batch to DataOut as the same object, so later stages see, and can change, the
 * caller's vectors.
 */
using AcousticInspectionDataTypes;

namespace MathildaCrossHatchGUI.Controllers
{
    /// <summary>
    /// Passes each batch on unchanged.
    /// </summary>
    public class TransparentAcousticInspectionDataProcessor : AcousticInspectionDataProcessor
    {
        protected override void ProcessData(AcousticInspectionData acousticInspectionData)
        {
            OnDataProcessed(acousticInspectionData);
        }
    }
}
