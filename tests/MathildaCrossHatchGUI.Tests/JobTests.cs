/*
 * Runs the whole program without a window. Start calls ApplicationController.Init and connects the
 * device through the view model, and each test then polls MainViewModel until a condition holds or
 * ten seconds pass. The A1560 class keeps sending, so the tests wait on fresh values rather than
 * reading at a fixed time. Counter reads the acquisition counter back from the shown CTP text, and
 * WaitForFullTurn uses it to wait until the device has covered every angle. xUnit builds a new
 * instance for each test and disposes its controller afterwards.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using A1560APICOM;
using MathildaCrossHatchGUI.Controllers;
using MathildaCrossHatchGUI.ViewModels;
using Xunit;

namespace MathildaCrossHatchGUI.Tests
{
    /// <summary>
    /// Each job through ApplicationController as Init joins it, with the device stand-in sending.
    /// </summary>
    public class JobTests : IDisposable
    {
        readonly ApplicationController _controller = new ApplicationController();
        MainViewModel _model;

        void Start(bool internalFile = false)
        {
            if (internalFile)
            {
                // The empty internal.txt exists only while Init runs and is deleted right after,
                // so later tests never find one left behind.
                File.WriteAllText("internal.txt", "");
            }
            _controller.Init();
            File.Delete("internal.txt");
            _model = (MainViewModel) _controller.MainWindowDataContext;
            _model.Connect();
        }

        static void WaitFor(Func<bool> condition)
        {
            var stopwatch = Stopwatch.StartNew();
            while (!condition())
            {
                // The test fails once ten seconds have passed; the condition is checked every 10
                // ms.
                Assert.True(stopwatch.ElapsedMilliseconds < 10000, "timed out");
                Thread.Sleep(10);
            }
        }

        int Counter()
        {
            // VectorCTPText is three colon-separated hexadecimal fields, as the A-scan test
            // asserts; the first is parsed as the counter, so 0000016A gives 362.
            return Convert.ToInt32(_model.VectorCTPText.Split(':')[0], 16);
        }

        void WaitForFullTurn()
        {
            WaitFor(() => _model.VectorCTPText != null);
            var start = Counter();
            // The two probes alternate, so one turn of 180 angles is 360 acquisitions; the wait
            // ends once the counter is past start + 362.
            WaitFor(() => Counter() > start + 2 * A1560.AngleSteps + 2);
        }

        public void Dispose()
        {
            _controller.Dispose();
        }

        [Fact]
        public void AscanViewPlotsOneWholeVectorWithItsNumberAndCtp()
        {
            Start();
            WaitFor(() => _model.DataPoints.Count > 0 && _model.VectorNumText != null);
            // One data point per sample, so A1560.VectorLength, 256, points in all.
            Assert.Equal(A1560.VectorLength, _model.DataPoints.Count);
            Assert.True(_model.DataPoints.Max(p => p.Y) > 0);
            Assert.True(int.Parse(_model.VectorNumText) > 0);
            Assert.Matches("^[0-9A-F]{8}:[0-9A-F]{8}:00000000$", _model.VectorCTPText);
        }

        [Theory]
        [InlineData(VisualizationType.BSCAN, 1000, 1200)]
        [InlineData(VisualizationType.CSCAN, 600, 800)]
        public void ScanViewsPlotOnePointPerAngle(VisualizationType type, double highestFrom, double highestTo)
        {
            Start();
            // Setting the controller's property directly stands in for the window's combo box.
            _controller.VisualizationType = type;
            // One point per angle step means 180 points, at 0, 2, ..., 358 degrees.
            WaitFor(() => _model.DataPoints.Count == A1560.AngleSteps);
            // The B-scan shows gate amplitudes, peak to peak; the C-scan first samples, which the
            // stand-in keeps to its echo amplitude, at most 800.
            var values = _model.DataPoints.Select(p => p.Y).ToList();
            Assert.InRange(values.Max(), highestFrom, highestTo);
            Assert.True(values.Max() - values.Min() > 100);
        }

        [Fact]
        public void HtPlotScrollsTheMeanGateAmplitude()
        {
            Start();
            _controller.VisualizationType = VisualizationType.H_T_PLOT;
            WaitFor(() => _model.DataPoints.Count == 2000 && _model.DataPoints[1999].Y > 100);
        }

        [Fact]
        public void ScanLineNumberingCountsAndWhenOffKeepsTheLastNumber()
        {
            Start();
            WaitFor(() => _model.VectorNumText != null);
            var first = int.Parse(_model.VectorNumText);
            WaitFor(() => int.Parse(_model.VectorNumText) > first);

            _controller.ScanLineNumberStampingEnabled = false;
            // The pause lets vectors stamped before the switch reach the model, so the kept number
            // is the last one stamped.
            Thread.Sleep(100);
            var kept = _model.VectorNumText;
            var ctp = _model.VectorCTPText;
            // A new CTP text proves that later vectors arrived, yet the number shown must not have
            // moved.
            WaitFor(() => _model.VectorCTPText != ctp);
            Assert.Equal(kept, _model.VectorNumText);
        }

        [Theory]
        [InlineData(VisualizationType.ASCAN)]
        [InlineData(VisualizationType.BSCAN)]
        public void TakeGivesCurveThatCorrectionViewDrawsWithItsShape(VisualizationType takenIn)
        {
            Start(internalFile: true);
            // Before any take the correction view has no curve to draw.
            _controller.VisualizationType = VisualizationType.CORRECTION;
            _controller.VisualizationType = takenIn;
            _controller.StartTake();
            WaitForFullTurn();
            _controller.TakeToCorrection();

            // The view draws the even probe's curve, which the stand-in peaks at 90 degrees and the
            // live B-scan, showing the odd probe, at 0 degrees.
            _controller.VisualizationType = VisualizationType.CORRECTION;
            // Single fails unless exactly one point sits at each of X=90 and X=0, and the 90
            // degree value must be more than 100 above the 0 degree value.
            WaitFor(() => _model.DataPoints.Count == A1560.AngleSteps
                && _model.DataPoints.Single(p => p.X == 90).Y > _model.DataPoints.Single(p => p.X == 0).Y + 100);
        }

        [Fact]
        public void PlotCorrectedGivesEveryAscanTheSameAmplitudeAfterATake()
        {
            Start(internalFile: true);
            _controller.PlotCorrected = true;
            _controller.StartTake();
            WaitForFullTurn();
            _controller.TakeToCorrection();

            // Both probes of the stand-in peak at the same level, so corrected A-scans all reach it.
            Thread.Sleep(100);
            // Each of the ten samples waits for a new DataPoints list, found by reference, and
            // then takes its peak-to-peak amplitude.
            var amplitudes = Enumerable.Range(0, 10).Select(i =>
            {
                var shown = _model.DataPoints;
                WaitFor(() => _model.DataPoints != shown);
                return _model.DataPoints.Max(p => p.Y) - _model.DataPoints.Min(p => p.Y);
            }).ToList();
            // A spread of at most 4 across the ten A-scans passes; otherwise the message lists all
            // ten.
            Assert.True(amplitudes.Max() - amplitudes.Min() <= 4, string.Join(" ", amplitudes));
        }

        [Fact]
        public void TakeToCorrectionWhileTheDeviceSendsDoesNotOverlapStoring()
        {
            Start(internalFile: true);
            _controller.StartTake();
            WaitForFullTurn();
            var stopwatch = Stopwatch.StartNew();
            // Calls TakeToCorrection over and over for one second while acquisitions continue; the
            // test passes if no call throws.
            while (stopwatch.ElapsedMilliseconds < 1000)
            {
                _controller.TakeToCorrection();
            }
        }
    }
}
