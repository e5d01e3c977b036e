/*
 * Contract for conventions that register health checks through the given manager at startup.
 */
using Fellow.Epi.Metrics.Manager.HealthCheckConvention;

namespace Fellow.Epi.Metrics.Infrastructure.Conventions
{
    public interface IHealthCheckConvention
    {
        void Apply(IHealthCheckConventionManager healthCheckConventionManager);
    }
}
