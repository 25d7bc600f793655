/*
 * Code-behind for the FullWidth master page, which handles the page load event.
 */
using System;

namespace Pulse.Web.UI.Views.Shared {
	public partial class FullWidth : System.Web.UI.MasterPage {
		protected void Page_Load( object sender, EventArgs e ) {

		}
	}
}
