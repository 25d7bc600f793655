// Stand-in for System.Web.DataVisualization's Chart control, which Mono lacks (see README.md): a column chart of a series
// bound from a data source, drawn as a PNG with System.Drawing and served once by ChartImg.axd (ChartHttpHandler).
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Web.Caching;

namespace System.Web.UI.DataVisualization.Charting
{
    public class Chart : WebControls.WebControl
    {
        private readonly SeriesCollection series = new SeriesCollection();

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public SeriesCollection Series
        {
            get { return series; }
        }

        public object DataSource { get; set; }

        public override void DataBind()
        {
            base.DataBind();
            foreach (var line in series)
            {
                line.Points.Clear();
                foreach (var item in (IEnumerable)DataSource)
                {
                    var x = DataBinder.Eval(item, line.XValueMember);
                    // YValueMembers is read as one member here, while the real Chart takes a
                    // comma-separated list of members for several Y values.
                    line.Points.Add(new DataPoint { AxisLabel = x is DateTime ? ((DateTime)x).ToShortDateString() : Convert.ToString(x), YValues = new[] { Convert.ToDouble(DataBinder.Eval(item, line.YValueMembers)) } });
                }
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            var key = Guid.NewGuid().ToString("N");
            HttpRuntime.Cache.Insert(ChartHttpHandler.Prefix + key, draw(), null, Cache.NoAbsoluteExpiration, TimeSpan.FromMinutes(5));
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            writer.AddAttribute(HtmlTextWriterAttribute.Src, ResolveUrl("~/ChartImg.axd?i=" + key));
            writer.AddAttribute(HtmlTextWriterAttribute.Alt, "");
            writer.RenderBeginTag(HtmlTextWriterTag.Img);
            writer.RenderEndTag();
        }

        private byte[] draw()
        {
            int width = Width.IsEmpty ? 300 : (int)Width.Value, height = Height.IsEmpty ? 300 : (int)Height.Value, left = 40, bottom = height - 20;
            // The points of all series are pooled and drawn as one column series here, whereas the
            // real Chart draws each series on its own.
            var points = series.SelectMany(line => line.Points).ToList();
            var max = Math.Max(1, points.Select(point => point.YValues[0]).DefaultIfEmpty().Max());
            float slot = (float)(width - left - 5) / Math.Max(1, points.Count);
            int labelEvery = (int)Math.Ceiling(70 / slot);
            using (var bitmap = new Bitmap(width, height))
            using (var graphics = Graphics.FromImage(bitmap))
            using (var font = new Font(FontFamily.GenericSansSerif, 8))
            using (var stream = new MemoryStream())
            {
                graphics.Clear(Color.White);
                graphics.DrawLine(Pens.Black, left, 5, left, bottom);
                graphics.DrawLine(Pens.Black, left, bottom, width - 5, bottom);
                graphics.DrawString(max.ToString(), font, Brushes.Black, 0, 5);
                graphics.DrawString("0", font, Brushes.Black, 0, bottom - 12);
                for (int i = 0; i < points.Count; i++)
                {
                    float x = left + i * slot, top = bottom - (float)(points[i].YValues[0] / max * (bottom - 10));
                    graphics.FillRectangle(Brushes.SteelBlue, x + slot * 0.1f, top, slot * 0.8f, bottom - top);
                    if (i % labelEvery == 0)
                        graphics.DrawString(points[i].AxisLabel, font, Brushes.Black, x, bottom + 3);
                }
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }
    }

    public class SeriesCollection : List<Series>
    {
    }

    public class Series
    {
        private readonly List<DataPoint> points = new List<DataPoint>();

        public string Name { get; set; }
        public string XValueMember { get; set; }
        public string YValueMembers { get; set; }

        public List<DataPoint> Points
        {
            get { return points; }
        }
    }

    public class DataPoint
    {
        public string AxisLabel { get; set; }
        public double[] YValues { get; set; }
    }

    /// <summary>
    /// ChartImg.axd: answers a chart's image once.
    /// </summary>
    public class ChartHttpHandler : IHttpHandler
    {
        internal const string Prefix = "ChartImg.";

        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            var image = HttpRuntime.Cache.Remove(Prefix + context.Request.QueryString["i"]) as byte[];
            if (image == null)
            {
                context.Response.StatusCode = 404;
                return;
            }
            context.Response.ContentType = "image/png";
            context.Response.BinaryWrite(image);
        }
    }
}
