/*
 * Notification event identified by name: equality and hashing go by Name, ordering goes by
 * DisplayName, and the constructor sets both to the same string.
 */
using System;
using Agilent.CyvaVik.Notification;

namespace Agilent.CyvaVik.SharedServices.Notification {
    public class Event : IComparable {
        public readonly string DisplayName;
        public readonly string Name;

        public Event(string name) {
            Name = name;
            DisplayName = name;
        }

        public override string ToString() {
            return DisplayName;
        }
        public override bool Equals(object obj) {
            Event e = obj as Event;
            return e != null && e.Name == this.Name;
        }
        public override int GetHashCode() {
            return this.Name.GetHashCode();
        }

        public int CompareTo(object obj) {
            Event e = obj as Event;
            // A null or non-Event argument returns 1, so this instance sorts after it.
            if (e == null) return 1;
            return string.Compare(DisplayName, e.DisplayName);
        }
    }
}
