/*
 * Display modes; each one selects a processing stage and a drawing routine.
 */
namespace MathildaCrossHatchGUI.ViewModels
{
    public enum VisualizationType
    {
        ASCAN,
        BSCAN,
        CSCAN,
        H_T_PLOT,
        CORRECTION
    }
}
