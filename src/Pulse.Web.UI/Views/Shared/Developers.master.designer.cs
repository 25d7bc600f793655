namespace Pulse.Web.UI.Views.Shared {
	public partial class Developers {
		protected global::System.Web.UI.WebControls.ContentPlaceHolder HelpContent;
	}
}
