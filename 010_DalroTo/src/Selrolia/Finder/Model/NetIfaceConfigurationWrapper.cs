namespace DalroTo.Selrolia.Finder.Model
{
    public partial class NetIfaceConfigurationWrapper
    { }
}
