// Stand-in for the live-expression library, written from this code's callers (not the product's
// source). The attribute names the IEqualityComparer that the observer cache compares instances of
// the marked type with.
using System;
using System.Collections;
using System.Collections.Concurrent;

namespace Obtics
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface, Inherited = true, AllowMultiple = false)]
	public sealed class ObticsEqualityComparerAttribute : Attribute
	{
		private static readonly ConcurrentDictionary<Type, IEqualityComparer> _comparers = new ConcurrentDictionary<Type, IEqualityComparer>();

		public ObticsEqualityComparerAttribute(Type equalityComparerType)
		{
			EqualityComparerType = equalityComparerType;
		}

		/// <summary>A type implementing System.Collections.IEqualityComparer, with a public parameterless constructor.</summary>
		public Type EqualityComparerType { get; private set; }

		/// <summary>The comparer named on the type (or a base type); default equality when none is named.</summary>
		internal static IEqualityComparer ComparerFor(Type type)
		{
			return _comparers.GetOrAdd(type, t =>
			{
				ObticsEqualityComparerAttribute attribute = (ObticsEqualityComparerAttribute)GetCustomAttribute(t, typeof(ObticsEqualityComparerAttribute), true);
				return attribute == null ? (IEqualityComparer)System.Collections.Generic.EqualityComparer<object>.Default : (IEqualityComparer)Activator.CreateInstance(attribute.EqualityComparerType);
			});
		}
	}
}
