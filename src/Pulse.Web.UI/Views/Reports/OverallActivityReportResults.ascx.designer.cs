namespace Pulse.Web.UI.Views.Reports {
	public partial class OverallActivityReportResults {
		protected global::System.Web.UI.DataVisualization.Charting.Chart SystemActivityChart;
	}
}
