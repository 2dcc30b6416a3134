// Stand-in for the live-expression library, written from this code's callers (not the product's
// source). The cache of observers: one per source and key, where sources are compared with the
// comparer their type names through ObticsEqualityComparerAttribute. Observers are held weakly, so
// one nobody uses any more can be collected and is then made anew.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Obtics.Collections
{
	public sealed class ObserverCache<TValue> where TValue : class
	{
		private readonly Dictionary<Entry, WeakReference<TValue>> _entries = new Dictionary<Entry, WeakReference<TValue>>();

		public TValue GetOrCreate(object source, object key, Func<TValue> create)
		{
			Entry entry = new Entry(source, key, source == null ? (IEqualityComparer)EqualityComparer<object>.Default : ObticsEqualityComparerAttribute.ComparerFor(source.GetType()));
			lock(_entries)
			{
				WeakReference<TValue> reference;
				TValue value;
				if(_entries.TryGetValue(entry, out reference) && reference.TryGetTarget(out value))
				{
					return value;
				}
				RemoveCollected();
				value = create();
				_entries[entry] = new WeakReference<TValue>(value);
				return value;
			}
		}

		private void RemoveCollected()
		{
			List<Entry> collected = new List<Entry>();
			foreach(KeyValuePair<Entry, WeakReference<TValue>> pair in _entries)
			{
				TValue value;
				if(!pair.Value.TryGetTarget(out value))
				{
					collected.Add(pair.Key);
				}
			}
			foreach(Entry entry in collected)
			{
				_entries.Remove(entry);
			}
		}

		private sealed class Entry
		{
			private readonly object _source;
			private readonly object _key;
			private readonly IEqualityComparer _comparer;
			private readonly int _hashCode;

			public Entry(object source, object key, IEqualityComparer comparer)
			{
				_source = source;
				_key = key;
				_comparer = comparer;
				// Taken once: a source's own hash may change while it sits in the cache.
				_hashCode = HashCode.Combine(source == null ? 0 : comparer.GetHashCode(source), key);
			}

			public override int GetHashCode()
			{
				return _hashCode;
			}

			public override bool Equals(object obj)
			{
				Entry other = obj as Entry;
				return other != null && _comparer.Equals(_source, other._source) && Object.Equals(_key, other._key);
			}
		}
	}
}
