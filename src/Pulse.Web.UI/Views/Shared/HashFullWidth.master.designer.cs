namespace Pulse.Web.UI.Views.Shared {
	public partial class HashFullWidth {
		protected global::System.Web.UI.WebControls.ContentPlaceHolder SubHeadingContent;
		protected global::System.Web.UI.WebControls.ContentPlaceHolder TopContent;
		protected global::System.Web.UI.WebControls.ContentPlaceHolder MainContent;
	}
}
