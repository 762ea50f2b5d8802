/*
 * Names the two pages, Device and Option.
 */
namespace DalroTo.Selrolia.Finder.ViewModel
{
    public enum Page
    {
        Device,
        Option
    }
}
