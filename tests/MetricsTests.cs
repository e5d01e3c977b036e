using System;
using System.IO;
using System.Web.Mvc;
using Castle.DynamicProxy;
using EPiServer.Framework;
using EPiServer.Framework.Initialization;
using EPiServer.ServiceLocation;
using Fellow.Epi.Metrics.Controllers;
using Fellow.Epi.Metrics.Infrastructure.Conventions;
using Fellow.Epi.Metrics.Infrastructure.Interception;
using Fellow.Epi.Metrics.Infrastructure.Interception.Hook;
using Fellow.Epi.Metrics.Manager.HealthCheckConvention;
using Fellow.Epi.Metrics.Manager.Metric;
using Metrics;
using NUnit.Framework;

namespace Fellow.Epi.Metrics.Tests
{
    [InitializableModule]
    public class TestConventions : IConfigurableModule, IHealthCheckConvention
    {
        public static bool Up = true;

        public void ConfigureContainer(ServiceConfigurationContext context) =>
            context.StructureMap().Configure(c =>
            {
                c.For<IHealthCheckConvention>().Add(this);
                c.For<IHealthCheckConvention>().Add(new Throwing());
            });

        public void Apply(IHealthCheckConventionManager manager) => manager.IncludeHealthCheck("test-check", () => Up);

        public void Initialize(InitializationEngine context) { }

        public void Uninitialize(InitializationEngine context) { }

        private class Throwing : IHealthCheckConvention
        {
            public void Apply(IHealthCheckConventionManager manager) => throw new InvalidOperationException("broken convention");
        }
    }

    public class Sample
    {
        public virtual void Work() { }

        public virtual void Other() { }
    }

    public class MetricsTests
    {
        private InitializationEngine _engine;
        private string _log;

        private MetricController Controller => _engine.Locate.Advanced.GetInstance<MetricController>();

        private IMetricManager Manager => _engine.Locate.Advanced.GetInstance<IMetricManager>();

        private static string Text(ActionResult result) => ((ContentResult)result).Content;

        [OneTimeSetUp]
        public void Start()
        {
            var error = Console.Error;
            var log = new StringWriter();
            Console.SetError(log);
            _engine = new InitializationEngine(typeof(MetricController).Assembly, typeof(MetricsTests).Assembly);
            _engine.Initialize();
            Console.SetError(error);
            _log = log.ToString();
        }

        [Test]
        public void IndexReportsTimersAndHealthChecks()
        {
            Manager.TimeRequestsForOperation(() => { }, "report-op");
            StringAssert.Contains("report-op: 1 Requests", Text(Controller.Index()));
            StringAssert.Contains("test-check: Healthy", Text(Controller.Index()));
        }

        [Test]
        public void HealthyFollowsTheChecks()
        {
            Assert.AreEqual("OK", Text(Controller.Healthy()));
            TestConventions.Up = false;
            Assert.AreEqual("Not OK", Text(Controller.Healthy()));
            TestConventions.Up = true;
        }

        [Test]
        public void ResetClearsTimerCounts()
        {
            Manager.TimeRequestsForOperation(() => { }, "reset-op");
            Assert.AreEqual("OK", Text(Controller.Reset()));
            StringAssert.Contains("reset-op: 0 Requests", Text(Controller.Index()));
        }

        [Test]
        public void TimingRunsTheOperationAndHandsBackItsValue()
        {
            var ran = false;
            Manager.TimeRequestsForOperation(() => ran = true, "action-op");
            Assert.IsTrue(ran);
            Assert.AreEqual(42, Manager.TimeRequestsForOperation(() => 42, "func-op"));
            StringAssert.Contains("func-op: 1 Requests", Text(Controller.Index()));
        }

        [Test]
        public void ProxyTimesTheMethodsTheHookNamesInAnyCase()
        {
            var proxy = new ProxyGenerator().CreateClassProxy<Sample>(
                new ProxyGenerationOptions(new SomeMethodsHook("WORK")),
                new ApplyMetricsTimingInterceptor(Manager));
            proxy.Work();
            proxy.Other();
            var report = Text(Controller.Index());
            StringAssert.Contains("Sample_Work: 1 Requests", report);
            StringAssert.DoesNotContain("Sample_Other", report);
        }

        [Test]
        public void ConventionsAreAppliedAtStartUp()
        {
            var manager = _engine.Locate.Advanced.GetInstance<IHealthCheckConventionManager>();
            Assert.IsTrue(manager.IsHealthCheckIncluded("test-check"));
            Assert.IsFalse(manager.IsHealthCheckIncluded("unknown"));
        }

        [Test]
        public void ThrowingConventionIsLoggedAndStartUpGoesOn()
        {
            StringAssert.Contains("Health check initialization failed", _log);
            StringAssert.Contains("broken convention", _log);
            Assert.IsNotNull(Controller);
        }

        [Test]
        public void BootstrapperIsRegisteredInTheContainer()
        {
            Assert.AreSame(Metric.Context("Fellow Metrics"), _engine.Locate.Advanced.GetInstance<MetricsContext>());
        }
    }
}
