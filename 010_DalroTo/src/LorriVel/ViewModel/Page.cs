/*
 * Names the two pages the view models can show: Device and Option.
 */
namespace DalroTo.LorriVel.ViewModel
{
    public enum Page
    {
        Device,
        Option
    }
}
