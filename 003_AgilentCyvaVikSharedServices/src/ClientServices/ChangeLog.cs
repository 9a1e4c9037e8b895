/*
 * Accumulates parameter edits and renders them as a text summary, one formatted line per
 * parameter. AddChange ignores edits where the old and new values are equal. For a parameter
 * already recorded, it keeps the first old value and replaces only the new one, so A→B then B→C is
 * reported as A→C, while A→B then B→A stays recorded as A→A.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Agilent.CyvaVik.SharedServices.ClientServices
{
    internal class ChangeLog
    {
        private class ValuePair
        {
            public string Initial;
            public string New;
        }

        private readonly Dictionary<string, ValuePair> _changes = new Dictionary<string, ValuePair>(); 

        public void AddChange(string parameterName, string oldValue, string newValue)
        {
            if (oldValue == newValue)
            {
                return;
            }

            if (_changes.ContainsKey(parameterName))
            {
                var initialValue = _changes[parameterName].Initial;
                _changes[parameterName] = new ValuePair { Initial = initialValue, New = newValue };
            }
            else
            {
                _changes.Add(parameterName, new ValuePair {Initial = oldValue, New = newValue});
            }
        }

        private IEnumerable<string> GetLogMessages()
        {
            return _changes.Select(kv => string.Format(ActivityLogMessages.OneChangeMessageFormat, 
                                                                        kv.Key, kv.Value.Initial, kv.Value.New));
        }


        public string GetSummary()
        {
            // Lines are joined with newlines and one more newline is appended, so an empty log
            // returns just a newline.
            return String.Join(Environment.NewLine, GetLogMessages().ToArray()) + Environment.NewLine;
        }

        public void Reset()
        {
            _changes.Clear();
        }
    }
}
