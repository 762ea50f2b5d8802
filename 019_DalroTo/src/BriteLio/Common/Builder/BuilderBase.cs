/*
 * Builder base: Set runs an action on Data and returns the same builder for chaining, and
 * assigning a builder to T calls Build.
 */
using System;

namespace BriteLio.Common.Builder
{
	internal abstract class BuilderBase<T> : IBuilder<T>
	{
		protected T Data;

		public abstract T Build();

		public static implicit operator T(BuilderBase<T> builder)
		{
			return builder.Build();
		}

		public BuilderBase<T> Set(Action<T> setAction)
		{
			setAction(Data);
			return this;
		}
	}
}
