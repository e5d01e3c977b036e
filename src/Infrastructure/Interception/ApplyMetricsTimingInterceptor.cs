/*
 * Castle DynamicProxy interceptor that times each intercepted call under a timer named after the
 * target type and method.
 */
using Castle.DynamicProxy;
using Fellow.Epi.Metrics.Manager.Metric;

namespace Fellow.Epi.Metrics.Infrastructure.Interception
{
    public class ApplyMetricsTimingInterceptor : IInterceptor
    {
        private readonly IMetricManager _metricManager;

        public ApplyMetricsTimingInterceptor(IMetricManager metricManager)
        {
            _metricManager = metricManager;
        }

        public void Intercept(IInvocation invocation)
        {
            // For example, Save on ContentRepository is timed as ContentRepository_Save, and
            // overloads of one method share a timer.
            var name = $"{invocation.TargetType.Name}_{invocation.Method.Name}";

            _metricManager
                .TimeRequestsForOperation(() => invocation.Proceed(), name);
        }
    }
}
