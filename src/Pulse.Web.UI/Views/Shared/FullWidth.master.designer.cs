namespace Pulse.Web.UI.Views.Shared {
	public partial class FullWidth {
		protected global::System.Web.UI.WebControls.ContentPlaceHolder TitleContent;
		protected global::System.Web.UI.WebControls.ContentPlaceHolder HeadingContent;
		protected global::System.Web.UI.WebControls.ContentPlaceHolder HeadingNavigationContent;
		protected global::System.Web.UI.WebControls.ContentPlaceHolder SubHeadingContent;
		protected global::System.Web.UI.WebControls.ContentPlaceHolder TopContent;
		protected global::System.Web.UI.WebControls.ContentPlaceHolder MainContent;
	}
}
