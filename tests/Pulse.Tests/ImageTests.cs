/*
 * Drives the /image upload, crop and video endpoints of the running site with real multipart and
 * form posts. It checks the results in the database, the mail folder and the services. Each test
 * signs in fresh users with unique names. upload builds a browser-style form, and id reads the
 * first JSON value from its answer.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using Pulse.Backend;
using Pulse.Data;
using Xunit;

namespace Pulse.Tests
{
    [Collection("Site")]
    public class ImageTests
    {
        private readonly Site site;

        public ImageTests(Site site)
        {
            this.site = site;
        }

        /// <summary>
        /// The account's feed is opened to the Employees group before sign-in. Client access is
        /// enabled only around SignIn, and the returned client keeps its session after the settings
        /// are restored.
        /// </summary>
        private HttpClient signIn(string name, out Guid id)
        {
            id = site.CreateUser(name, "pw");
            site.Database.Execute("INSERT INTO FeedAccess VALUES (@p0, @p1, 3)", site.FeedOf(id), DatabaseConstants.GroupIds.Employees);
            site.ConfigureWith("\"EnableClientAccess\":true");
            var client = site.SignIn(name, "pw");
            site.Configure(Site.Builtin);
            return client;
        }

        private static string unique(string name)
        {
            // Six hex characters keep names apart, because the shared site database holds users
            // from other tests.
            return name + Guid.NewGuid().ToString("N").Substring(0, 6);
        }

        /// <summary>Posts the file as a browser's multipart form does, with the other fields; returns the answer.</summary>
        private static HttpResponseMessage upload(HttpClient client, string action, string fileName, string contentType, byte[] data, params string[] fields)
        {
            var form = new MultipartFormDataContent();
            // Fields come as name, value pairs: ("fileId", "x", "activityId", "y") adds two parts.
            // An odd count throws when the missing value is read.
            for (int i = 0; i < fields.Length; i += 2)
                form.Add(new StringContent(fields[i + 1]), fields[i]);
            var file = new ByteArrayContent(data);
            file.Headers.Add("Content-Type", contentType);
            form.Add(file, "file", fileName);
            return client.PostAsync("/image/" + action, form).Result;
        }

        private static string id(HttpClient client, string action, string name, string fileName, byte[] data, params string[] fields)
        {
            var answer = upload(client, action, fileName, "application/octet-stream", data, fields).Content.ReadAsStringAsync().Result;
            Assert.Contains("\"" + name + "\": \"", answer);
            // Takes the first string value of the answer. For {"imageId": "abc", ...}, splitting
            // on quotes gives {, imageId, ": ", abc, so index 3 is abc. The named key must
            // therefore come first.
            return answer.Split('"')[3];
        }

        private static byte[] png(int width, int height)
        {
            using (var bitmap = new Bitmap(width, height))
            using (var buffer = new MemoryStream())
            {
                bitmap.Save(buffer, System.Drawing.Imaging.ImageFormat.Png);
                return buffer.ToArray();
            }
        }

        [Fact]
        public void UploadImageStoresIt()
        {
            Guid me;
            var data = png(3, 2);
            var imageId = id(signIn(unique("img"), out me), "uploadimage", "imageId", "a.png", data);
            Assert.Equal(data, site.Database.Scalar("SELECT Data FROM Image WHERE Id = @p0", imageId));
        }

        [Fact]
        public void UploadFileAndVersionsNotifyTheStreamOwner()
        {
            Guid owner, other;
            string ownerName = unique("owner");
            var ownerClient = signIn(ownerName, out owner);
            var client = signIn(unique("other"), out other);
            var fileId = id(client, "uploadfile", "fileId", "a.txt", new byte[] { 1, 2 });
            var activityId = Guid.NewGuid();
            // The share activity is put straight into the owner's stream and points at a file
            // another user uploaded. Later versions are therefore uploads into someone else's
            // stream.
            site.Database.Execute("INSERT INTO Activity (Id, Type, FeedId, PostedById, PostedUtc, FileId, FileName) VALUES (@p0, 'ShareFile', @p1, @p2, @p3, @p4, 'a.txt')",
                activityId, site.FeedOf(owner), owner, DateTime.UtcNow, fileId);
            // Counts the mail files addressed to the owner. The unique name makes the address
            // match only this test's mails.
            Func<int> mails = () => Directory.GetFiles(Path.Combine(site.DataDirectory, "Mail")).Count(mail => System.IO.File.ReadAllText(mail).Contains(ownerName + "@example.com"));

            // Passing fileId and activityId uploads a new version of the same file rather than a
            // new file, and the owner gets one mail.
            Assert.Equal(fileId, id(client, "uploadfile", "fileId", "b.txt", new byte[] { 3 }, "fileId", fileId, "activityId", activityId.ToString()));
            Assert.Equal(1, mails());
            // The owner's own new version sends no further mail.
            id(ownerClient, "uploadfile", "fileId", "c.txt", new byte[] { 4 }, "fileId", fileId, "activityId", activityId.ToString());
            Assert.Equal(1, mails());

            var files = new FileService(site.Database);
            Assert.Equal("c.txt", Assert.IsType<DataFile>(files.Get(new Guid(fileId), false)).FileName);
            // Versions are listed newest first with their number, name and byte size. The one-byte
            // c.txt is 2, b.txt is 1 and the two-byte a.txt is 0.
            Assert.Equal(new[] { "2 c.txt 1", "1 b.txt 1", "0 a.txt 2" }, ((System.Collections.Generic.IEnumerable<FileVersionRecord>)files.ListFileVersions(new Guid(fileId))).Select(v => v.Version + " " + v.FileName + " " + v.Size));
            Assert.Equal("c.txt", site.Database.Scalar("SELECT FileName FROM Activity WHERE Id = @p0", activityId));
            Assert.Null(new FeedService(site.Database).GetFileCdnInfo(new Guid(fileId)).CdnId);
            var linkId = Guid.NewGuid();
            site.Database.Execute("INSERT INTO File (Id, FileName, Url) VALUES (@p0, 'l.doc', 'http://files.example/l.doc')", linkId);
            Assert.Equal("http://files.example/l.doc", Assert.IsType<LinkedFile>(files.Get(linkId, false)).Url);
            // With email turned off, the owner gets no mail for the d.txt upload, but it is still
            // stored as a notification, so b.txt and d.txt make two.
            site.Database.Execute("INSERT INTO NotificationSetting (AccountId, Email) VALUES (@p0, 0)", owner);
            id(client, "uploadfile", "fileId", "d.txt", new byte[] { 5 }, "fileId", fileId, "activityId", activityId.ToString());
            Assert.Equal(1, mails());
            Assert.Equal(2L, site.Database.Scalar("SELECT COUNT(*) FROM Notification WHERE AccountId = @p0", owner));
        }

        [Fact]
        public void UploadVideoChecksTheExtension()
        {
            Guid me;
            var client = signIn(unique("video"), out me);
            // With the built-in settings only mp4 is accepted. a.MP4 passes, so the extension
            // check ignores case, and the file counts as processed at once.
            Assert.Contains("Video must be of type mp4.", upload(client, "uploadvideo", "a.avi", "video/avi", new byte[1]).Content.ReadAsStringAsync().Result);
            var videoId = new Guid(id(client, "uploadvideo", "videoId", "a.MP4", new byte[1]));
            Assert.Equal(FileProcessingStatus.Completed, new FeedService(site.Database).ListFileVersionsByfileId(videoId).Single().FileProcesingStatus);
            Assert.Contains("\"fileName\": \"Tom &amp; Jerry.mp4\"", upload(client, "uploadvideo", "Tom & Jerry.mp4", "video/mp4", new byte[1]).Content.ReadAsStringAsync().Result);
            // With video encoding on, .avi is accepted and .mkv is refused with the list of
            // allowed extensions. The finally block restores the built-in settings even if an
            // assertion fails.
            site.ConfigureWith("\"EnableVideoEncoding\":true");
            try
            {
                id(client, "uploadvideo", "videoId", "a.avi", new byte[1]);
                Assert.Contains(".avi, .mp4, .mov, .wmv or .3gp.", upload(client, "uploadvideo", "a.mkv", "video/x-matroska", new byte[1]).Content.ReadAsStringAsync().Result);
            }
            finally
            {
                site.Configure(Site.Builtin);
            }
        }

        [Fact]
        public void DownloadVideoServesRanges()
        {
            Guid me;
            var client = signIn(unique("range"), out me);
            // The bytes 0 to 99 make each byte equal to its offset, so any slice can be compared
            // by position.
            var data = Enumerable.Range(0, 100).Select(i => (byte)i).ToArray();
            var videoId = id(client, "uploadvideo", "videoId", "v.mp4", data);
            var url = "/services/public/streams/" + me + "/videos/" + videoId;
            Func<string, HttpResponseMessage> get = range =>
            {
                var request = new HttpRequestMessage(HttpMethod.Get, url);
                if (range != null)
                    request.Headers.Add("Range", range);
                return client.SendAsync(request).Result;
            };

            var whole = get(null);
            Assert.Equal(HttpStatusCode.OK, whole.StatusCode);
            Assert.Equal(data, whole.Content.ReadAsByteArrayAsync().Result);
            Assert.Equal("bytes", whole.Headers.AcceptRanges.Single());
            Assert.Contains(videoId, whole.Headers.GetValues("ETag").Single());
            // Each case is a header, a start and a length. bytes=10-19 gives 10 bytes from 10 with
            // Content-Range bytes 10-19/100. The open-ended bytes=90- gives the last 10 bytes,
            // bytes 90-99/100.
            foreach (var range in new[] { "bytes=10-19 10 10", "bytes=90- 90 10" })
            {
                var parts = range.Split(' ');
                var partial = get(parts[0]);
                int start = int.Parse(parts[1]), length = int.Parse(parts[2]);
                Assert.Equal(HttpStatusCode.PartialContent, partial.StatusCode);
                Assert.Equal("bytes " + start + "-" + (start + length - 1) + "/100", partial.Content.Headers.GetValues("Content-Range").Single());
                Assert.Equal(data.Skip(start).Take(length), partial.Content.ReadAsByteArrayAsync().Result);
            }
        }

        [Fact]
        public void CropSetsTheAvatarOfTheStream()
        {
            Guid me, listId = Guid.NewGuid();
            var client = signIn(unique("crop"), out me);
            var imageId = id(client, "uploadimage", "imageId", "a.png", png(200, 100));
            // A list row with a random feed id gives a second stream whose avatar can be set.
            site.Database.Execute("INSERT INTO List (Id, FeedId, Name) VALUES (@p0, @p1, @p2)", listId, Guid.NewGuid(), unique("tag"));
            Func<object, string, HttpStatusCode> crop = (streamId, xywh) =>
            {
                var box = xywh.Split(' ');
                // xywh is the crop box as space-separated x, y, width and height, sent with the
                // image id and a size of 100.
                return client.PostAsync("/image/crop", Site.Form("streamId", streamId.ToString(), "imageId", imageId, "size", "100", "x", box[0], "y", box[1], "w", box[2], "h", box[3])).Result.StatusCode;
            };

            Assert.Equal(HttpStatusCode.OK, crop(me, "10 10 20 20"));
            Assert.Equal(HttpStatusCode.OK, crop(listId, "90 40 30 30"));
            foreach (var streamId in new[] { me, listId })
            {
                var avatar = (byte[])site.Database.Scalar("SELECT i.Data FROM Avatar a JOIN Image i ON i.Id = a.ImageId WHERE a.StreamId = @p0", streamId);
                // Each stream's stored avatar must be as wide as its crop box: 20 for the user and
                // 30 for the list.
                Assert.Equal(streamId == me ? 20 : 30, new Bitmap(new MemoryStream(avatar)).Width);
            }
            // An unknown stream gives 404. A zero-width box and the box at x = 100 both end in
            // 500.
            Assert.Equal(HttpStatusCode.NotFound, crop(Guid.NewGuid(), "10 10 20 20"));
            Assert.Equal(HttpStatusCode.InternalServerError, crop(me, "10 10 0 20"));
            Assert.Equal(HttpStatusCode.InternalServerError, crop(me, "100 10 20 20"));
        }
    }
}
