using System;

namespace System
{
	/// <summary>
	/// Holds a value that is computed once on first read, or set once before that. After the value
	/// exists, SetFactory and SetValue refuse and return false.
	/// </summary>
	public sealed class LateValue <T>
	{
		public static readonly LateValue <T> Default = new LateValue <T> (default (T));

		volatile bool isValueCreated;
		object _syncobj = new object ();
		T value;
		Func <T> valueFactory;

		public LateValue () : this (DefaultFactory) {}

		public LateValue (Func <T> valueFactory) {
			this.valueFactory = valueFactory ?? DefaultFactory;
		}

		public LateValue (T value) {
			this.value = value;
			isValueCreated = true;
		}

		public bool IsValueCreated { get {
			return isValueCreated;
		} }

		public Type ValueType { get {
			return typeof (T);
		} }

		/// <summary>
		/// Double-checked lock: the factory runs at most once even with concurrent readers. The
		/// flag is set once the factory has run, even if it throws, so a throwing factory leaves the default value in
		/// place.
		/// </summary>
		public T GetValue () {
			if (!isValueCreated) {
				lock (_syncobj) {
					if (!isValueCreated) {
						try {
							value = valueFactory == null ? DefaultFactory () : valueFactory ();
						} finally {
							isValueCreated = true;
						}
					}
				}
			}
			return value;
		}

		public bool SetFactory (Func <T> factory) {
			lock (_syncobj) {
				if (isValueCreated)
					return false;
				
				valueFactory = factory;
				return true;
			}
		}

		public bool SetValue (T value) {
			lock (_syncobj) {
				if (isValueCreated)
					return false;
				
				isValueCreated = true;
				this.value = value;
				return true;
			}
		}

		/// <summary>
		/// Reads the field without creating the value, so an unread factory shows as the default.
		/// </summary>
		public override string ToString () {
			return Convert.ToString (value);
		}

		static T DefaultFactory () {
			return default (T);
		}
	}
}
