/*
 * Runs every action in a sequence without stopping at the first failure, then throws one
 * AggregateException holding every failure. A null sequence does nothing, and a null element fails
 * like any other action.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalroTo.BriteLio.Common.Extensions
{
    internal static class ActionsExtensions
    {
        public static void TryAll(this IEnumerable<Action> actions)
        {
            if (actions == null)
            {
                return;
            }

            var errors = new List<Exception>();

            // The outer catch handles a failure of the sequence's own enumeration, which ends the
            // loop; that failure is reported along with earlier action failures.
            try
            {
                foreach (var action in actions)
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        errors.Add(e);
                    }
                }
            }
            catch (Exception e)
            {
                errors.Add(e);
            }

            if (errors.Any())
            {
                throw new AggregateException("Some actions failed", errors.ToArray());
            }
        }
    }
}
