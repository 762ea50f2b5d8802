/*
 * Base for builders: Set mutates the protected Data and returns the builder, and the builder
 * converts implicitly through Build.
 */
using System;

namespace BriteLio.Common.Builder
{
  public abstract class BuilderBase<T> : IBuilder<T>
  {
    protected T Data;
    public static implicit operator T(BuilderBase<T> builder) => builder.Build();
    public abstract T Build();

    public BuilderBase<T> Set(Action<T> setAction)
    {
      setAction(Data);
      return this;
    }
  }
}
