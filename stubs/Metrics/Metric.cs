// Stand-in for Metrics.NET (not served here): only the members Fellow.Epi.Metrics calls.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Metrics
{
    public enum Unit { Requests }

    public static class Metric
    {
        private static readonly ConcurrentDictionary<string, MetricsContext> Contexts = new ConcurrentDictionary<string, MetricsContext>();

        public static Configuration Config { get; } = new Configuration();

        public static MetricsContext Context(string name) => Contexts.GetOrAdd(name, _ => new MetricsContext());

        public class Configuration
        {
            public Configuration WithInternalMetrics() => this;
        }
    }

    public class MetricsContext
    {
        private readonly ConcurrentDictionary<string, Timer> _timers = new ConcurrentDictionary<string, Timer>();

        public MetricsContext DataProvider => this;

        public MetricsContext Advanced => this;

        public MetricsData CurrentMetricsData => new MetricsData(_timers.ToDictionary(t => t.Key, t => t.Value.Durations));

        public Timer Timer(string name, Unit unit) => _timers.GetOrAdd(name, _ => new Timer(unit));

        public void ResetMetricsValues()
        {
            foreach (var timer in _timers.Values)
                timer.Reset();
        }
    }

    public class Timer
    {
        private readonly List<TimeSpan> _durations = new List<TimeSpan>();

        public Timer(Unit unit) { Unit = unit; }

        public Unit Unit { get; }

        internal (Unit, TimeSpan[]) Durations { get { lock (this) return (Unit, _durations.ToArray()); } }

        internal void Reset() { lock (this) _durations.Clear(); }

        public void Time(Action action) => Time(() => { action(); return 0; });

        public T Time<T>(Func<T> action)
        {
            var watch = Stopwatch.StartNew();
            try { return action(); }
            finally { lock (this) _durations.Add(watch.Elapsed); }
        }
    }

    public class MetricsData
    {
        public MetricsData(IDictionary<string, (Unit Unit, TimeSpan[] Durations)> timers) { Timers = timers; }

        public IDictionary<string, (Unit Unit, TimeSpan[] Durations)> Timers { get; }
    }
}
