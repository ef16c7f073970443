/*
 * Builds a Windows Forms view over MainViewModel. Each control writes straight to the model or to
 * its IMainLogicController, and model changes come back through PropertyChanged. Those changes can
 * arrive on any thread, so OnModelChanged only schedules ShowModel onto the window's thread with
 * BeginInvoke, and _updatePending makes a burst of changes queue a single refresh. ShowModel
 * copies the enabled states and texts into the controls and invalidates the picture box. Its Paint
 * handler, DrawPlot, then scales DataPoints into a rectangle with fixed margins.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using MathildaCrossHatchGUI.Controllers;
using MathildaCrossHatchGUI.ViewModels;

namespace MathildaCrossHatchGUI
{
    /// <summary>
    /// The main window: the device connection, the controls of IMainLogicController, the vector
    /// stats and a line plot of DataPoints with its x and y ranges at its edges.
    /// </summary>
    public class MainWindow : Form
    {
        readonly MainViewModel _model;
        readonly ComboBox _visualizationType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        readonly CheckBox _plotCorrected = new CheckBox { Text = "Plot corrected", AutoSize = true };
        readonly Button _startTake = new Button { Text = "Start take", AutoSize = true };
        readonly Button _takeToCorrection = new Button { Text = "Take to correction", AutoSize = true };
        readonly Label _vectorNum = new Label { AutoSize = true };
        readonly Label _vectorCtp = new Label { AutoSize = true };
        readonly PictureBox _plot = new PictureBox { Dock = DockStyle.Fill, BackColor = Color.White };
        /// <summary>
        /// 1 while a ShowModel call is queued and has not yet started, 0 otherwise; it is changed
        /// only through Interlocked, so worker threads and the window thread see the same value.
        /// </summary>
        int _updatePending;

        public MainWindow(MainViewModel model)
        {
            _model = model;
            var controller = _model.MainLogicControllerModel;
            Text = "Mathilda Cross Hatch";
            ClientSize = new Size(1000, 600);

            var ip = new TextBox { Width = 120, Text = _model.AcousticInspectionDeviceIp };
            ip.TextChanged += (s, e) => _model.AcousticInspectionDeviceIp = ip.Text;
            var connect = new Button { Text = "Connect", AutoSize = true };
            connect.Click += (s, e) => _model.Connect();

            _visualizationType.Items.AddRange(Enum.GetValues(typeof(VisualizationType)).Cast<object>().ToArray());
            // The current value is selected before the handler is attached, so this first
            // assignment does not write back to the controller; the two check boxes below follow
            // the same order.
            _visualizationType.SelectedItem = controller.VisualizationType;
            _visualizationType.SelectedIndexChanged += (s, e) =>
                controller.VisualizationType = (VisualizationType) _visualizationType.SelectedItem;

            var scanLineNumbering = new CheckBox { Text = "Scan line numbering", AutoSize = true };
            scanLineNumbering.Checked = controller.ScanLineNumberStampingEnabled;
            scanLineNumbering.CheckedChanged += (s, e) => controller.ScanLineNumberStampingEnabled = scanLineNumbering.Checked;
            _plotCorrected.Checked = controller.PlotCorrected;
            _plotCorrected.CheckedChanged += (s, e) => controller.PlotCorrected = _plotCorrected.Checked;
            _startTake.Click += (s, e) => controller.StartTake();
            _takeToCorrection.Click += (s, e) => controller.TakeToCorrection();

            var controls = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            controls.Controls.AddRange(new Control[]
            {
                ip, connect, _visualizationType, scanLineNumbering, _plotCorrected, _startTake,
                _takeToCorrection, _vectorNum, _vectorCtp
            });
            _plot.Paint += DrawPlot;
            Controls.Add(_plot);
            Controls.Add(controls);

            // The first ShowModel call runs directly because nothing has raised PropertyChanged
            // yet; after subscribing, later changes keep the controls current.
            ShowModel();
            _model.PropertyChanged += OnModelChanged;
            // After closing, model changes no longer schedule updates for this window.
            FormClosing += (s, e) => _model.PropertyChanged -= OnModelChanged;
        }

        void OnModelChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes come from worker threads; one pending update on the window's thread shows
            // all of them.
            if (IsHandleCreated && Interlocked.Exchange(ref _updatePending, 1) == 0)
            {
                BeginInvoke((Action) ShowModel);
            }
        }

        void ShowModel()
        {
            // The flag is cleared before the model is read, so a change made while this method
            // runs schedules another ShowModel instead of being lost.
            Interlocked.Exchange(ref _updatePending, 0);
            _visualizationType.Enabled = _model.PlotControlsEnabled;
            _plotCorrected.Enabled = _startTake.Enabled = _takeToCorrection.Enabled = _model.CorrectionControlsEnabled;
            _vectorNum.Text = "Vector: " + _model.VectorNumText;
            _vectorCtp.Text = "CTP: " + _model.VectorCTPText;
            _plot.Invalidate();
        }

        void DrawPlot(object sender, PaintEventArgs e)
        {
            // Sorting by X makes the line run left to right and lets the first and last points
            // give the x range; with no points, nothing is drawn on the white box.
            var points = _model.DataPoints.OrderBy(p => p.X).ToList();
            if (points.Count == 0)
            {
                return;
            }
            double minX = points[0].X, maxX = points[points.Count - 1].X;
            double minY = points.Min(p => p.Y), maxY = points.Max(p => p.Y);
            // Margins are 60 px on the left for the y labels, 10 on top, 20 on the right and 25
            // below for the x labels. For example, a 1000 by 565 box gives a 920 by 530 area at
            // (60, 10).
            var area = new Rectangle(60, 10, _plot.Width - 80, _plot.Height - 35);
            // Each point maps linearly into the area, with y flipped so that larger values sit
            // higher. A range below 1 is divided by 1 instead, so a flat series lies on the bottom
            // edge. For example, X from 0 to 255 over a width of 920 puts X=255 at 60+920=980.
            var pixels = points.Select(p => new PointF(
                (float) (area.Left + area.Width * (p.X - minX) / Math.Max(maxX - minX, 1)),
                (float) (area.Bottom - area.Height * (p.Y - minY) / Math.Max(maxY - minY, 1)))).ToArray();
            e.Graphics.DrawRectangle(Pens.Gray, area);
            // DrawLines needs at least two points, so a single point draws only the frame and the
            // labels.
            if (pixels.Length > 1)
            {
                e.Graphics.DrawLines(Pens.Blue, pixels);
            }
            // The labels show the raw ranges: max and min Y at the top and bottom of the left
            // margin, and min and max X under the area's two ends, with max X right-aligned by its
            // measured width.
            e.Graphics.DrawString(maxY.ToString(), Font, Brushes.Black, 2, area.Top);
            e.Graphics.DrawString(minY.ToString(), Font, Brushes.Black, 2, area.Bottom - Font.Height);
            e.Graphics.DrawString(minX.ToString(), Font, Brushes.Black, area.Left, area.Bottom + 4);
            var maxXText = maxX.ToString();
            e.Graphics.DrawString(maxXText, Font, Brushes.Black,
                area.Right - e.Graphics.MeasureString(maxXText, Font).Width, area.Bottom + 4);
        }
    }
}
