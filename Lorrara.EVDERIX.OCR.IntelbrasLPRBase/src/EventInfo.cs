using System;

namespace Lorrara.EVDERIX.OCR.IntelbrasLPRBase
{
    /// <summary>One traffic event of the camera, with its plate and picture.</summary>
    public class EventInfo
    {
        public string ID, Time, Type, GroupID, Index, Count, PlateNumber, PlateColor, PlateType, VehicleColor, VehicleType, LaneNumber, Address;
        public uint FileLenth, OffSet;
        public byte[] Buffer;
        public DateTime dataCaptura;
    }
}
