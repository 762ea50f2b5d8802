/*
 * Maps an lp device path to a label for its physical USB port.
 */
namespace BriteLio.Config.Hosting
{
	public interface IUsbPhysicalPortLocator
	{
		string GetPortLabel(string lpDevicePath);
	}
}
