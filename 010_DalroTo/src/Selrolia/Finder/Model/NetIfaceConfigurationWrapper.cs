namespace DalroTo.LorriVel.Model
{
    public partial class NetIfaceConfigurationWrapper
    { }
}
