/*
 * Supplies Utf8Json formatters for a fixed set of types: a string-to-string dictionary, strings,
 * string arrays and two string tuples. A generic static cache asks the helper once per type T. The
 * helper maps the type to an index and builds the matching Utf8Json formatter, and unknown types
 * get a null formatter.
 */
using System;
using System.Collections.Generic;
using Utf8Json;
// ReSharper disable UnusedType.Global
// ReSharper disable UnusedMember.Global
#pragma warning disable 219
#pragma warning disable 168
#pragma warning disable 414
#pragma warning disable 649

namespace NORLAFEN.Addressables
{
    public class AddressablesJsonResolver : global::Utf8Json.IJsonFormatterResolver
    {
        /// <summary>
        /// The constructor is private, so this shared instance is the only one.
        /// </summary>
        public static readonly global::Utf8Json.IJsonFormatterResolver Instance = new AddressablesJsonResolver();

        AddressablesJsonResolver()
        {
        }

        public global::Utf8Json.IJsonFormatter<T> GetFormatter<T>()
        {
            // Reading the static field runs FormatterCache<T>'s static constructor on first use,
            // so each T is resolved once and then reused.
            return FormatterCache<T>.formatter;
        }
        
        private static class FormatterCache<T>
        {
            public static readonly global::Utf8Json.IJsonFormatter<T> formatter;

            static FormatterCache()
            {
                var f = AddressablesJsonResolverFormatterResolverGetFormatterHelper.GetFormatter(typeof(T));
                // A null result leaves formatter null, and Utf8Json receives that null for
                // unsupported types.
                if (f != null)
                {
                    formatter = (global::Utf8Json.IJsonFormatter<T>)f;
                }
            }
        }
    }
    internal static class AddressablesJsonResolverFormatterResolverGetFormatterHelper
    {
        static readonly Dictionary<Type, int> lookup;

        static AddressablesJsonResolverFormatterResolverGetFormatterHelper()
        {
            // The capacity of 5 matches the five entries, and each index must match a case in the
            // switch in GetFormatter.
            lookup = new Dictionary<Type, int>(5)
            {
                {typeof(System.Collections.Generic.Dictionary<System.String, System.String>), 0 },
                {typeof(System.String), 1 },
                {typeof(System.String[]), 2 },
                {typeof(System.Tuple<System.String, System.String>), 3 },
                {typeof(System.Tuple<System.String, System.Guid>), 4 }
            };
        }

        internal static object GetFormatter(Type t)
        {
            int key;
            // Matching is by exact Type, so subclasses and dictionaries or tuples with other type
            // arguments get no formatter.
            if (!lookup.TryGetValue(t, out key)) return null;

            switch (key)
            {
                case 0: return new Utf8Json.Formatters.DictionaryFormatter<System.String, System.String>();
                case 1: return new Utf8Json.Formatters.StringFormatter();
                case 2: return new Utf8Json.Formatters.ArrayFormatter<System.String>();
                case 3: return new Utf8Json.Formatters.TupleFormatter<System.String, System.String>();
                case 4: return new Utf8Json.Formatters.TupleFormatter<System.String, System.Guid>();
                default: return null;
            }
        }
    }
}
#pragma warning restore 168
#pragma warning restore 219
#pragma warning restore 414
#pragma warning restore 649
