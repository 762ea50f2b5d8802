namespace BriteLio.Config.Hosting
{
    /// <summary>
    /// Unknown is zero, so a default-initialised value reads as Unknown.
    /// </summary>
    public enum RaspberryRevision {
        Unknown = 0x0,
        // These board revisions are from https://www.raspberrypi.org/documentation/hardware/raspberrypi/revision-codes/README.md
        Pi2Bv11Uk = 0x00a01041, // Sony, UK
        Pi2Bv11China = 0x00a21041, // Embest, China
        Pi2Bv12 = 0x00a22042, // Embest
        Pi3BUk = 0x00a02082, // Sony
        Pi3BChina = 0x00a22082, // Embest
        Pi3BPlus = 0x00a020d3, // Sony
        Pi3BPlus1_4 = 0x00a020d4, // Embest
        Pi41Gb = 0x00a03111, // Sony, 4B
        Pi42Gb1 = 0x00b03111, // Embest, 4B
        Pi42Gb2 = 0x00b03112, // Embest, 4B
        Pi42Gb3 = 0x00b03114, // Embest, 4B
        Pi44Gb1 = 0x00c03111, // Embest, 4B
        Pi44Gb2 = 0x00c03112, // Sony, 4B
        Pi44Gb3 = 0x00c03114, // Embest, 4B
        Pi48Gb = 0x00d03114, // Embest, 4B
    }
    /// <summary>
    /// Callers should handle Unknown as well as the listed board models.
    /// </summary>
    public interface IRaspberryPiInfo
    {
        RaspberryRevision GetPiRevision();
    }

}
