/*
 * Holds the state the main window shows. Every setter raises PropertyChanged each time it is
 * assigned, even when the value does not change. Nothing here marshals to a UI thread, so
 * subscribers get events on whichever thread did the set. Connect passes the IP to the IA1560 held
 * in _a1560, which has to be assigned from outside beforehand. UpdateWidgets forces a full refresh
 * by reflection, and Dispose drops all subscribers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using A1560APICOM;
using MathildaCrossHatchGUI.Controllers;
using OxyPlot;

namespace MathildaCrossHatchGUI.ViewModels
{
    /// <summary>
    /// What the main window shows and drives. Setters raise PropertyChanged on the thread that
    /// sets them, often the view controller's queue thread.
    /// </summary>
    public class MainViewModel : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A public field, not a property, so assigning it raises no event, and UpdateWidgets,
        /// which lists only properties, skips it.
        /// </summary>
        public IA1560 _a1560;

        bool _plotControlsEnabled;
        public bool PlotControlsEnabled
        {
            set { _plotControlsEnabled = value; OnPropertyChanged(nameof(PlotControlsEnabled)); }
            get { return _plotControlsEnabled; }
        }

        bool _correctionControlsEnabled;
        public bool CorrectionControlsEnabled
        {
            set { _correctionControlsEnabled = value; OnPropertyChanged(nameof(CorrectionControlsEnabled)); }
            get { return _correctionControlsEnabled; }
        }

        ScanLineNumberingProcessor _preProcessingControllerModel;
        public ScanLineNumberingProcessor PreProcessingControllerModel
        {
            set { _preProcessingControllerModel = value; OnPropertyChanged(nameof(PreProcessingControllerModel)); }
            get { return _preProcessingControllerModel; }
        }

        string _acousticInspectionDeviceIp;
        public string AcousticInspectionDeviceIp
        {
            set { _acousticInspectionDeviceIp = value; OnPropertyChanged(nameof(AcousticInspectionDeviceIp)); }
            get { return _acousticInspectionDeviceIp; }
        }

        IMainLogicController _mainLogicControllerModel;
        public IMainLogicController MainLogicControllerModel
        {
            set { _mainLogicControllerModel = value; OnPropertyChanged(nameof(MainLogicControllerModel)); }
            get { return _mainLogicControllerModel; }
        }

        /// <summary>
        /// Starts empty, so readers never see null before the first assignment. Only assigning a
        /// new list raises PropertyChanged; adding to this list in place notifies nobody.
        /// </summary>
        List<DataPoint> _dataPoints = new List<DataPoint>();
        public List<DataPoint> DataPoints
        {
            set { _dataPoints = value; OnPropertyChanged(nameof(DataPoints)); }
            get { return _dataPoints; }
        }

        string _vectorNumText;
        public string VectorNumText
        {
            set { _vectorNumText = value; OnPropertyChanged(nameof(VectorNumText)); }
            get { return _vectorNumText; }
        }

        string _vectorCtpText;
        public string VectorCTPText
        {
            set { _vectorCtpText = value; OnPropertyChanged(nameof(VectorCTPText)); }
            get { return _vectorCtpText; }
        }

        /// <summary>
        /// Connects the device at AcousticInspectionDeviceIp; it acquires from then on.
        /// </summary>
        public void Connect()
        {
            _a1560.Connect(AcousticInspectionDeviceIp);
        }

        /// <summary>
        /// Raises PropertyChanged for every property.
        /// </summary>
        public void UpdateWidgets()
        {
            // GetProperties returns the public properties, eight in this class, and each one gets
            // an event carrying its name.
            foreach (var property in GetType().GetProperties())
            {
                OnPropertyChanged(property.Name);
            }
        }

        void OnPropertyChanged(string propertyName)
        {
            // The ?. operator reads the handler once, so a subscriber removed on another thread
            // between the check and the call causes no null dereference.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void Dispose()
        {
            // Setting the event to null detaches every subscriber at once, so setter calls after
            // this notify nobody.
            PropertyChanged = null;
        }
    }
}
