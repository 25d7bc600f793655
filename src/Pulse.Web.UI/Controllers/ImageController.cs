/*
 * Handles media for streams: uploading images, files and videos, serving stored video with
 * byte-range support, and cropping an image into an avatar. Each upload action reads only the
 * first posted file. It replies with a hand-built JSON string carrying the new or given id.
 * DownloadVideo parses the Range header and passes the bounds to the backend. The nested
 * PartialActionResult then writes the returned bytes with 206 headers. Crop maps client
 * coordinates back onto the source image through getSanitizedSourceSquare. It then stores the
 * result as the avatar of whichever account, page or list owns the stream.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Mvc;
using Pulse.Data;

namespace Pulse.Web.UI.Controllers
{
    [HandleError]
    public class ImageController : Controller
    {
        /// <summary>
        /// Receives an image upload and returns its id.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult UploadImage()
        {
            // The whole upload is buffered in memory so it can be handed to CreateImage as one
            // byte array.
            using (var buffer = new MemoryStream())
            {
                Request.Files[0].InputStream.CopyTo(buffer);
                buffer.Position = 0;
                Guid id = Backend.Current.Feeds.CreateImage(buffer.ToArray());
                return Content("{ \"imageId\": \"" + id + "\" }");
            }
        }

        private string getFileType(string contentType)
        {
            return "unknown";
        }

        /// <summary>
        /// Receives a file upload, or a new version of an existing file, and returns its id.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult UploadFile()
        {
            // When no fileId is posted the upload becomes a new file. When one is posted it is
            // taken as a new version of that file and linked to the activity in activityId.
            Guid id;
            if (Request["fileId"] == null)
            {
                id = Backend.Current.Feeds.CreateFile(Request.Files[0].InputStream, Path.GetFileName(Request.Files[0].FileName), Request.Files[0].ContentType);
            }
            else
            {
               id = new Guid(Request["fileId"]);

               Backend.Current.Activities.UpdateFile(id, new Guid(Request["activityId"]), Path.GetFileName(Request.Files[0].FileName), Request.Files[0].ContentType, Request.Files[0].InputStream);

               // The activity is re-read to find the feed it was posted to, which decides whether
               // anyone must be notified.
               Activity activity = Backend.Current.Activities.Cache.GetActivity(new Guid(Request["activityId"]));
               Pulse.Data.FeedRow feed = Backend.Current.Database.GetFeed(activity.To.FeedId, null);

               // A notice goes only to a user-owned feed, and only when that user is not the
               // uploader, so nobody is told about their own upload.
               if (feed.EntityTypeId == DatabaseConstants.EntityTypes.User)
               {
                   Account userAccount = Backend.Current.Accounts.GetAccountByFeed(feed.Id);
                   Guid userId = userAccount.Id;
                   if (userId != PulseContext.Current.SecurityContext.Account.Id)
                   {
                       Backend.Current.Notifications.SendActivityNotification(NotificationType.NewStreamFileUpload, Backend.Current.Accounts.GetAccount(userId), activity);
                   }
               }
            }
            // The file name is HTML-encoded because the client may insert it straight into the
            // page.
            return Content("{ \"fileId\": \"" + id + "\", \"fileType\": \"" + getFileType(Request.Files[0].ContentType) + "\", \"fileName\": \"" + HttpUtility.HtmlEncode(Path.GetFileName(Request.Files[0].FileName)) + "\" }");
        }

        /// <summary>
        /// Receives a video upload and returns its id.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult UploadVideo()
        {
            // Both checks go by the file extension, lower-cased, not by the posted content type.
            string contentType = Request.Files[0].ContentType.ToLower();
            string fileName = Request.Files[0].FileName;
            string fileExtension = System.IO.Path.GetExtension(fileName).ToLowerInvariant();

            // With encoding enabled, five container types are accepted. Without it only .mp4
            // passes, since nothing would convert the others.
            if (Backend.Current.Settings.GetSettings().EnableVideoEncoding)
            {
                if (fileExtension != ".mp4" && fileExtension != ".mov" && fileExtension != ".wmv" && fileExtension != ".3gp" && fileExtension != ".avi")
                {
                    return Content("{\"error\": \"" + UI.Resources.Strings.VideoMustBeOfType + " .avi, .mp4, .mov, .wmv or .3gp. \"}");
                }
            }
            else
                if (fileExtension != ".mp4")
                {
                    return Content("{\"error\": \"" + UI.Resources.Strings.VideoMustBeOfType + " mp4.\"}");
                }

            Guid id;
            // When a videoId is posted, it is parsed and echoed back, and CreateVideo is not
            // called for this upload.
            if (Request["videoId"] == null)
            {
                id = Backend.Current.Feeds.CreateVideo(Request.Files[0].InputStream, Path.GetFileName(Request.Files[0].FileName), Request.Files[0].ContentType);
            }
            else
            {
                id = new Guid(Request["videoId"]);
            }
            return Content("{ \"videoId\": \"" + id + "\", \"fileType\": \"" + getFileType(Request.Files[0].ContentType) + "\", \"fileName\": \"" + HttpUtility.HtmlEncode(Path.GetFileName(Request.Files[0].FileName)) + "\" }");
        }

        /// <summary>
        /// Downloads the video from the server.  Supports content ranges.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get | HttpVerbs.Head)]
        public ActionResult DownloadVideo(Guid streamId, string id)
        {
            // The header is parsed only in the single-range form "bytes=a-b". "bytes=100-" gives
            // start 100 and no end. "bytes=-500" gives only an end of 500. A list such as
            // "bytes=0-1,5-6" splits into four parts and is ignored, so the full video is sent.
            string range = Request.Headers["Range"];
            long? start = null;
            long? end = null;

            if (range != null)
            {
                string[] ranges = range.Split(new char[] { '-', '=' });
                if (ranges.Length == 3 && ranges[0] == "bytes")
                {
                    long partialStart;
                    if (long.TryParse(ranges[1], out partialStart)) start = partialStart;
                    long partialEnd;
                    if (long.TryParse(ranges[2], out partialEnd)) end = partialEnd;
                }
            }

            // new Guid throws FormatException when id is not a GUID.
            VideoRow video = Backend.Current.Feeds.GetVideo(new Guid(id), start, end, null);

            // The video's id doubles as the ETag, and ContentLength is the full size even when
            // only part of the data is returned.
            return new PartialActionResult(video.ContentType, video.ContentLength.Value, video.Id.ToString(), video.Data, start, end);
        }

        /// <summary>
        /// Receives an image and crops it and resizes it
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult Crop(Guid streamId, Guid imageId, int size, int x, int y, int w, int h)
        {
            // The target bitmap is w by h in the client's coordinates. The source square from
            // getSanitizedSourceSquare is stretched to fill it.
            using (var source = Backend.Current.Feeds.GetImage(streamId, imageId))
            {
                var bounds = getSanitizedSourceSquare(source, size, x, y, w, h);
                using (var croppedImage = new System.Drawing.Bitmap(w, h, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                {
                    using (var g = System.Drawing.Graphics.FromImage(croppedImage))
                    {
                        g.DrawImage(source, new System.Drawing.Rectangle(0, 0, w, h), bounds, System.Drawing.GraphicsUnit.Pixel);
                    }
                    // The owner of the stream is tried as an account, then a page, then a list.
                    // The first match gets the avatar, and no match gives a 404.
                    Account account = Backend.Current.Accounts.GetAccount(streamId, null);
                    if (account != null)
                    {
                        Backend.Current.Feeds.SetAccountAvatar(croppedImage, streamId);
                    }
                    else
                    {
                        var page = Backend.Current.Feeds.GetPage(streamId, null);
                        if (page != null)
                        {
                            Backend.Current.Feeds.SetPageAvatar(croppedImage, streamId);
                        }
                        else
                        {
                            var list = Backend.Current.Feeds.GetList(streamId);
                            if (list != null)
                            {
                                Backend.Current.Feeds.SetListAvatar(croppedImage, streamId);
                            }
                            else
                            {
                                throw new HttpException(404, "Resource Not Found");
                            }
                        }
                    }
                }
            }

            // A null result lets MVC send an empty response. The client only needs the request to
            // succeed.
            return null;
        }

        /// <summary>
        /// Scales a selection made on a preview whose longest side is relativeSize up to source
        /// pixels. It clips it to the image and makes it square on its shorter side. For example,
        /// an 800x600 source with size 400 gives multiple 2. Then x=10, y=20, w=100, h=150 become
        /// 20, 40, 200, 300. That fits, so the result is the square (20, 40, 200, 200).
        /// </summary>
        private System.Drawing.Rectangle getSanitizedSourceSquare(System.Drawing.Bitmap source, int relativeSize, int x, int y, int w, int h)
        {
            int width = source.Width;
            int height = source.Height;

            double multiple = ((double)Math.Max(width, height)) / ((double)relativeSize);

            // Rounding up keeps a small non-zero selection from shrinking to zero pixels after
            // scaling.
            x = (int)Math.Ceiling(x * multiple);
            y = (int)Math.Ceiling(y * multiple);
            w = (int)Math.Ceiling(w * multiple);
            h = (int)Math.Ceiling(h * multiple);

            // Throws InvalidOperationException when the scaled size is empty or the origin lies
            // outside the image, since no region could be cropped.
            if (w == 0 || h == 0 || x >= width || y >= height)
            {
                // bad!
                throw new System.InvalidOperationException();
            }

            // The width and height are cut back so the region ends at the image edge. For example,
            // x=700 and w=200 on an 800-wide image give a width of 100.
            int cropWidth = x + w > width ? width - x : w;
            int cropHeight = y + h > height ? height - y : h;

            int dim = Math.Min(cropWidth, cropHeight);

            return new System.Drawing.Rectangle(x, y, dim, dim);
        }

        /// <summary>
        /// Writes a byte array as a video response, as a full 200 or as a 206 when either range
        /// bound was given. The body is always Data in full, and this class does no slicing of its
        /// own.
        /// </summary>
        public class PartialActionResult : ActionResult
        {
            public string ContentType;
            public string ETag;
            public byte[] Data;
            public long? RangeStart;
            public long? RangeEnd;
            public long ContentLength;

            public PartialActionResult(string contentType, long contentLength, string etag, byte[] data, long? rangeStart, long? rangeEnd)
            {
                ContentType = contentType;
                ETag = etag;
                Data = data;
                ContentLength = contentLength;
                RangeStart = rangeStart;
                RangeEnd = rangeEnd;
            }

            public override void ExecuteResult(ControllerContext context)
            {
                context.HttpContext.Response.ContentType = ContentType;
                context.HttpContext.Response.AddHeader("ETag", ETag);
                // Accept-Ranges is sent on every response so players know they may seek with range
                // requests.
                context.HttpContext.Response.Headers.Add("Accept-Ranges", "bytes");

                if (RangeStart.HasValue || RangeEnd.HasValue)
                {
                    context.HttpContext.Response.StatusCode = 206;
                    context.HttpContext.Response.StatusDescription = "Partial Content";
                    
                    // The reported end comes from the start plus the number of bytes actually
                    // sent, not from the requested end. For example, start 100 with 50 bytes out
                    // of 1000 gives "bytes 100-149/1000". An end-only request reports from 0.
                    context.HttpContext.Response.Headers.Add("Content-Range", string.Format("bytes {0}-{1}/{2}", RangeStart ?? 0, (RangeStart ?? 0) + Data.LongLength - 1, ContentLength));
                }

                context.HttpContext.Response.BinaryWrite(Data);
            }
        }
    }
}
