/*
 * Static helpers that merge entries into, or remove keys from, one dictionary using another of the
 * same key and value types.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorleVio.Framework.Support.Collections {
    public static class DictionaryHelper<TKey, TValue> {

        /// <summary>
        /// Keys already in toDictionary keep their values, and only missing keys are added.
        /// </summary>
        public static void CopyContents(Dictionary<TKey, TValue> fromDictionary, Dictionary<TKey, TValue> toDictionary) {
            Array.ForEach(fromDictionary.ToArray(),
                pair => {
                    if (!toDictionary.ContainsKey(pair.Key))
                        toDictionary.Add(pair.Key, pair.Value);
                });
        }

        /// <summary>
        /// Removes every key of subtrahend from minuend whatever the values; the ToArray snapshot
        /// keeps removal valid even when both arguments are one dictionary.
        /// </summary>
        public static void SubtractContents(Dictionary<TKey, TValue> minuend, Dictionary<TKey, TValue> subtrahend) {
            Array.ForEach(subtrahend.ToArray(), 
                pair => {
                    if (minuend.ContainsKey(pair.Key))
                        minuend.Remove(pair.Key);
                });
        }
    }
}
