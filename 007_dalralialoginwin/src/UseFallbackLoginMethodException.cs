/*
 * Exception type with no members of its own beyond a parameterless constructor.
 */
using System;

namespace dalralia.login.win
{
    internal class UseFallbackLoginMethodException : Exception
    {
        public UseFallbackLoginMethodException() : base()
        {
        }
    }
}
