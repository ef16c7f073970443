namespace AcousticInspectionDataTypes
{
    /// <summary>
    /// An A-scan from the A1560 device with its three CTP values and its scan line number.
    /// </summary>
    public class A1560V01AcousticInspectionVector : AcousticInspectionVector
    {
        public int[] Ctp { set; get; }
        public int PacketNo { set; get; }
    }
}
