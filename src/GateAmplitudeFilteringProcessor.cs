/*
 * Reduces each vector to a single sample: its peak-to-peak within the gate GateStart..GateEnd,
 * clamped to the vector's last index. For example, a 100-sample vector with the default gate uses
 * indexes 0 to 99. The incoming vectors are cleared and refilled in place, vectors with no samples
 * are dropped, and the result goes to OnDataProcessed.
 */
using System;
using System.Linq;
using AcousticInspectionDataTypes;

namespace MathildaCrossHatchGUI.Controllers
{
    public class GateAmplitudeFilteringProcessor : AcousticInspectionDataProcessor
    {
        public int GateStart { get; set; }
        public int GateEnd { get; set; } = int.MaxValue;

        protected override void ProcessData(AcousticInspectionData acousticInspectionData)
        {
            var finalAmplitudeData = new AcousticInspectionData(acousticInspectionData.Count);
            foreach (AcousticInspectionVector vector in acousticInspectionData)
            {
                var gateEnd = vector.Count - 1;
                var gateStart = GateStart;
                if (gateStart > gateEnd)
                {
                    gateStart = gateEnd;
                }
                if(GateEnd < gateEnd)
                {
                    gateEnd = GateEnd;
                }
                if (vector.Count != 0)
                {
                    var maxAmpl = ProcessingController.MaxAmplitudeValue(vector, gateStart, gateEnd);
                    vector.Clear();
                    vector.Add((short) Math.Min(maxAmpl, short.MaxValue));
                    finalAmplitudeData.Add(vector);
                }
            }
            OnDataProcessed(finalAmplitudeData);
        }

        /// <summary>
        /// Holds nothing of its own to release.
        /// </summary>
        public override void Dispose()
        {
            
        }
    }
}
