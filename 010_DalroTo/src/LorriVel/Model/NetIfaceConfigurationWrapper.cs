namespace DalroTo.LorriVel.Model
{
    /// <summary>
    /// The stored interface entries, as the JSON store reads and writes them.
    /// </summary>
    public partial class NetIfaceConfigurationWrapper
    {
        public NetIfaceConfiguration[] Configurations { get; set; } = new NetIfaceConfiguration[0];
    }
}
