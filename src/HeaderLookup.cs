/*
 * Keeps an ordered list of key-value pairs, each a two-element array with the key at index 0 and
 * the value at index 1, filled by hand or by splitting query-style text. Lookups compare with ==
 * and stop at the first match, so duplicate keys are kept but only the earliest is read, changed
 * or removed.
 */
using System;
using System.Collections.Generic;

	public class HeaderLookup {
			public List<string[]> Items;
			public string this[int index] {
				get {
					return Items[index][1];
				}
				set {
					Items[index][1] = value;
				}
			}
			/// <summary>
			/// A missing key reads as an empty string, and assigning to a missing key does nothing;
			/// use SetValue with addIfMissing to add.
			/// </summary>
			public string this[string key] {
				get {
					return GetValue(key);
				}
				set {
					SetValue(key,value);
				}
			}
			public void Add(string key,string value) {
				Items.Add(new string[] { key, value});
			}
			public void Add(string[] pair) {
				Items.Add(pair);
			}
			public void AddRange(List<string[]> pairs) {
				for (int i = 0; i < pairs.Count; i++) Items.Add(pairs[i]);
			}
			public void Parse(string text) {
				Parse(text,"&","=");
			}
			/// <summary>
			/// Every character of separators splits the text; each piece is cut at its first
			/// assignment string, and pieces without one are dropped. For example,
			/// "a=1&amp;b=x=y&amp;c" adds ("a","1") and ("b","x=y") and skips "c".
			/// </summary>
			public void Parse(string text,string separators,string assignment) {
				string[] parts;
				int index;
				string part;
				int position;
				string key,value;
				parts = text.Split(separators.ToCharArray());
				index = 0;
				while (true) {
					if (index >= parts.Length) break;
					part = parts[index];
					position = part.IndexOf(assignment,0);
					if (position > -1) {
						key = part.Substring(0, position);
						value = part.Substring(position + assignment.Length, part.Length - position - assignment.Length);
						Add(key,value);
					}
					index++;
				}
			}
			public int IndexOfKey(string key) {
				return IndexOf(key,0);
			}
			public int IndexOf(string key) {
				return IndexOf(key,0);
			}
			public int IndexOfValue(string value) {
				return IndexOf(value,1);
			}
			/// <summary>
			/// Column 0 searches keys and column 1 values; -1 means no match.
			/// </summary>
			public int IndexOf(string text,int column) {
				int found,count,index;
				count = Items.Count;
				found = -1;
				index = 0;
				while (index < count) {
					if (Items[index][column] == text) {
						found = index;
						break;
					}
					index++;
				}
				return found;
			}
			public string GetValue(string key) {
				string value;
				int index;
				index = IndexOfKey(key);
				if (index < 0) {
					value="";
				} else {
					value = Items[index][1];
					}
				return value;
			}
			public void SetValue(string key,string value) {
				int index = IndexOfKey(key);
				if (index < 0) {
					return ;
				}
				Items[index][1] = value;
			}
			public void SetValue(string key,string value,bool addIfMissing) {
				int index;
				index=IndexOfKey(key);
				if (index < 0) {
					if (addIfMissing)
						Add(new string[] { key, value});
					return ;
				}
				Items[index][1] = value;
			}
			/// <summary>
			/// Each sorted key takes the first remaining pair with that key, so duplicates keep
			/// their relative order. Pairs are copied into new arrays and a new list.
			/// </summary>
			public void Sort() {
				List<string> keys;
				List<string[]> sorted,rest;
				int i,j,index;
				string key,value;
				keys=new List<string>() ;
				sorted = new List<string[]>() ;
				for (i = 0;i < Items.Count;i++)
		    		keys.Add(Items[i][0]);
				keys.Sort();
				rest = new List<string[]>(Items);
				for (j = 0; j < keys.Count;j++) {
					key=keys[j];
					index = rest.FindIndex(p => p[0] == key);
					value = rest[index][1];
					rest.RemoveAt(index);
				        sorted.Add(new string[] { key, value});
						}
					Items = sorted;
			}
			public void Remove(string key) {
				int index;
				index=IndexOfKey(key);
				if (index < 0)
					   return ;
		        Items.RemoveAt(index);
			}
			public void Clear() {
				Items.Clear();
			}

			public HeaderLookup() {
				this.Items=new List<string[]>();
			}
	}
