/*
 * Declares an empty public class with no members.
 */
namespace DalroTo.BriteLio.Powershell.Cmdlet
{
  public class Void
  {
  }
}
