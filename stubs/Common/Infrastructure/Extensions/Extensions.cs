// Stand-in for Common.Infrastructure.Extensions (outside framework): working replacement, argument, string and collection extensions.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Common.Files.Helpers;
using Common.Infrastructure.Enums;

namespace Common.Infrastructure.Extensions
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// The value itself; throws ArgumentNullException naming the parameter when it is null.
        /// </summary>
        public static T OrThrowIfNull<T>(this T value, string parameterName)
        {
            if (value == null)
            {
                throw new ArgumentNullException(parameterName);
            }

            return value;
        }

        public static bool IsNull<T>(this T value) where T : class
        {
            return value == null;
        }

        public static List<T> ToSingleItemList<T>(this T item)
        {
            return new List<T> { item };
        }

        public static T[] ToSingleItemArray<T>(this T item)
        {
            return new[] { item };
        }
    }

    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// Null for an empty string, else the string itself.
        /// </summary>
        public static string OrNullIfEmpty(this string value)
        {
            return string.IsNullOrEmpty(value) ? null : value;
        }

        /// <summary>
        /// True when the file path has a camera RAW extension.
        /// </summary>
        public static bool IsCameraRaw(this string filePath)
        {
            return ImageFileTypes.IsRawExtension(Path.GetExtension(filePath));
        }

        /// <summary>
        /// The filter type named by the identifier (case is ignored).
        /// </summary>
        public static FilterType ToFilterType(this string identifier)
        {
            return (FilterType)Enum.Parse(typeof(FilterType), identifier, true);
        }
    }

    public static class EnumerableExtensions
    {
        /// <summary>
        /// True when the sequence is not null and has at least one item.
        /// </summary>
        public static bool HasItems<T>(this IEnumerable<T> source)
        {
            return source != null && source.Any();
        }

        /// <summary>
        /// Consecutive chunks of at most chunkSize items.
        /// </summary>
        public static IEnumerable<IEnumerable<T>> ChunkBy<T>(this IEnumerable<T> source, int chunkSize)
        {
            var chunk = new List<T>(chunkSize);
            foreach (var item in source)
            {
                chunk.Add(item);
                if (chunk.Count == chunkSize)
                {
                    yield return chunk;
                    chunk = new List<T>(chunkSize);
                }
            }

            if (chunk.Count > 0)
            {
                yield return chunk;
            }
        }

        /// <summary>
        /// Stores the value under the key, replacing any value already there.
        /// </summary>
        public static void AddOrUpdate<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            dictionary[key] = value;
        }

        public static void AddIfNotNull<T>(this List<T> list, T item)
        {
            if (item != null)
            {
                list.Add(item);
            }
        }

        public static IReadOnlyCollection<T> ToExtendedReadOnly<T>(this IEnumerable<T> source)
        {
            return new ReadOnlyCollection<T>(source.ToList());
        }

        /// <summary>
        /// The items and, depth first, all items reached through the child selector.
        /// </summary>
        public static IEnumerable<T> SelectManyRecursive<T>(this IEnumerable<T> source, Func<T, IEnumerable<T>> childrenSelector)
        {
            foreach (var item in source)
            {
                yield return item;

                var children = childrenSelector(item);
                if (children != null)
                {
                    foreach (var child in children.SelectManyRecursive(childrenSelector))
                    {
                        yield return child;
                    }
                }
            }
        }

        /// <summary>
        /// The items whose selected text contains every key word, ignoring case.
        /// </summary>
        public static IEnumerable<T> WhereSelectMatchesAll<T>(this IEnumerable<T> source, Func<T, string> textSelector, string[] keyWords)
        {
            return source.Where(item =>
            {
                var text = textSelector(item) ?? string.Empty;
                return keyWords.All(word => text.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0);
            });
        }
    }
}
