/*
 * Writes a byte array as an MVC result, serving a single requested byte range, and builds embed
 * frames for YouTube or Vimeo video pages.
 */
using System;
using System.Text.RegularExpressions;
using System.Web.Mvc;

namespace Pulse.Web.UI
{
    /// <summary>
    /// Sends file contents and honours a single byte range, so that players can resume and seek.
    /// </summary>
    public class ResumingFileContentResult : ActionResult
    {
        public ResumingFileContentResult(byte[] fileContents, string contentType)
        {
            FileContents = fileContents;
            ContentType = contentType;
        }

        public byte[] FileContents { get; private set; }
        public string ContentType { get; private set; }

        public override void ExecuteResult(ControllerContext context)
        {
            var response = context.HttpContext.Response;
            long start = 0, end = FileContents.Length - 1;
            // Only one range of the form bytes=a-b matches; several ranges or other units fall
            // through to a full 200 response, as does "bytes=-".
            var range = Regex.Match(context.HttpContext.Request.Headers["Range"] ?? "", @"^bytes=(\d*)-(\d*)$");
            if (range.Success && (range.Groups[1].Length > 0 || range.Groups[2].Length > 0))
            {
                // A suffix range counts from the end: for 1000 bytes, "bytes=-300" gives start 700
                // and end 999, and a suffix longer than the file starts at 0.
                if (range.Groups[1].Length == 0)
                    start = Math.Max(0, FileContents.Length - long.Parse(range.Groups[2].Value));
                else
                {
                    start = long.Parse(range.Groups[1].Value);
                    if (range.Groups[2].Length > 0)
                        end = Math.Min(end, long.Parse(range.Groups[2].Value));
                }
                // Covers a start beyond the file, a start after the given end, and any range on an
                // empty file, whose end is -1.
                if (start > end)
                {
                    response.StatusCode = 416;
                    response.AddHeader("Content-Range", "bytes */" + FileContents.Length);
                    return;
                }
                response.StatusCode = 206;
                response.AddHeader("Content-Range", string.Format("bytes {0}-{1}/{2}", start, end, FileContents.Length));
            }
            response.ContentType = ContentType;
            response.AddHeader("Accept-Ranges", "bytes");
            // For 1000 bytes and "bytes=900-1100", end is clipped to 999 and 100 bytes are
            // written.
            response.OutputStream.Write(FileContents, (int)start, (int)(end - start + 1));
        }
    }

    public static class JsUtility
    {
        /// <summary>
        /// The embed markup (16:9, maxWidth wide) of a YouTube or Vimeo video page, built from its URL; null for other URLs.
        /// </summary>
        public static object GetVideoEmbedUrl(string videoUrl, int maxWidth)
        {
            var youTube = Regex.Match(videoUrl ?? "", @"^https?://(?:www\.|m\.)?(?:youtube\.com/watch\?(?:.*&)?v=|youtu\.be/)([\w-]+)");
            var vimeo = Regex.Match(videoUrl ?? "", @"^https?://(?:www\.)?vimeo\.com/(\d+)");
            var source = youTube.Success ? "https://www.youtube.com/embed/" + youTube.Groups[1].Value : vimeo.Success ? "https://player.vimeo.com/video/" + vimeo.Groups[1].Value : null;
            // The height is 9/16 of the width in integer division, so 640 gives 360.
            return source == null ? null : string.Format("<iframe width=\"{0}\" height=\"{1}\" src=\"{2}\" frameborder=\"0\" allowfullscreen></iframe>", maxWidth, maxWidth * 9 / 16, source);
        }
    }
}
