/*
 * Settings and take commands that the application controller implements and the view model uses.
 */
using MathildaCrossHatchGUI.ViewModels;

namespace MathildaCrossHatchGUI.Controllers
{
    public interface IMainLogicController
    {
        VisualizationType VisualizationType { get; set; }

        bool ScanLineNumberStampingEnabled { get; set; }
        bool PlotCorrected { get; set; }

        //Dialogs
        void TakeToCorrection();
        void StartTake();
    }
}
