/*
 * Reads a numbered GPIO pin and returns its state as a bool.
 */
namespace BriteLio.Config.Hosting
{
	public interface IGpio
	{
		bool ReadPin(int pinNumber);
	}
}
