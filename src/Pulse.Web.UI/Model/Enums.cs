/*
 * Names two passive federation operations; Login is zero and Register is one.
 */
using System.Web;

namespace Pulse.Web.UI {
	public enum FederationPassiveOperation {
		Login,
		Register
	}
}
