/*
 * Base for fluent builders: Set applies an action to the shared Data and returns the builder for
 * chaining, and converting a builder to T runs Build.
 */
using System;

namespace DalroTo.BriteLio.Common.Builder
{
    internal abstract class BuilderBase<T> : IBuilder<T>
    {
        protected T Data;

        public abstract T Build();

        public BuilderBase<T> Set(Action<T> setAction)
        {
            setAction(Data);
            return this;
        }

        public static implicit operator T(BuilderBase<T> builder)
        {
            return builder.Build();
        }
    }
}
