/*
 * Code-behind for the OverallActivityReportResults view user control, which handles the page load
 * event.
 */
using System;
using Pulse;
using Pulse.Backend;
using System.Web.UI.DataVisualization.Charting;

namespace Pulse.Web.UI.Views.Reports {
	public partial class OverallActivityReportResults : System.Web.Mvc.ViewUserControl {

		protected void Page_Load( object sender, EventArgs e ) {
		}
	}
}
