using System;
using System.Windows.Forms;
using MathildaCrossHatchGUI.Controllers;
using MathildaCrossHatchGUI.ViewModels;

namespace MathildaCrossHatchGUI
{
    static class Program
    {
        /// <summary>
        /// Builds the processing chain, runs the main window on its data context and disposes the
        /// chain when the window closes.
        /// </summary>
        [STAThread]
        static void Main()
        {
            using (var applicationController = new ApplicationController())
            {
                applicationController.Init();
                Application.EnableVisualStyles();
                Application.Run(new MainWindow((MainViewModel) applicationController.MainWindowDataContext));
            }
        }
    }
}
