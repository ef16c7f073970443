/*
 * Receives processed batches, queues them to its own worker thread and draws them into the main
 * view model according to the current visualization type. OnReceived only enqueues; ProcessData
 * runs on the queue thread, updates the packet and CTP text, then picks a drawing routine. All
 * drawing routines share one stopwatch that limits how often plot points are replaced. The H-T
 * plot and the B-scan keep running state between batches. Most properties forward to the view
 * model, which Init creates from the constructor.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using A1560APICOM;
using AcousticInspectionDataTypes;
using MathildaCrossHatchGUI.ViewModels;
using OxyPlot;
using Utilities;

namespace MathildaCrossHatchGUI.Controllers
{
    public class MainViewController : IDisposable
    {
        public event EventHandler ViewInput;

        public object MainViewDataContext { private set; get; }

        ProcessingQueue<AcousticInspectionData> _queue;




        public bool PlotControlsEnabled
        {
            set { _mainViewModel.PlotControlsEnabled = value; }
            get { return _mainViewModel.PlotControlsEnabled; }
        }
        public bool CorrectionControlsEnabled
        {
            set { _mainViewModel.CorrectionControlsEnabled = value; }
            get { return _mainViewModel.CorrectionControlsEnabled; }
        }

        /// <summary>
        /// Hands the device to the view model through its field.
        /// </summary>
        public IA1560 AcousticInspectionDeviceModel
        {
            get { return _mainViewModel._a1560; }
            set { _mainViewModel._a1560 = value; }
        }

        public void UpdateMainViewWidgets()
        {
            _mainViewModel.UpdateWidgets();
        }
        
        public ScanLineNumberingProcessor PreProcessingControllerModel
        {
            get { return _mainViewModel.PreProcessingControllerModel; }
            set { _mainViewModel.PreProcessingControllerModel = value; }
        }
        public string AcousticInspectionDeviceIp {
            get { return _mainViewModel.AcousticInspectionDeviceIp; }
            set { _mainViewModel.AcousticInspectionDeviceIp = value; }
        }

        public IMainLogicController MainLogicControllerModel {
            get { return _mainViewModel.MainLogicControllerModel; }
            set { _mainViewModel.MainLogicControllerModel = value;}
        }

        /// <summary>
        /// Called by the visualization processor's DataOut and directly by the application
        /// controller for the correction view; it returns without drawing.
        /// </summary>
        public void OnReceived(AcousticInspectionData data)
        {
            _queue.QueueData(data);
        }


        public int HPlotSize { get; set; } = 2000;

        public int HPlotRefreshPeriodMilliseconds { get; set; } = 100;
        public int AscanRefreshPeriodMilliseconds { get; set; } = 17;

        /// <summary>
        /// Reads VisualizationType when the batch is processed, not when it was queued, so batches
        /// waiting during a mode change are drawn in the new mode.
        /// </summary>
        void ProcessData(AcousticInspectionData data)
        {
            UpdateVectorStats(data);
            switch (MainLogicControllerModel.VisualizationType)
            {
                case VisualizationType.ASCAN:
                {
                    DrawAscans(data);
                    break;
                }
                case VisualizationType.BSCAN:
                {
                    DrawBscan(data);
                    break;
                }
                case VisualizationType.CSCAN:
                {
                    DrawBscan(data);
                    break;
                }
                case VisualizationType.H_T_PLOT:
                {
                    DrawHplot(data);
                    break;
                }
                case VisualizationType.CORRECTION:
                {
                    // Clearing the stopwatch and the B-scan map makes the curve appear at once,
                    // with no live points left from before.
                    _stopwatch = null;
                    _bScan = new Dictionary<int, int>();
                    DrawBscan(data);
                    break;
                }
                default:
                {
                    throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// A null stopwatch means the next routine draws immediately.
        /// </summary>
        Stopwatch _stopwatch;

        /// <summary>
        /// Draws only the first vector of a batch, at most once per AscanRefreshPeriodMilliseconds
        /// (17 by default, about 60 per second); batches in between are not drawn.
        /// </summary>
        public void DrawAscans(AcousticInspectionData data)
        {
            if (_stopwatch == null || _stopwatch.ElapsedMilliseconds >= AscanRefreshPeriodMilliseconds)
            {
                _stopwatch = Stopwatch.StartNew();
            }
            else
            {
                return;
            }

            PlotVector(data[0]);
        }

        /// <summary>
        /// The x value is the sample index and the y value is the sample; the whole point list in
        /// the view model is replaced.
        /// </summary>
        void PlotVector(List<short> ascan)
        {
            var points = new List<DataPoint>(ascan.Count);
            int i = 0;
            foreach (var point in ascan)
            {
                points.Add(new DataPoint(i++, point));
            }
            _mainViewModel.DataPoints = points;
        }

        List<short> _hPlotVector;
        int _averageHplotValue;
        int _averageCount;
        int _hPlotSum;
        /// <summary>
        /// Averages each vector's first sample on every batch, including batches not drawn. For
        /// example, 100, 200 and 301 give a sum of 601 and a count of 3, so the mean is 200.
        /// </summary>
        public void DrawHplot(AcousticInspectionData data)
        {
            foreach (var vector in data)
            {
                // Integer mean, sum / count, of the amplitudes since the last refresh.
                _averageCount++;
                _hPlotSum += vector[0];
                _averageHplotValue = _hPlotSum / _averageCount;
            }


            #region refreshing time execution limiting
            if (_stopwatch == null || _stopwatch.ElapsedMilliseconds >= HPlotRefreshPeriodMilliseconds)
            {
                _stopwatch = Stopwatch.StartNew();
            }
            else
            {
                return;
            }
            #endregion

            // Created once with HPlotSize zeros, 2000 by default; later changes to HPlotSize do
            // not resize it.
            if (_hPlotVector == null)
            {
                _hPlotVector = new List<short>(HPlotSize);
                for(var i = 0; i < _hPlotVector.Capacity; i++)
                {
                    _hPlotVector.Add(0);
                }
            }

            // Shifts left by one and drops the oldest point. With at most one point per 100 ms,
            // 2000 points span at least 200 seconds.
            for (var i = 1; i < _hPlotVector.Count; i++)
            {
                _hPlotVector[i - 1] = _hPlotVector[i];
            }

            _hPlotVector[_hPlotVector.Count - 1] = (short)_averageHplotValue;
            // The next average starts from the next vector.
            _averageCount = 0;
            _hPlotSum = 0;

            PlotVector(_hPlotVector);
        }



        /// <summary>
        /// Latest first sample per angle Ctp[1]; a later vector at the same angle overwrites the
        /// earlier one.
        /// </summary>
        Dictionary<int, int> _bScan = new Dictionary<int, int>();
        public void DrawBscan(AcousticInspectionData data)
        {
            // Correct modifies the vectors in place before they are plotted. The correction view
            // draws the curve as taken.
            if (MainLogicControllerModel.VisualizationType != VisualizationType.CORRECTION)
            {
                CorrectionCurve?.Correct(data);
            }

            // Each vector must be of the A1560V01 type, or the cast in the foreach throws
            // InvalidCastException.
            foreach (A1560V01AcousticInspectionVector vector in data)
            {
                _bScan[vector.Ctp[1]] = vector[0];
            }
            // Points are collected on every batch but redrawn at most once per
            // HPlotRefreshPeriodMilliseconds.
            if (_stopwatch == null || _stopwatch.ElapsedMilliseconds >= HPlotRefreshPeriodMilliseconds)
            {
                _stopwatch = Stopwatch.StartNew();

                var points = new List<DataPoint>(_bScan.Count);
                foreach (var point in _bScan)
                {
                    points.Add(new DataPoint(point.Key, point.Value));
                }
                _mainViewModel.DataPoints = points;
            }
        }


        /// <summary>
        /// The last vector of the batch decides the text. A PacketNo of 0 leaves the number text as
        /// it was, the CTP is shown as three 8-digit hex fields, and a null vector clears both
        /// texts.
        /// </summary>
        public void UpdateVectorStats(AcousticInspectionData data)
        {
            foreach (A1560V01AcousticInspectionVector vector in data)
            {
                if (vector != null)
                {
                    if (vector.PacketNo != 0)
                    {
                        _mainViewModel.VectorNumText = vector.PacketNo.ToString();
                    }
                    _mainViewModel.VectorCTPText = $"{vector.Ctp[0]:X8}:{vector.Ctp[1]:X8}:{vector.Ctp[2]:X8}";
                }
                else
                {
                    _mainViewModel.VectorCTPText = "";
                    _mainViewModel.VectorNumText = "";
                }
            }
        }

        MainViewModel _mainViewModel;

        /// <summary>
        /// Set by the application controller's TakeToCorrection and read by DrawBscan on the queue
        /// thread.
        /// </summary>
        public CorrectionCurve CorrectionCurve { set; get; }

        public MainViewController()
        {
            Init();
        }

        /// <summary>
        /// Each call creates a new view model, but the queue is created and started only once.
        /// </summary>
        public void Init()
        {
            _mainViewModel = new MainViewModel();
            MainViewDataContext = _mainViewModel;
            if (_queue == null)
            {
                _queue = new ProcessingQueue<AcousticInspectionData>(
                    -1, 
                    ThreadPriority.Normal, 
                    "Main View Controller Internal Queue");
                _queue.OnProcessData += ProcessData;
                _queue.DoWork();
            }
        }

        public void Dispose()
        {
            _queue.OnProcessData -= ProcessData;
            _queue?.Stop();
            _queue?.Dispose();
            _mainViewModel?.Dispose();
        }
    }
}
