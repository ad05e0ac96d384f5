/*
 * Keeps every value as text in one dictionary keyed by attribute, so an Add of any type overwrites
 * whatever was stored under that name before; ints are written in the invariant culture and bools
 * as "1" or "0". ClearData empties the dictionary as well as the base text.
 */
using System.Collections.Generic;
using System.Globalization;

namespace pan
{
    // A save file read as named values (SaveManager's current save): ints, bools and strings by attribute name,
    // each with the caller's standard value when the attribute was never stored.
    public class SaveDataHelper : SaveDataFormat
    {
        private Dictionary<string, string> values = new Dictionary<string, string>();

        public void AddInt(string attribute, int value)
        {
            values[attribute] = value.ToString(CultureInfo.InvariantCulture);
        }

        public void AddBool(string attribute, bool value)
        {
            values[attribute] = value ? "1" : "0";
        }

        public void AddString(string attribute, string value)
        {
            values[attribute] = value;
        }

        public int GetInt(string attribute, int standardValue)
        {
            int value;
            // Text that is not an integer, such as a string stored under the same name with
            // AddString, also gives standardValue.
            if (values.TryGetValue(attribute, out var text) && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return standardValue;
        }

        public bool GetBoolean(string attribute, bool standardValue)
        {
            if (values.TryGetValue(attribute, out var text))
            {
                // Any text other than "1" reads as false, so a stored string returns false rather
                // than the default.
                return text == "1";
            }
            return standardValue;
        }

        public string GetString(string attribute, string standardValue)
        {
            if (values.TryGetValue(attribute, out var text))
            {
                return text;
            }
            return standardValue;
        }

        public override void ClearData()
        {
            base.ClearData();
            values.Clear();
        }
    }
}
