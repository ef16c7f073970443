/*
 * Checks single rules directly on tiny vectors without any device or threads. Vector sets Ctp to
 * counter, angle, 0 and appends the given samples.
 */
using System.Linq;
using AcousticInspectionDataTypes;
using MathildaCrossHatchGUI.Controllers;
using MathildaCrossHatchGUI.ViewModels;
using Xunit;

namespace MathildaCrossHatchGUI.Tests
{
    /// <summary>
    /// The rules the jobs rest on, on small hand-made data.
    /// </summary>
    public class RuleTests
    {
        static A1560V01AcousticInspectionVector Vector(int counter, int angle, params short[] samples)
        {
            var vector = new A1560V01AcousticInspectionVector { Ctp = new[] { counter, angle, 0 } };
            vector.AddRange(samples);
            return vector;
        }

        [Fact]
        public void DscanHoldsThePeakToPeakAmplitudeOfEachAscan()
        {
            // The A-scans 1,-4,3 and 2,2 give 3-(-4)=7 and 2-2=0, in one row of the result.
            var dScan = ProcessingController.CalculateDscan(new AcousticInspectionData { Vector(0, 0, 1, -4, 3), Vector(1, 0, 2, 2) });
            Assert.Equal(new short[] { 7, 0 }, dScan.Single());
        }

        [Fact]
        public void GateAmplitudeIsPeakToPeakInsideTheClampedGateAndEmptyVectorsAreDropped()
        {
            var gate = new GateAmplitudeFilteringProcessor { GateStart = 1, GateEnd = 2 };
            AcousticInspectionData output = null;
            gate.DataOut += data => output = data;
            // Gate 1..2 on 9,1,4,-9 keeps 1 and 4, giving 3. On the one-sample vector the clamped
            // gate keeps only 3, giving 0. The empty vector gives no output.
            gate.OnDataIn(new AcousticInspectionData { Vector(0, 0, 9, 1, 4, -9), Vector(1, 0, 3), Vector(2, 0) });
            Assert.Equal(new short[] { 3, 0 }, output.Select(vector => vector.Single()));
        }

        [Fact]
        public void CorrectionCurveLevelIsTheIntegerMeanAmplitudeOfTheTake()
        {
            var take = new AcousticInspectionData();
            foreach (short amplitude in new[] { 5, 4, 6, 6 })
            {
                // Counters 0 and 1 cover both probes, and each vector's peak to peak is its
                // amplitude: 5+4+6+6=21, and 21/4=5.25 is truncated to 5.
                take.Add(Vector(0, 10, 0, amplitude));
                take.Add(Vector(1, 10, amplitude, 0));
            }
            Assert.Equal(5, new CorrectionCurve(take).Data.Single().Single());
        }

        [Fact]
        public void HplotPlotsTheIntegerMeanOfTheAmplitudesSinceTheLastRefresh()
        {
            var view = new MainViewController();
            try
            {
                // Three single-sample vectors of 5 must give 5 as the newest point; the finally
                // block disposes the controller even if the assertion fails.
                view.DrawHplot(new AcousticInspectionData { Vector(0, 0, 5), Vector(1, 0, 5), Vector(2, 0, 5) });
                Assert.Equal(5, ((MainViewModel) view.MainViewDataContext).DataPoints.Last().Y);
            }
            finally
            {
                view.Dispose();
            }
        }
    }
}
