/*
 * Minimal console logging: one shared factory hands out per-type loggers whose lines carry the
 * local time in sortable format and the type name.
 */
using System;

namespace Garretor.Logging
{
    public class LoggerFactory
    {
        public static LoggerFactory Instance { get; } = new LoggerFactory();

        public Logger<T> CreateLogger<T>()
        {
            return new Logger<T>();
        }
    }

    public class Logger<T>
    {
        public void Info(string message)
        {
            Console.WriteLine($"{DateTime.Now:s} {typeof(T).Name}: {message}");
        }
    }
}
