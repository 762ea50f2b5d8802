/*
 * Lets any ILog create a ConvenientLogger for an owner by forwarding to
 * ConvenientLogger.CreateFor.
 */
namespace DalroTo.Common.Logging
{
    public static class LogExtensions
    {
        public static ConvenientLogger CreateFor<TOwner>(this ILog log, TOwner forOwner)
        {
            return ConvenientLogger.CreateFor(log, forOwner);
        }
    }
}
