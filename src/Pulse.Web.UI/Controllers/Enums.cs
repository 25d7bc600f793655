/*
 * Declares the status entry modes and activity views; unset StatusEntryMode values default to
 * None.
 */
using System.Web;

namespace Pulse.Web.UI.Controllers {
	public enum StatusEntryMode {
		None,
		Basic,
		Full,
		CommentOnly
	}

	public enum ActivityView {
		Timeline,
		Personal,
		TopNews,
		Mentions,
		Author,
		ReadLater,
		PublicTimeline
	}
}
