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
                // As Windows Forms does on .NET, an error in a control's job is shown and the
                // window stays open; under Mono it would end the program.
                Application.ThreadException += (s, e) => MessageBox.Show(e.Exception.Message, "Error");
                Application.Run(new MainWindow((MainViewModel) applicationController.MainWindowDataContext));
            }
        }
    }
}
