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
            /// <summary>
            /// Returns the configuration unchanged; in Metrics.NET this call turns on the library's
            /// metrics about itself, which this stub never records.
            /// </summary>
            public Configuration WithInternalMetrics() => this;
        }
    }

    public class MetricsContext
    {
        private readonly ConcurrentDictionary<string, Timer> _timers = new ConcurrentDictionary<string, Timer>();

        public MetricsContext DataProvider => this;

        public MetricsContext Advanced => this;

        public MetricsData CurrentMetricsData => new MetricsData { Timers = new Dictionary<string, Timer>(_timers) };

        public Timer Timer(string name, Unit unit) => _timers.GetOrAdd(name, _ => new Timer { Unit = unit });

        public void ResetMetricsValues()
        {
            foreach (var timer in _timers.Values)
                lock (timer.Durations) timer.Durations.Clear();
        }
    }

    public class Timer
    {
        public Unit Unit;
        public readonly List<TimeSpan> Durations = new List<TimeSpan>();

        public void Time(Action action) => Time(() => { action(); return 0; });

        public T Time<T>(Func<T> action)
        {
            var watch = Stopwatch.StartNew();
            try { return action(); }
            finally { lock (Durations) Durations.Add(watch.Elapsed); }
        }
    }

    public class MetricsData
    {
        public IDictionary<string, Timer> Timers;
    }

    public static class HealthChecks
    {
        private static readonly ConcurrentDictionary<string, Func<HealthCheckResult>> Checks = new ConcurrentDictionary<string, Func<HealthCheckResult>>();

        public static void RegisterHealthCheck(string name, Func<HealthCheckResult> check) => Checks[name] = check;

        public static HealthStatus GetStatus() => new HealthStatus { Results = Checks.ToDictionary(c => c.Key, c => c.Value()) };
    }

    public class HealthCheckResult
    {
        public bool IsHealthy;

        public static HealthCheckResult Healthy() => new HealthCheckResult { IsHealthy = true };

        public static HealthCheckResult Unhealthy() => new HealthCheckResult();
    }

    public class HealthStatus
    {
        public IDictionary<string, HealthCheckResult> Results;

        public bool IsHealthy => Results.Values.All(r => r.IsHealthy);
    }
}

namespace Metrics.Reporters
{
    public static class StringReport
    {
        public static string RenderMetrics(MetricsData data, Func<HealthStatus> healthStatus)
        {
            var report = "";
            foreach (var timer in data.Timers)
                lock (timer.Value.Durations) report += $"{timer.Key}: {timer.Value.Durations.Count} {timer.Value.Unit}, total {timer.Value.Durations.Sum(d => d.TotalMilliseconds):0.###} ms\n";
            foreach (var check in healthStatus().Results)
                report += $"{check.Key}: {(check.Value.IsHealthy ? "Healthy" : "Unhealthy")}\n";
            return report;
        }
    }
}
