/*
 * Holds static amplitude helpers used by the processors and the correction curve; its instance
 * Init and Dispose are empty.
 */
using System;
using System.Linq;
using AcousticInspectionDataTypes;

namespace MathildaCrossHatchGUI.Controllers
{
    /// <summary>
    /// Processing Controller holds all analysis routines
    /// </summary>
    public class ProcessingController : IDisposable
    {
        public AcousticInspectionData CorrectionCurve { private set; get; }
        
        public bool DataQueueValid { set; get; }

        public int AscanLength { set; get; }
        
        /// <summary>
        /// Peak-to-peak over the inclusive range GateStart..GateEnd; samples from -300 to 500 give
        /// 800. It can exceed short.MaxValue, and an empty range makes Max throw.
        /// </summary>
        public static int MaxAmplitudeValue(AcousticInspectionVector Ascan, int GateStart, int GateEnd)
        {
            var vectorSlice = Ascan.GetRange(GateStart, GateEnd - GateStart + 1);
            return vectorSlice.Max() - vectorSlice.Min();
        }

        void Init()
        {
        }

        public void Dispose()
        {
        }

        int _prevCtp2;
        int _vectorsSinceLastDensityCheck;



        /// <summary>
        /// Collapses a batch into one vector holding one sample per input A-scan: its peak-to-peak,
        /// capped at short.MaxValue.
        /// </summary>
        public static AcousticInspectionData CalculateDscan(AcousticInspectionData aScans)
        {
            AcousticInspectionVector finalD = new A1560V01AcousticInspectionVector();
            foreach (AcousticInspectionVector ascan in aScans)
            {
                finalD.Add( (short)Math.Min(ascan.Max() - ascan.Min(), short.MaxValue) );
            }
            AcousticInspectionData dScan = new AcousticInspectionData(1);
            dScan.Add(finalD);
            return dScan;
        }

    }
}
