/*
 * Tests the add-on end to end against one InitializationEngine, started once for the fixture over
 * the add-on's, the example's and this assembly's modules. Every test resolves the metric manager,
 * the convention manager or the MetricController from that engine's container. Start-up runs with
 * standard error captured, so the error logged for a convention that throws can be checked
 * afterwards. Timers and health checks live in static registries shared by all tests, so the tests
 * time operations under distinct names.
 */
using System;
using System.IO;
using System.Web.Mvc;
using Castle.DynamicProxy;
using EPiServer.Framework;
using EPiServer.Framework.Initialization;
using EPiServer.ServiceLocation;
using Example;
using Fellow.Epi.Metrics.Controllers;
using Fellow.Epi.Metrics.Infrastructure.Conventions;
using Fellow.Epi.Metrics.Infrastructure.Interception;
using Fellow.Epi.Metrics.Infrastructure.Interception.Hook;
using Fellow.Epi.Metrics.Manager.HealthCheckConvention;
using Fellow.Epi.Metrics.Manager.Metric;
using NUnit.Framework;

namespace Fellow.Epi.Metrics.Tests
{
    /// <summary>
    /// Found through its attribute when the test assembly is scanned; it registers itself as the
    /// example does but throws from Apply, so the tests can check that start-up logs the failure
    /// and still completes.
    /// </summary>
    [InitializableModule]
    public class ThrowingConvention : IConfigurableModule, IHealthCheckConvention
    {
        public void ConfigureContainer(ServiceConfigurationContext context) =>
            context.StructureMap().Configure(c => c.For<IHealthCheckConvention>().Add(this));

        public void Apply(IHealthCheckConventionManager manager) => throw new InvalidOperationException("broken convention");

        public void Initialize(InitializationEngine context) { }

        public void Uninitialize(InitializationEngine context) { }
    }

    public class MetricsTests
    {
        private InitializationEngine _engine;
        private string _log;

        private T Get<T>() => _engine.Locate.Advanced.GetInstance<T>();

        /// <summary>
        /// Runs one controller action and returns its text; the cast throws if the action returns
        /// anything but a ContentResult.
        /// </summary>
        private string Text(Func<MetricController, ActionResult> action) => ((ContentResult)action(Get<MetricController>())).Content;

        [OneTimeSetUp]
        public void Start()
        {
            // Saves the real error writer so it can be put back right after start-up; only what is
            // written during Initialize ends up in _log.
            var error = Console.Error;
            var log = new StringWriter();
            Console.SetError(log);
            // The test assembly is included so ThrowingConvention is found, and the Program
            // assembly so the "example" check is registered.
            _engine = new InitializationEngine(typeof(MetricController).Assembly, typeof(Program).Assembly, GetType().Assembly);
            _engine.Initialize();
            Console.SetError(error);
            _log = log.ToString();
        }

        [Test]
        public void TimingRunsTheOperationAndIndexReportsIt()
        {
            var ran = false;
            Get<IMetricManager>().TimeRequestsForOperation(() => ran = true, "action-op");
            Assert.AreEqual(42, Get<IMetricManager>().TimeRequestsForOperation(() => 42, "func-op"));
            Assert.IsTrue(ran);
            // One timed call adds one duration, so the report line begins "action-op: 1 Requests"
            // with the stub's unit name.
            StringAssert.Contains("action-op: 1 Requests", Text(c => c.Index()));
            StringAssert.Contains("func-op: 1 Requests", Text(c => c.Index()));
            StringAssert.Contains("example: Healthy", Text(c => c.Index()));
        }

        [Test]
        public void HealthyFollowsTheChecks()
        {
            Assert.AreEqual("OK", Text(c => c.Healthy()));
            // Up is static, so restoring it in finally keeps a failed assertion from leaving the
            // check down for the other tests.
            Program.Up = false;
            try { Assert.AreEqual("Not OK", Text(c => c.Healthy())); }
            finally { Program.Up = true; }
        }

        [Test]
        public void ResetClearsTimerCounts()
        {
            Get<IMetricManager>().TimeRequestsForOperation(() => { }, "reset-op");
            Assert.AreEqual("OK", Text(c => c.Reset()));
            // Reset empties the durations but keeps the timer, so its name still prints, now with
            // a count of 0.
            StringAssert.Contains("reset-op: 0 Requests", Text(c => c.Index()));
        }

        [Test]
        public void ProxyTimesTheMethodsTheHookNamesInAnyCase()
        {
            var proxy = new ProxyGenerator().CreateClassProxy<Program>(
                new ProxyGenerationOptions(new SomeMethodsHook("WORK")), new ApplyMetricsTimingInterceptor(Get<IMetricManager>()));
            proxy.Work();
            proxy.Other();
            // The expected timer name is the class name, an underscore and then the method name.
            StringAssert.Contains("Program_Work: 1 Requests", Text(c => c.Index()));
            StringAssert.DoesNotContain("Program_Other", Text(c => c.Index()));
        }

        [Test]
        public void ConventionsAreAppliedAtStartUpAndAThrowingOneIsLogged()
        {
            Assert.IsTrue(Get<IHealthCheckConventionManager>().IsHealthCheckIncluded("example"));
            Assert.IsFalse(Get<IHealthCheckConventionManager>().IsHealthCheckIncluded("unknown"));
            // The stub logger writes this to standard error during start-up, so it is read from
            // the captured text rather than from a controller report.
            StringAssert.Contains("Health check initialization failed", _log);
            StringAssert.Contains("broken convention", _log);
        }
    }
}
