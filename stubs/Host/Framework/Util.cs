// Stand-in for the host platform's common utilities.
using System.Collections.Generic;

namespace Melmedex.Artemis.Common.Util
{
    public static class DictionaryUtil
    {
        /// <summary>
        /// Returns the key's value, adding a new one first when the key is missing.
        /// </summary>
        public static TValue EnsureExists<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key) where TValue : new()
        {
            if (!dictionary.TryGetValue(key, out var value))
            {
                value = new TValue();
                dictionary.Add(key, value);
            }

            return value;
        }
    }
}
