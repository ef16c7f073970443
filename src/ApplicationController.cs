/*
 * Builds the application by creating the device, the main view and storage, then linking them
 * through a chain of three replaceable processors. Device acquisitions enter the collected-data
 * post-processor. Its output goes to storage and to the visualization pre-processor, and from
 * there through the visualization processor to the main view. Each Set method unhooks the
 * processor it replaces from its neighbors, disposes it, and hooks the new one to whichever
 * neighbors already exist, so each link is made by whichever end is set later. Init must run
 * before the public settings, because the wiring and the correction view need the controllers it
 * creates.
 */
using System;
using System.IO;
using A1560APICOM;
using AcousticInspectionDataTypes;
using MathildaCrossHatchGUI.ViewModels;

namespace MathildaCrossHatchGUI.Controllers
{
    /// <summary>
    /// The main view controller receives this object as its MainLogicControllerModel and reads
    /// VisualizationType from it on its own queue thread.
    /// </summary>
    public class ApplicationController : IDisposable, IMainLogicController
    {
        // Subcontrollers
        ProcessingController _processingController;

        A1560 _acousticInspectionDevice;
        MainViewController _mainViewController;
        StorageController _storageController;

        // Data processors
        IAcousticInspectionDataProcessor _collectedDataPostProcessor;
        IAcousticInspectionDataProcessor _visualizationPreProcessor;
        IAcousticInspectionDataProcessor _visualizationProcessor;

        // data processors setup
        void SetCollectedDataPostProcessor(IAcousticInspectionDataProcessor newProcessor)
        {
            // Unhooking comes before Dispose, so the device, storage and pre-processor no longer
            // hold handlers that point at a disposed processor.
            if (_collectedDataPostProcessor != null)
            {
                if (_acousticInspectionDevice != null)
                {
                    _acousticInspectionDevice.DataReceived -= _collectedDataPostProcessor.OnVectorIn;
                }
                if (_storageController != null)
                {
                    _collectedDataPostProcessor.DataOut -= _storageController.OnDataReceived;
                }
                if (_visualizationPreProcessor != null)
                {
                    _collectedDataPostProcessor.DataOut -= _visualizationPreProcessor.OnDataIn;
                }
                _collectedDataPostProcessor.Dispose();
            }
            // newProcessor is used without a null check, so a null value throws at the first hook
            // below if any neighbor exists.
            _collectedDataPostProcessor = newProcessor;
            if (_acousticInspectionDevice != null)
            {
                // The device's DataReceived is the only path by which raw AcquisitionData enters
                // the chain.
                _acousticInspectionDevice.DataReceived += _collectedDataPostProcessor.OnVectorIn;
            }
            if (_storageController != null)
            {
                // Storage is hooked ahead of the pre-processor here, and a replaced pre-processor
                // is hooked after it. With a plain multicast event, storage therefore sees each
                // batch first and copies it before later stages change vectors in place.
                _collectedDataPostProcessor.DataOut += _storageController.OnDataReceived;
            }
            if (_visualizationPreProcessor != null)
            {
                _collectedDataPostProcessor.DataOut += _visualizationPreProcessor.OnDataIn;
            }
        }

        /// <summary>
        /// Middle stage, which sits between the post-processor's DataOut and the visualization
        /// processor's OnDataIn; it follows the same unhook, dispose and hook order.
        /// </summary>
        void SetVisualizationPreProcessor(IAcousticInspectionDataProcessor newProcessor)
        {
            if (_visualizationPreProcessor != null)
            {
                if (_collectedDataPostProcessor != null)
                {
                    _collectedDataPostProcessor.DataOut -= _visualizationPreProcessor.OnDataIn;
                }
                if (_visualizationProcessor != null)
                {
                    _visualizationPreProcessor.DataOut -= _visualizationProcessor.OnDataIn;
                }
                _visualizationPreProcessor.Dispose();
            }
            _visualizationPreProcessor = newProcessor;
            if (_collectedDataPostProcessor != null)
            {
                _collectedDataPostProcessor.DataOut += _visualizationPreProcessor.OnDataIn;
            }
            if (_visualizationProcessor != null)
            {
                _visualizationPreProcessor.DataOut += _visualizationProcessor.OnDataIn;
            }
        }

        /// <summary>
        /// Last stage; its DataOut feeds the main view controller's queue.
        /// </summary>
        void SetVisualizationProcessor(IAcousticInspectionDataProcessor newProcessor)
        {
            if (_visualizationProcessor != null)
            {
                if (_mainViewController != null)
                {
                    _visualizationProcessor.DataOut -= _mainViewController.OnReceived;
                }
                if (_visualizationPreProcessor != null)
                {
                    _visualizationPreProcessor.DataOut -= _visualizationProcessor.OnDataIn;
                }
                _visualizationProcessor.Dispose();
            }
            _visualizationProcessor = newProcessor;
            if (_mainViewController != null)
            {
                _visualizationProcessor.DataOut += _mainViewController.OnReceived;
            }
            if (_visualizationPreProcessor != null)
            {
                _visualizationPreProcessor.DataOut += _visualizationProcessor.OnDataIn;
            }
        }

        /// <summary>
        /// Holds the MainViewModel for the window to bind to; it is null until Init runs.
        /// </summary>
        public object MainWindowDataContext { private set; get; }

        /// <summary>
        /// Whether internal.txt exists, looked up relative to the current working directory, is the
        /// only thing that switches on the correction controls, the plot controls and RAM storage.
        /// </summary>
        public void Init()
        {
            var internalFileExists = File.Exists(@"internal.txt");

            _acousticInspectionDevice = new A1560();

            _processingController = new ProcessingController();

            _mainViewController = new MainViewController
            {
                CorrectionControlsEnabled = internalFileExists,
                PlotControlsEnabled = internalFileExists,


            };

            _storageController = new StorageController()
            {
                ReceivedDataRamStorageEnabled = internalFileExists
            };

            // Set before the settings below, because the main view reads VisualizationType back
            // through this reference.
            _mainViewController.MainLogicControllerModel = this;
            _mainViewController.AcousticInspectionDeviceModel = _acousticInspectionDevice;

            MainWindowDataContext = _mainViewController.MainViewDataContext;
            // The device address comes from the saved application settings.
            _mainViewController.AcousticInspectionDeviceIp = Properties.Settings.Default.Ip;

            // The order builds the chain end to end. The visualization processor is hooked to the
            // view first, then the pre-processor is hooked to it, and finally the post-processor
            // is hooked to the device, storage and pre-processor.
            VisualizationType = VisualizationType.ASCAN;
            PlotCorrected = false;
            ScanLineNumberStampingEnabled = true;
        }

        /// <summary>
        /// Call only after Init: the device field is dereferenced directly, while the others are
        /// null-checked.
        /// </summary>
        public void Dispose()
        {
            _acousticInspectionDevice.Dispose();
            _mainViewController?.Dispose();
            _storageController?.Dispose();
            _collectedDataPostProcessor?.Dispose();
            _visualizationPreProcessor?.Dispose();
            _visualizationProcessor?.Dispose();
        }

        #region //Data processing parameters

        bool _scanLineNumberStampingEnabled;
        /// <summary>
        /// Every set, even to the same value, builds a new first stage: scan-line numbering when
        /// true, pass-through when false.
        /// </summary>
        public bool ScanLineNumberStampingEnabled
        {
            set
            {
                _scanLineNumberStampingEnabled = value;
                if (_scanLineNumberStampingEnabled)
                {
                    SetCollectedDataPostProcessor(new ScanLineNumberingProcessor());
                }
                else
                {
                    SetCollectedDataPostProcessor(new TransparentAcousticInspectionDataProcessor());
                }
            }
            get { return _scanLineNumberStampingEnabled; }
        }

        bool _plotCorrected;
        /// <summary>
        /// Chooses the middle stage, either the taken correction curve or pass-through; each set
        /// rebuilds it.
        /// </summary>
        public bool PlotCorrected
        {
            set
            {
                _plotCorrected = value;
                if (_plotCorrected)
                {
                    // Corrects with the curve taken last; TakeToCorrection sets this again to hand
                    // on a newer curve. With no curve taken yet, data passes unchanged.
                    SetVisualizationPreProcessor(new CorrectionCurveApplyingProcessor(_correctionCurve));
                }
                else
                {
                    SetVisualizationPreProcessor(new TransparentAcousticInspectionDataProcessor());
                }
            }
            get { return _plotCorrected; }
        }

        public void TakeToCorrection()
        {
            // Builds the curve from everything stored since the last StartTake. This needs RAM
            // storage enabled and a non-empty take. Storing waits while the take is read.
            var ramData = _storageController.RamData;
            // Locks the same object that Store locks, so the curve is built from a fixed set of
            // vectors.
            lock (ramData)
            {
                // An empty take, or one lacking either even or odd CTP indexes, makes the
                // constructor throw, and the previous curve stays in place.
                _correctionCurve = new CorrectionCurve(ramData);
            }
            // The main view uses this curve to correct B-scan, C-scan and H-T data in place before
            // drawing.
            _mainViewController.CorrectionCurve = _correctionCurve;
            PlotCorrected = _plotCorrected;
        }

        /// <summary>
        /// Gives storage a fresh, empty RAM store, so the next TakeToCorrection uses only batches
        /// stored after this call.
        /// </summary>
        public void StartTake()
        {
            _storageController.ReceivedDataRamStorageClear();
        }

        VisualizationType _visualizationType;
        CorrectionCurve _correctionCurve;

        /// <summary>
        /// The value is stored before the switch, so an out-of-range value is kept even though the
        /// setter then throws ArgumentOutOfRangeException. A- and C-scan pass data through, while
        /// B-scan and the H-T plot reduce each vector to its gate peak-to-peak.
        /// </summary>
        public VisualizationType VisualizationType {
            set
            {
                _visualizationType = value;
                switch (_visualizationType)
                {
                    case VisualizationType.CSCAN:
                        {
                            SetVisualizationProcessor(new TransparentAcousticInspectionDataProcessor());
                            break;
                        }
                    case VisualizationType.ASCAN:
                        {
                            SetVisualizationProcessor(new TransparentAcousticInspectionDataProcessor());
                            break;
                        }
                    case VisualizationType.BSCAN:
                        {
                            SetVisualizationProcessor(new GateAmplitudeFilteringProcessor());
                            break;
                        }
                    case VisualizationType.CORRECTION:
                        {
                            SetVisualizationProcessor(new IgnoringAcousticInspectionDataProcessor());
                            // The correction view ignores live data and plots the curve once; before
                            // any take it plots nothing.
                            _mainViewController.OnReceived(_correctionCurve?.Data ?? new AcousticInspectionData());
                            break;
                        }
                    case VisualizationType.H_T_PLOT:
                    {
                        SetVisualizationProcessor(new GateAmplitudeFilteringProcessor());
                        break;
                    }
                    default:
                    {
                        throw new ArgumentOutOfRangeException();
                    }
                }
            }
            get { return _visualizationType; }
        }

        #endregion


    }
}
