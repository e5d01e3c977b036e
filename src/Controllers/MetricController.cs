/*
 * Exposes the metric manager over MVC as a plain-text metrics report, a health probe answering OK
 * or Not OK, and a reset of metric values.
 */
using System;
using System.Web.Mvc;
using Fellow.Epi.Metrics.Manager.Metric;

namespace Fellow.Epi.Metrics.Controllers
{
    public class MetricController : Controller
    {
        private readonly IMetricManager _metricsManager;

        public MetricController(IMetricManager metricsManager)
        {
            _metricsManager = metricsManager;
        }

        public ActionResult Index()
        {
            string report = _metricsManager.GenerateReport();

            return Content(report, "text/plain");
        }

        public ActionResult Healthy()
        {
            // Both answers come back with the default success status; only the body text differs.
            return _metricsManager.Healthy()
                ? Content("OK")
                : Content("Not OK");
        }

        public ActionResult Reset()
        {
            _metricsManager.Reset();

            // Answers OK once the reset call has returned.
            return Content("OK");
        }
    }
}
