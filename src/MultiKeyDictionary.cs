/*
 * A two-level dictionary that maps a first key to an inner dictionary of second keys and values.
 */
using System.Collections.Generic;

public class MultiKeyDictionary<T1,T2,T3> : Dictionary<T1,Dictionary<T2,T3>> {

	/// <summary>
	/// This indexer hides the base one and has no setter. Reading a missing first key adds and
	/// returns a new empty inner dictionary, so plain lookups create entries.
	/// </summary>
	public Dictionary<T2, T3> this[T1 key] { 
		get { 
			if (!this.ContainsKey(key)) {
				this.Add(key, new Dictionary<T2, T3>());
			}
			Dictionary<T2, T3> dict;
			this.TryGetValue(key, out dict);
			return dict;
		} 
	}

	/// <summary>
	/// Returns false without adding anything when key1 is absent, unlike the indexer.
	/// </summary>
	public bool ContainsKey (T1 key1, T2 key2) {
		Dictionary<T2, T3> dict;
		TryGetValue(key1, out dict);
		if (dict == null) return false;
		return dict.ContainsKey(key2);
	}
}
