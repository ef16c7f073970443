using AcousticInspectionDataTypes;

namespace MathildaCrossHatchGUI.Controllers
{
    /// <summary>
    /// Corrects each batch with the curve it was built with; with no curve it passes batches on
    /// unchanged.
    /// </summary>
    public class CorrectionCurveApplyingProcessor : AcousticInspectionDataProcessor
    {
        readonly CorrectionCurve _correctionCurve;

        public CorrectionCurveApplyingProcessor(CorrectionCurve correctionCurve)
        {
            _correctionCurve = correctionCurve;
        }

        protected override void ProcessData(AcousticInspectionData acousticInspectionData)
        {
            _correctionCurve?.Correct(acousticInspectionData);
            OnDataProcessed(acousticInspectionData);
        }
    }
}
