using System.Collections.Generic;

namespace AcousticInspectionDataTypes
{
    /// <summary>
    /// A batch of vectors handed from one stage to the next.
    /// </summary>
    public class AcousticInspectionData : List<AcousticInspectionVector>
    {
        public AcousticInspectionData()
        {
        }

        public AcousticInspectionData(int capacity) : base(capacity)
        {
        }
    }
}
