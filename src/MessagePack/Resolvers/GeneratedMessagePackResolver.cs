#pragma warning disable 219
#pragma warning disable 168

namespace MessagePack.Resolvers
{
    using System;

    /// <summary>
    /// Resolver that only answers for the eleven types listed in the helper's lookup.
    /// </summary>
    public class GeneratedResolver : global::MessagePack.IFormatterResolver
    {
        public static readonly global::MessagePack.IFormatterResolver Instance = new GeneratedResolver();

        /// <summary>
        /// The private constructor leaves Instance as the only instance that can be created.
        /// </summary>
        GeneratedResolver()
        {
        }

        /// <summary>
        /// Returns null for any type the helper does not know, so a caller needs another source for
        /// those types.
        /// </summary>
        public global::MessagePack.Formatters.IMessagePackFormatter<T> GetFormatter<T>()
        {
            return FormatterCache<T>.Formatter;
        }

        /// <summary>
        /// Each closed FormatterCache&lt;T&gt; has its own static field, so the lookup and
        /// construction happen only once per T.
        /// </summary>
        static class FormatterCache<T>
        {
            public static readonly global::MessagePack.Formatters.IMessagePackFormatter<T> Formatter;

            static FormatterCache()
            {
                // The helper returns an object. The cast to the typed interface succeeds because
                // each index creates a formatter for exactly the type mapped to it.
                var f = GeneratedResolverGetFormatterHelper.GetFormatter(typeof(T));
                // If the type is unknown, the field keeps its default of null.
                if (f != null)
                {
                    Formatter = (global::MessagePack.Formatters.IMessagePackFormatter<T>)f;
                }
            }
        }
    }
}

namespace MessagePack.Resolvers
{
    using System;
    using MessagePack;

    internal static class GeneratedResolverGetFormatterHelper
    {
        /// <summary>
        /// Maps each supported type to a small index that selects a case in GetFormatter.
        /// </summary>
        static readonly global::System.Collections.Generic.Dictionary<Type, int> lookup;

        static GeneratedResolverGetFormatterHelper()
        {
            // The capacity of 11 equals the number of entries, indices 0 to 10.
            lookup = new global::System.Collections.Generic.Dictionary<Type, int>(11)
            {
                {typeof(global::GlobalVariables.Filter[]), 0 },
                {typeof(global::System.Collections.Generic.Dictionary<string, global::EmitterReceiver>), 1 },
                {typeof(global::System.Collections.Generic.Dictionary<string, int>), 2 },
                {typeof(global::System.Collections.Generic.List<global::GlobalVariables.Filter>), 3 },
                {typeof(global::System.Collections.Generic.List<global::GlobalVariables.Location>), 4 },
                {typeof(global::EmitterReceiver.EmitterType), 5 },
                {typeof(global::GlobalVariables.DIRECTION), 6 },
                {typeof(global::EmitterReceiver), 7 },
                {typeof(global::GlobalVariables.Filter), 8 },
                {typeof(global::GlobalVariables.Location), 9 },
                {typeof(global::LevelStateHolder), 10 },
            };
        }

        internal static object GetFormatter(Type t)
        {
            int key;
            // Unknown types return null before the switch runs.
            if (!lookup.TryGetValue(t, out key)) return null;

            // Each call creates a new formatter instance. The per-type cache in GeneratedResolver
            // means this normally happens once per type.
            switch (key)
            {
                case 0: return new global::MessagePack.Formatters.ArrayFormatter<global::GlobalVariables.Filter>();
                case 1: return new global::MessagePack.Formatters.DictionaryFormatter<string, global::EmitterReceiver>();
                case 2: return new global::MessagePack.Formatters.DictionaryFormatter<string, int>();
                case 3: return new global::MessagePack.Formatters.ListFormatter<global::GlobalVariables.Filter>();
                case 4: return new global::MessagePack.Formatters.ListFormatter<global::GlobalVariables.Location>();
                case 5: return new global::MessagePack.Formatters.EmitterReceiver_EmitterTypeFormatter();
                case 6: return new global::MessagePack.Formatters.GlobalVariables_DIRECTIONFormatter();
                case 7: return new global::MessagePack.Formatters.EmitterReceiverFormatter();
                case 8: return new global::MessagePack.Formatters.GlobalVariables_FilterFormatter();
                case 9: return new global::MessagePack.Formatters.GlobalVariables_LocationFormatter();
                case 10: return new global::MessagePack.Formatters.LevelStateHolderFormatter();
                default: return null;
            }
        }
    }
}

#pragma warning restore 168
#pragma warning restore 219
