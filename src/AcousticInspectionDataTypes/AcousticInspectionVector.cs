using System.Collections.Generic;

namespace AcousticInspectionDataTypes
{
    /// <summary>
    /// The samples of one A-scan.
    /// </summary>
    public class AcousticInspectionVector : List<short>
    {
    }
}
