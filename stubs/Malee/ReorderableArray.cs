// Stand-in for Malee's Reorderable List: ReorderableArray<T> is a list the inspector can reorder;
// at run time it is an IList<T> over a List<T>. The items sit in the serialized field `array`
// (protected, so the cloner and JsonUtility see it through a derived class such as CharList).
// ReorderableAttribute only drives the inspector.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Malee
{
    [Serializable]
    public abstract class ReorderableArray<T> : ICloneable, IList<T>, ICollection<T>, IEnumerable<T>
    {
        public bool IsReadOnly { get { return false; } }
        [SerializeField]
        protected List<T> array = new List<T>();

        public ReorderableArray() : this(0) { }
        public ReorderableArray(int length) { array = new List<T>(length); }

        public T this[int index]
        {
            get { return array[index]; }
            set { array[index] = value; }
        }

        public int Length { get { return array.Count; } }
        public int Count { get { return array.Count; } }

        public object Clone() { return new List<T>(array); }
        public void CopyFrom(IEnumerable<T> value) { array.Clear(); array.AddRange(value); }
        public bool Contains(T value) { return array.Contains(value); }
        public int IndexOf(T value) { return array.IndexOf(value); }
        public void Insert(int index, T item) { array.Insert(index, item); }
        public void RemoveAt(int index) { array.RemoveAt(index); }
        public void Add(T item) { array.Add(item); }
        public void AddRange(IEnumerable<T> collection) { array.AddRange(collection); }
        public void Clear() { array.Clear(); }
        public void CopyTo(T[] destination, int arrayIndex) { array.CopyTo(destination, arrayIndex); }
        public bool Remove(T item) { return array.Remove(item); }
        public T[] ToArray() { return array.ToArray(); }
        public List<T> ToList() { return new List<T>(array); }
        public IEnumerator<T> GetEnumerator() { return array.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return array.GetEnumerator(); }
    }

    public class ReorderableAttribute : PropertyAttribute
    {
        public bool add, remove, draggable, singleLine, paginate, sortable, labels = true;
        public string elementNameProperty, elementNameOverride, elementIconPath;

        public ReorderableAttribute() : this(null) { }
        public ReorderableAttribute(string elementNameProperty) : this(true, true, true, elementNameProperty, null, null) { }
        public ReorderableAttribute(string elementNameProperty, string elementIconPath) : this(true, true, true, elementNameProperty, null, elementIconPath) { }
        public ReorderableAttribute(string elementNameProperty, string elementNameOverride, string elementIconPath) : this(true, true, true, elementNameProperty, elementNameOverride, elementIconPath) { }
        public ReorderableAttribute(bool add, bool remove, bool draggable, string elementNameProperty = null, string elementNameOverride = null, string elementIconPath = null)
        {
            this.add = add;
            this.remove = remove;
            this.draggable = draggable;
            this.sortable = true;
            this.elementNameProperty = elementNameProperty;
            this.elementNameOverride = elementNameOverride;
            this.elementIconPath = elementIconPath;
        }
    }
}
