/*
 * Stores named entries in one dictionary keyed by string, where each entry holds either a string
 * or a list of strings and records which kind it is. Typed getters return null when the key is
 * missing or the entry is of the other kind. The add methods throw on a key that already exists.
 * The modify methods change only existing entries of the matching kind, while
 * addOrModifyScalarEntry overwrites an entry of either kind. The index-based accessors follow the
 * dictionary's enumeration order, from 0 to entryCount() - 1.
 */
using System.Collections.Generic;
using System.Linq;

namespace frontend_wpf
{
	class ScratchSpace
	{
		// constructor
		public ScratchSpace()
		{
			entries_ = new Dictionary<string, Entry>();
		}

		// entry type
		public enum eEntryType
		{
			SCALAR, LIST
		}

		#region Public methods

		public void addScalarEntry(string key, string value)
		{
			// Dictionary.Add throws ArgumentException for an existing key; addOrModifyScalarEntry
			// overwrites instead.
			entries_.Add(key, new Entry(value));
		}

		public void addListEntry(string key, List<string> list)
		{
			entries_.Add(key, new Entry(list));
		}

		public string getScalarEntry(string key)
		{
			Entry entry;
			if (entries_.TryGetValue(key, out entry))
				if (entry.type == eEntryType.SCALAR)
					return entry.scalarVal;
			return null;
		}

		public List<string> getListEntry(string key)
		{
			Entry entry;
			if (entries_.TryGetValue(key, out entry))
				if (entry.type == eEntryType.LIST)
					return entry.list;
			return null;
		}

		public bool modifyScalarEntry(string key, string newValue)
		{
			if (entries_.ContainsKey(key))
				if (entries_[key].type == eEntryType.SCALAR)
				{
					// Entry is a class, so writing through the indexer updates the stored object
					// in place.
					entries_[key].scalarVal = newValue;
					return true;
				}
			return false;
		}

		public bool modifyListEntry(string key, List<string> newValue)
		{
			if (entries_.ContainsKey(key))
				if (entries_[key].type == eEntryType.LIST)
				{
					// The list reference itself is stored, so later changes the caller makes to
					// that list show through getListEntry.
					entries_[key].list = newValue;
					return true;
				}
			return false;
		}

		public void addOrModifyScalarEntry(string key, string newValue)
		{
			if (entries_.ContainsKey(key))
				if (entries_[key].type == eEntryType.SCALAR)
				{
					entries_[key].scalarVal = newValue;
					return;
				}
			// Reached for a missing key or a LIST entry; the indexer inserts or replaces, so a
			// list stored under this key becomes a scalar.
			entries_[key] = new Entry(newValue);
		}

		public void removeEntry(string key)
		{
			entries_.Remove(key);
		}

		public void clear()
		{
			entries_.Clear();
		}

		public int entryCount()
		{
			return entries_.Count;
		}

		public eEntryType entryTypeAt(int index)
		{
			// ElementAt enumerates from the start on every call, so looping over all indices costs
			// quadratic time; an index outside the range throws ArgumentOutOfRangeException.
			return entries_.ElementAt(index).Value.type;
		}

		public string entryKeyAt(int index)
		{
			return entries_.ElementAt(index).Key;
		}

		public string entryScalarValAt(int index)
		{
			KeyValuePair<string, Entry> entry = entries_.ElementAt(index);
			return (entry.Value.type == eEntryType.SCALAR) ? entry.Value.scalarVal : null;
		}

		public List<string> entryListValAt(int index)
		{
			KeyValuePair<string, Entry> entry = entries_.ElementAt(index);
			return (entry.Value.type == eEntryType.LIST) ? entry.Value.list : null;
		}

		public bool hasKey(string entryKey)
		{
			return entries_.ContainsKey(entryKey);
		}

		public eEntryType entryTypeForKey(string entryKey)
		{
			if (entries_.ContainsKey(entryKey))
				return entries_[entryKey].type;
			// A missing key also yields SCALAR, so call hasKey first to tell an absent key from a
			// scalar entry.
			return eEntryType.SCALAR;
		}
		#endregion

		#region Private Entry class

		private class Entry
		{
			// constructor with scalar value
			public Entry(string scalarVal_)
			{
				type = eEntryType.SCALAR;
				scalarVal = scalarVal_;
			}

			// constructor with list
			public Entry(List<string> list_)
			{
				type = eEntryType.LIST;
				list = list_;
			}

			// type
			public eEntryType type;
			// scalar value
			public string scalarVal = null;
			// list of strings
			public List<string> list = null;
		}
		#endregion

		#region Variables

		// dictionary
		private Dictionary<string, Entry> entries_;
		#endregion
	} // class ScratchSpace
} // namespace frontend_wpf
