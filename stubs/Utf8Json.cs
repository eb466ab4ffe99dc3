// Stand-in for Utf8Json, which no NuGet copy here serves: the members this package calls,
// with each formatter handing the JSON work on to System.Text.Json.
using System;
using System.Collections.Generic;
using System.IO;

namespace Utf8Json
{
    public interface IJsonFormatter<T>
    {
        void Serialize(Stream stream, T value);
        T Deserialize(Stream stream);
    }

    public interface IJsonFormatterResolver
    {
        IJsonFormatter<T> GetFormatter<T>();
    }

    public static class JsonSerializer
    {
        public static void Serialize<T>(Stream stream, T value, IJsonFormatterResolver resolver) => FormatterFor<T>(resolver).Serialize(stream, value);

        public static T Deserialize<T>(Stream stream, IJsonFormatterResolver resolver) => FormatterFor<T>(resolver).Deserialize(stream);

        private static IJsonFormatter<T> FormatterFor<T>(IJsonFormatterResolver resolver)
        {
            // A type with no formatter throws InvalidOperationException in this stub, where
            // Utf8Json throws its FormatterNotRegisteredException.
            return resolver.GetFormatter<T>() ?? throw new InvalidOperationException($"{typeof(T)} is not registered in resolver: {resolver.GetType()}");
        }
    }
}

namespace Utf8Json.Formatters
{
    public class SystemTextJsonFormatter<T> : IJsonFormatter<T>
    {
        public void Serialize(Stream stream, T value) => System.Text.Json.JsonSerializer.Serialize(stream, value);
        public T Deserialize(Stream stream) => System.Text.Json.JsonSerializer.Deserialize<T>(stream);
    }

    public class DictionaryFormatter<TKey, TValue> : SystemTextJsonFormatter<Dictionary<TKey, TValue>>
    {
    }

    public class StringFormatter : SystemTextJsonFormatter<string>
    {
    }

    public class ArrayFormatter<T> : SystemTextJsonFormatter<T[]>
    {
    }

    public class TupleFormatter<T1, T2> : SystemTextJsonFormatter<Tuple<T1, T2>>
    {
    }
}
