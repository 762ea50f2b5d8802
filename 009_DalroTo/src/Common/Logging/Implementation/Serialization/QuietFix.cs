/*
 * Ignores every update, so data fixed through it stays empty.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;


namespace DalroTo.Common.Logging.Implementation.Serialization
{
	public class QuietFix : IFix
	{
		public static readonly IFix Instance = new QuietFix ();

		public void Update (IDictionary target, object valueKey, object source)
		{}
	}
}
