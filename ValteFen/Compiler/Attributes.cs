/*
 * Stores each record's flags and values in one delimited string on ValteFenRecord.Attributes,
 * shaped like "|key:value~value2|key2:value". Create formats one segment. AppendAttribute either
 * adds a segment or extends the value list of a key already present. HasAttribute checks for a
 * key, and optionally for a value inside that key's segment. JoinAttribute returns an extended
 * string without changing the record. All lookups are plain substring searches over the whole
 * string.
 */
using ValteFen.Compiler.Data;
using System;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ValteFen.Compiler
{
    public static class Attributes
    {
        public const string Foreground = "Foreground";

        public const string IR = "IR";
        public const string ReadOnly = "ReadOnly";
        public const string IsFake = "IsFake";
        public const string Muted = "MUTED";
        public const string TargetMixFormula = "TgtMixFx";
        public const string StandardizeCode = "StandardizeCode";

        public const string Failed = "Failed";
        public const string IYST_NoCode = "IYST_NoCode";

        public const string ChangedCategory = "OldCategory";
        public const string IsCustomTotal = "IsCustomTotal";

        /// <summary>
        /// The leading pipe lets segments be concatenated directly, and a null value produces
        /// "|key:".
        /// </summary>
        public static string Create(string key, string value)
        {
            return $"|{key}:{value}";
        }

        public static ValteFenRecord AppendAttribute(this ValteFenRecord ft, string key, string value = null)
        {
            ft.Attributes ??= string.Empty;

            // Pipe and colon mark segment and key boundaries, so a value containing either would
            // break the segment search in HasAttribute.
            if(value != null && (value.Contains('|') || value.Contains(':')))
            {
                throw new InvalidOperationException($"Attribute value({value}) cannot contain '|', ':' or '~'");
            }

            if (ft.Attributes.Contains(key))
            {
                // The record is left unchanged when no value is given or the value text already
                // appears anywhere in the string.
                if (value == null || ft.Attributes.Contains(value)) return ft;

                // The segment runs from the key to the next pipe or the string end. With "|IR:a"
                // and value "b", the section "IR:a" becomes "IR:a~b".
                var index = ft.Attributes.IndexOf(key);

                // include more values if they exist
                var nextPipe = ft.Attributes.IndexOf('|', index);
                if (nextPipe == -1) nextPipe = ft.Attributes.Length;
                var section = ft.Attributes.Substring(index, nextPipe - index);
                ft.Attributes = ft.Attributes.Replace(section, section + "~" + value);
            }
            else
            {
                ft.Attributes += Create(key, value);
            }

            return ft;
        }
        public static bool HasAttribute(this ValteFenRecord ft, string key, string? code = null)
        {
            if(ft.Attributes == null)
                return false;

            var index = ft.Attributes.IndexOf(key);

            if (index == -1) return false;

            if (code == null) return true;

            var nextPipe = ft.Attributes.IndexOf('|', index);
            if (nextPipe == -1) nextPipe = ft.Attributes.Length;

            // The code is searched for only between the key and the next pipe, so the same text
            // under a different key does not count.
            if (ft.Attributes.IndexOf(code, index, nextPipe - index) == -1) return false;

            return true;
        }
        /// <summary>
        /// Returns the extended string and leaves ft.Attributes as it was.
        /// </summary>
        public static string JoinAttribute(this ValteFenRecord ft, string key, string code)
        {
            return ft.Attributes + Create(key, code);
        }
    }
}
