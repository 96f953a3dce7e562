// Stand-in for Common.Infrastructure.Logics.Loggers (outside framework): working replacement, logs to standard error and a log file.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Common.Infrastructure.Interfaces.Loggers;

namespace Common.Infrastructure.Logics.Loggers
{
    /// <summary>
    /// Writes each entry to standard error and appends it to %TEMP%/Sydalin.DAM/log.txt.
    /// </summary>
    public static class Log
    {
        private static readonly object _sync = new object();

        public static string LogFilePath { get; } = Path.Combine(Path.GetTempPath(), "Sydalin.DAM", "log.txt");

        public static void Info(string message)
        {
            Write("INFO", message);
        }

        public static void Warning(string message)
        {
            Write("WARNING", message);
        }

        public static void Warning(Exception exception)
        {
            Write("WARNING", exception?.ToString());
        }

        public static void Error(string message)
        {
            Write("ERROR", message);
        }

        public static void Error(Exception exception)
        {
            Write("ERROR", exception?.ToString());
        }

        public static void Error(Exception exception, string message)
        {
            Write("ERROR", message + Environment.NewLine + exception);
        }

        private static void Write(string level, string message)
        {
            var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {message}";
            lock (_sync)
            {
                Console.Error.WriteLine(line);
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(LogFilePath));
                    File.AppendAllText(LogFilePath, line + Environment.NewLine);
                }
                catch (IOException)
                {
                    // The entry is already on standard error.
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }
    }

    public static class LoggersFactory
    {
        public static IPerformanceLogger CreatePerformanceLogger()
        {
            return new PerformanceLogger();
        }
    }

    /// <summary>
    /// Logs how long a piece of work took, through <see cref="Log.Info"/>.
    /// </summary>
    public class PerformanceLogger : IPerformanceLogger
    {
        public IDisposable WithMessage(string message)
        {
            return new Measurement(message);
        }

        public void LogExecutionTime(Action action, string message)
        {
            using (WithMessage(message))
            {
                action();
            }
        }

        public async Task<T> LogExecutionTimeAsync<T>(Func<Task<T>> function, string message)
        {
            using (WithMessage(message))
            {
                return await function().ConfigureAwait(false);
            }
        }

        private sealed class Measurement : IDisposable
        {
            private readonly string _message;
            private readonly Stopwatch _stopwatch = Stopwatch.StartNew();

            public Measurement(string message)
            {
                _message = message;
            }

            public void Dispose()
            {
                _stopwatch.Stop();
                Log.Info($"{_message}: {_stopwatch.ElapsedMilliseconds} ms");
            }
        }
    }
}
