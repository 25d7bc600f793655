/*
 * Code-behind for the MostActivePagesReportResults view user control, which derives from the MVC
 * ViewUserControl and handles the page load event.
 */
using System;
using Pulse;
using Pulse.Backend;
using Pulse.Backend.Entities;
using Pulse.Web.UI;
using Pulse.Web.UI.Entities;

namespace Pulse.Web.UI.Views.Reports {
	public partial class MostActivePagesReportResults : System.Web.Mvc.ViewUserControl {
		protected void Page_Load( object sender, EventArgs e ) {

		}
	}
}
