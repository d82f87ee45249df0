// Stand-in of the part of Unity's runtime library UnityScript.Lang that the project's scripts call:
// the dynamic Array.
using System;
using System.Collections;

namespace UnityScript.Lang
{
	public class Array : IEnumerable
	{
		readonly ArrayList items = new ArrayList();

		public Array() { }

		public Array(IEnumerable collection)
		{
			foreach (object item in collection)
				items.Add(item);
		}

		public int length { get { return items.Count; } }

		public int Count { get { return items.Count; } }

		public object this[int index]
		{
			get { return items[index]; }
			set { items[index] = value; }
		}

		public void Push(object value) { items.Add(value); }

		public void Add(object value) { items.Add(value); }

		public void Clear() { items.Clear(); }

		public System.Array ToBuiltin(Type type) { return items.ToArray(type); }

		public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
	}
}
