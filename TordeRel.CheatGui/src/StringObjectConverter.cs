/*
 * Converts in both directions between the strings edited in the GUI and typed values, and supplies
 * a starting string for each type.
 */
using System;
using TordeRel.WinRT;
using UnityEngine;

namespace TordeRel.CheatGui {
    // Converts generic input objets to strings and also converts the strings back to Objects.
    // StringObjectConverter covers basic types of objects.
    public static class StringObjectConverter {
        public static object ConvertString(string value, Type type) {
            if (type == typeof(int))
                return Int32.Parse(value);
            if (type == typeof(float))
                return float.Parse(value);
            if (type == typeof(double))
                return double.Parse(value);
            // Looks the object up by name; GameObject.Find returns null when no object matches.
            if (type == typeof(GameObject))
                return GameObject.Find(value);
            // Only "true", in any letter case, gives true. Any other text, including "1", gives
            // false.
            if (type == typeof(bool))
                return value.ToLowerInvariant() == "true";
            // Types that WinRTHelper.IsEnum accepts are parsed by member name. Every type not
            // handled above gets the string back unchanged.
            if (WinRTHelper.IsEnum(type))
                return Enum.Parse(type, value);
            // strings
            return value;
        }

        public static string ConvertObject(object toConvert) {
            // Uses the runtime type, so toConvert must not be null.
            return ConvertObject(toConvert, toConvert.GetType());
        }

        public static string ConvertObject(object toConvert, Type toConvertFrom) {
            if (toConvertFrom == typeof(GameObject))
                return ((GameObject) toConvert).name;
            // G17 prints enough digits to tell nearby values apart, e.g. 0.1f shows as
            // 0.10000000149011612.
            if (toConvertFrom == typeof(float))
                return ((float) toConvert).ToString("G17");
            if (toConvertFrom == typeof(double))
                return ((double) toConvert).ToString("G17");
            return toConvert
                .ToString();
        }

        //A default string is required to be rendered in an User Interface. This method provides basic standard strings.
        public static string GetDefaultString(Type type) {
            if (type == typeof(int))
                return 0.ToString();
            if (type == typeof(float))
                return 0.ToString();
            if (type == typeof(double))
                return 0.ToString();
            if (type == typeof(GameObject))
                return "name";
            if (type == typeof(string))
                return "";
            // Enum.GetNames orders names by underlying value, so this is the name of the smallest
            // value.
            if (type.IsEnum)
                return Enum.GetNames(type)[0];
            // Other types show their type name. For example, bool shows "Boolean", which
            // ConvertString reads back as false.
            return type.Name;
        }
    }
}
