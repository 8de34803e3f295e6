// Stand-in for UnityScript's Array (UnityScript.Lang.Array), part of Unity's script runtime, which no
// registry serves: only the members the game's scripts call.
using System.Collections.Generic;

namespace UnityScript.Lang
{
    public class Array
    {
        private readonly List<object> items = new List<object>();

        public int length { get { return items.Count; } }

        // Setting the element at index length appends it.
        public object this[int index]
        {
            get { return items[index]; }
            set { if (index == items.Count) items.Add(value); else items[index] = value; }
        }

        public void RemoveAt(int index) { items.RemoveAt(index); }

        public void push(object value) { items.Add(value); }
    }
}
