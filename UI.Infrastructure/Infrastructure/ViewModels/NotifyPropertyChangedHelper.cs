/*
 * Keeps the PropertyChanged handlers of an object that cannot derive from BaseViewModel: SetValue
 * stores a new value and raises PropertyChanged for each name given, only when the value changed.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Agilent.CyvaVik.UI.Infrastructure.ViewModels
{
    public class NotifyPropertyChangedHelper
    {
        PropertyChangedEventHandler _handlers;

        public void Add(PropertyChangedEventHandler handler)
        {
            _handlers += handler;
        }

        public void Remove(PropertyChangedEventHandler handler)
        {
            _handlers -= handler;
        }

        public bool SetValue<T>(object sender, ref T field, T value, params string[] propertyNames)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            foreach (var name in propertyNames)
                NotifyPropertyChanged(sender, name);
            return true;
        }

        public void NotifyPropertyChanged(object sender, string propertyName)
        {
            var handlers = _handlers;
            if (handlers != null)
                handlers(sender, new PropertyChangedEventArgs(propertyName));
        }
    }
}
