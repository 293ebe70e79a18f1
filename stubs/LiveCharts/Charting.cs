// Stand-in for LiveCharts (Charting), written from this project's callers.
using System;
using System.Collections.Concurrent;

namespace LiveCharts
{
    /// <summary>
    /// Global registry of the mapper that turns a value type into chart coordinates.
    /// </summary>
    public static class Charting
    {
        private static readonly ConcurrentDictionary<Type, object> Configurations = new ConcurrentDictionary<Type, object>();

        /// <summary>
        /// Registers the mapper for <typeparamref name="T"/>; a later call replaces an earlier one.
        /// </summary>
        public static void For<T>(object config)
        {
            Configurations[typeof(T)] = config;
        }
    }
}
