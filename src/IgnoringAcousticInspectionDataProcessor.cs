/*
 * Ends a pipeline branch: ProcessData drops every batch and never raises DataOut, so subscribers
 * receive nothing.
 */
using AcousticInspectionDataTypes;

namespace MathildaCrossHatchGUI.Controllers
{
    /// <summary>
    /// Passes nothing on.
    /// </summary>
    public class IgnoringAcousticInspectionDataProcessor : AcousticInspectionDataProcessor
    {
        protected override void ProcessData(AcousticInspectionData acousticInspectionData)
        {
        }
    }
}
