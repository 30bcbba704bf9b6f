// Stand-in for the Inventor API (COM interop, namespace Inventor): the 1-based collections the add-ins enumerate and index.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Inventor
{
    /// <summary>Base of the stand-in's collections: 1-based like the host's, enumerable, kept in memory.</summary>
    public class InventorCollection<T> : IEnumerable
    {
        internal readonly List<T> Items = new List<T>();

        public InventorCollection() { }

        internal InventorCollection(IEnumerable<T> items) { Items.AddRange(items); }

        public int Count { get { return Items.Count; } }

        public T this[int index] { get { return Items[index - 1]; } }

        public IEnumerator GetEnumerator() { return Items.GetEnumerator(); }

        internal void AddItem(T item) { Items.Add(item); }
    }

    public class ObjectCollection : InventorCollection<object>
    {
        public void Add(object item) { AddItem(item); }
        public void Clear() { Items.Clear(); }
    }

    public class ObjectsEnumerator : InventorCollection<object>
    {
        public ObjectsEnumerator(IEnumerable<object> items) : base(items) { }
    }

    public class NameValueMap : InventorCollection<object>
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public object get_Value(string name) { return values[name]; }

        public void Add(string name, object value) { values[name] = value; AddItem(value); }

        public void set_Value(string name, object value) { Add(name, value); }
    }

    /// <summary>A host property that is read with a string index, such as NameIsUsed["name"].</summary>
    public class NameLookup<T>
    {
        readonly Func<string, T> lookup;

        internal NameLookup(Func<string, T> lookup) { this.lookup = lookup; }

        public T this[string name] { get { return lookup(name); } }
    }
}
