/*
 * Registers with StructureMap the metric manager, a default health-check convention manager and
 * one named metrics context, created once when this registry is built.
 */
using Fellow.Epi.Metrics.Manager.HealthCheckConvention;
using Fellow.Epi.Metrics.Manager.Metric;
using StructureMap;
using Metrics;

namespace Fellow.Epi.Metrics.Bootstrapper
{
    public class FellowEpiMetricsImplementationBootstrapper : Registry
    {
        public FellowEpiMetricsImplementationBootstrapper()
        {
            For<IMetricManager>()
                .Use<MetricManager>();

            // UseIfNone leaves any health-check convention manager registered elsewhere in place.
            For<IHealthCheckConventionManager>()
                .UseIfNone<HealthCheckConventionManager>();

            For<MetricsContext>()
                .Use(Metric.Context("Fellow Metrics"));
        }
    }
}
