// Stand-in for Common.Infrastructure.Common.Extensions (outside framework): working replacement, task and string extensions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Common.Infrastructure.Logics.Loggers;

namespace Common.Infrastructure.Common.Extensions
{
    public static class AsyncExtensions
    {
        /// <summary>
        /// Lets the task run on without waiting for it; a failure is logged and passed to onError.
        /// </summary>
        public static void DontAwait(this Task task, Action<Exception> onError = null)
        {
            task.ContinueWith(t =>
            {
                Log.Warning(t.Exception);
                onError?.Invoke(t.Exception);
            }, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Awaits without returning to the captured context (ConfigureAwait(false)).
        /// </summary>
        public static ConfiguredTaskAwaitable FreeContext(this Task task)
        {
            return task.ConfigureAwait(false);
        }

        public static ConfiguredTaskAwaitable<T> FreeContext<T>(this Task<T> task)
        {
            return task.ConfigureAwait(false);
        }

        /// <summary>
        /// Awaits and returns to the captured context (ConfigureAwait(true)).
        /// </summary>
        public static ConfiguredTaskAwaitable KeepContext(this Task task)
        {
            return task.ConfigureAwait(true);
        }

        /// <summary>
        /// Waits for the task's result; a failure is logged and gives the default value.
        /// </summary>
        public static T GetResultSafe<T>(this Task<T> task)
        {
            try
            {
                return task.GetAwaiter().GetResult();
            }
            catch (Exception exception)
            {
                Log.Warning(exception);
                return default;
            }
        }
    }

    public static class TextExtensions
    {
        public static bool EqualsIgnoreCase(this string value, string other)
        {
            return string.Equals(value, other, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The path as a one-item sequence when it names an existing file, else an empty sequence.
        /// </summary>
        public static IEnumerable<string> GetCorrectImagePaths(this string path)
        {
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
            {
                yield return path;
            }
        }

        /// <summary>
        /// Splits on the separator, dropping empty parts; false when no part is left.
        /// </summary>
        public static bool TrySplit(this string value, char separator, out string[] parts)
        {
            parts = value?.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries) ?? new string[0];
            return parts.Length > 0;
        }
    }
}
