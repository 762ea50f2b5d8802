/*
 * A temporary file that exposes its path and is released by disposing it.
 */
using System;

namespace BriteLio.Common.Hosting
{
    public interface ITempFile : IDisposable
    {
        string Path { get; }
    }
}
