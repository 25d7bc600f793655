// Stand-in for System.Web.DataVisualization's Chart control, which Mono lacks (see README.md).
namespace System.Web.UI.DataVisualization.Charting
{
    public class Chart : System.Web.UI.WebControls.WebControl
    {
    }
}
