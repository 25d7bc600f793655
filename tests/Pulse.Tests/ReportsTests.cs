/*
 * Tests the administrator reports: each report's HTML results and its CSV export, the served chart
 * image, how the report range is split into days, weeks or months, and who may open reports. The
 * constructor seeds one fixed data set into static fields only on its first run, so every test
 * instance shares the same users, posts and signed-in administrator client. All the activity falls
 * between March 2 and March 7, 2001, inside the week query, so the counts checked below follow
 * from that data alone.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace Pulse.Tests
{
    [Collection("Site")]
    public class ReportsTests
    {
        /// <summary>
        /// Covers March 1 to 7, 2001, which holds all 14 seeded activities.
        /// </summary>
        private const string week = "startDate=03/01/2001&endDate=03/07/2001&ajax=true";
        /// <summary>
        /// Null until the first constructor run; after that it both marks the data as seeded and is
        /// the suffix on every seeded name.
        /// </summary>
        private static string sfx;
        private static Guid bob, bobFeed;
        private static HttpClient admin;
        private readonly Site site;

        /// <summary>
        /// Once: an administrator, Bob (12 followers) and Eve, who post, like and comment in the first week of March 2001.
        /// </summary>
        public ReportsTests(Site site)
        {
            this.site = site;
            // xUnit builds a new instance per test, but the static fields keep the first run's
            // data, so seeding must happen only once.
            if (sfx != null)
                return;
            sfx = Guid.NewGuid().ToString("N").Substring(0, 6);
            var ada = site.CreateUser("Ada Admin" + sfx, "pw");
            bob = site.CreateUser("Bob Brown" + sfx, "pw");
            var eve = site.CreateUser("Eve" + sfx, "pw");
            bobFeed = site.FeedOf(bob);
            Guid eveFeed = site.FeedOf(eve), group = Guid.NewGuid();
            // en-US is set on the administrator so dates render as in the expected rows, such as
            // "Sunday, March 4, 2001".
            site.Database.Execute("UPDATE Account SET IsAdministrator = 1, DefaultLanguage = 'en-US' WHERE AccountId = @p0", ada);
            site.Database.Execute("INSERT INTO Feed (FeedId, Name, EntityTypeId) VALUES (@p0, @p1, @p2)", group, "Rowers" + sfx, Pulse.Data.DatabaseConstants.EntityTypes.Group);
            site.Database.Execute("INSERT INTO Page (Id, FeedId, Name) VALUES (@p0, @p1, @p2)", Guid.NewGuid(), group, "Rowers" + sfx);
            // Twelve subscriptions from random account ids, which make Bob the most-followed
            // account with 12.
            for (int i = 0; i < 12; i++)
                site.Database.Execute("INSERT INTO Subscription (AccountId, FeedId) VALUES (@p0, @p1)", Guid.NewGuid(), bobFeed);
            // Posts an activity at noon UTC on the given day of March 2001, with an optional
            // parent for likes and comments.
            Func<string, Guid, Guid, int, string, Guid?, Guid> post = (type, feed, by, day, text, parent) =>
            {
                var id = Guid.NewGuid();
                site.Database.Execute("INSERT INTO Activity (Id, Type, FeedId, PostedById, PostedUtc, Text, ParentId) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6)",
                    id, type, feed, by, new DateTime(2001, 3, day, 12, 0, 0, DateTimeKind.Utc), text, parent);
                return id;
            };
            // Likes from Ada and Eve plus Bob's image liked by Eve give Bob 3 likes. Eve acts six
            // times in all (two likes, two comments and two shares), and Rowers gets six
            // activities.
            var status = post("Status", bobFeed, bob, 2, "Rowing river\nboats, river", null);
            post("Like", bobFeed, ada, 2, null, status);
            post("Like", bobFeed, eve, 3, null, status);
            post("Comment", bobFeed, eve, 3, "nice river", status);
            var file = post("ShareFile", group, eve, 4, "plan", null);
            post("Like", group, bob, 4, null, file);
            post("Comment", group, ada, 4, "ok", file);
            var image = post("ShareImage", group, bob, 5, "photo", null);
            post("Comment", group, eve, 5, "great photo", image);
            post("Like", group, eve, 5, null, image);
            var link = post("ShareLink", eveFeed, eve, 6, "link", null);
            post("Like", eveFeed, bob, 6, null, link);
            post("Comment", eveFeed, ada, 6, "good link", link);
            post("Status", site.FeedOf(ada), ada, 7, "river regatta", null);
            // The comma in the file name lets the tests check the CSV export, where the expected
            // line reads planv1.pdf.
            site.Database.Execute("UPDATE Activity SET FileId = @p1, FileName = 'plan,v1.pdf' WHERE Id = @p0", file, Guid.NewGuid());
            // 307200 bytes of file version and 2097152 bytes of image give 300 and 2048 in
            // kilobytes, 2348 in total, on the StorageUsage row.
            site.Database.Execute("INSERT INTO FileVersion (FileId, Version, FileName, Data, Size, CreatedUtc) VALUES (@p0, 0, 'plan.pdf', x'', 307200, @p1)", Guid.NewGuid(), new DateTime(2001, 3, 4, 12, 0, 0, DateTimeKind.Utc));
            var imageId = Guid.NewGuid();
            site.Database.Execute("UPDATE Activity SET ImageId = @p1 WHERE Id = @p0", image, imageId);
            site.Database.Execute("INSERT INTO Image (Id, Data, Size, CreatedUtc) VALUES (@p0, x'', 2097152, @p1)", imageId, new DateTime(2001, 3, 5, 12, 0, 0, DateTimeKind.Utc));
            site.Database.Execute("UPDATE Activity SET LinkUrl = 'http://example.com/x' WHERE Id = @p0", link);
            admin = site.SignIn("Ada Admin" + sfx, "pw");
        }

        private static string text(HttpClient client, string url)
        {
            var response = client.GetAsync(url).Result;
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return response.Content.ReadAsStringAsync().Result;
        }

        [Theory]
        [InlineData("UserCount", "<td>Sunday, March 4, 2001</td><td>3</td>", "3/4/2001,3")]
        [InlineData("OverallActivity", "<td>Monday, March 5, 2001</td><td>3</td>", "3/5/2001,3")]
        [InlineData("AccountActivity", "<h2>Bob Brown{sfx}</h2>", "Bob,Brown{sfx},3/2/2001,1")]
        [InlineData("MostActiveAccounts", "<td>Eve{sfx} </td><td>6</td>", "Eve{sfx},,6")]
        [InlineData("MostActiveGroups", "<td>Rowers{sfx}</td><td>6</td>", "Rowers{sfx},6")]
        [InlineData("MostFollowedAccounts", "<td>Bob Brown{sfx}</td><td>12</td>", "Bob,Brown{sfx},12")]
        [InlineData("MostLikedAccounts", "<td>Bob Brown{sfx}</td><td>3</td>", "Bob,Brown{sfx},3")]
        [InlineData("MostCommentedAccounts", "<td>Eve{sfx} </td><td>2</td>", "Eve{sfx},,2")]
        [InlineData("MostLikedActivities", "<td>Rowing river\nboats, river</td><td></td><td>2</td>", "Bob Brown{sfx},Rowing river boats river,2")]
        [InlineData("MostCommentedActivities", "<td>photo</td><td></td><td>1</td><td>1</td>", "Bob Brown{sfx},photo,1")]
        [InlineData("MostLikedFileShares", "<td>plan,v1.pdf</td>", "Eve{sfx},plan,planv1.pdf,1")]
        [InlineData("MostCommentedFileShares", "<td>plan,v1.pdf</td>", "Eve{sfx},plan,planv1.pdf,1")]
        [InlineData("MostLikedImageShares", "<td>photo</td>", "Bob Brown{sfx},photo,1")]
        [InlineData("MostCommentedImageShares", "<td>photo</td>", "Bob Brown{sfx},photo,1")]
        [InlineData("MostLikedLinkShares", "<td>http://example.com/x</td>", "Eve{sfx},link,http://example.com/x,1")]
        [InlineData("MostCommentedLinkShares", "<td>http://example.com/x</td>", "Eve{sfx},link,http://example.com/x,1")]
        [InlineData("TrendingWords", "<td>3/2/2001</td><td>river, boats, rowing</td>", "1, regatta")]
        [InlineData("StorageUsage", "<td>3/7/2001</td><td>2348</td><td>300</td><td>2048</td>", "3/7/2001,2348,300,2048")]
        public void AReportShowsItsResultsAndExportsThemAsCsv(string family, string row, string line)
        {
            // Account activity takes Bob's feed id as accountId, while its export link is expected
            // to carry his account id.
            var query = (family == "AccountActivity" ? "accountId=" + bobFeed + "&" : "") + week;
            var results = text(admin, "/Reports/" + family + "ReportResults?" + query);
            Assert.Contains(row.Replace("{sfx}", sfx), results);
            // Takes the first href containing Export and unescapes &amp;, so the export can be
            // requested with the same query.
            var export = Regex.Match(results, "href=\"([^\"]*Export[^\"]*)\"").Groups[1].Value.Replace("&amp;", "&");
            Assert.Contains(family == "AccountActivity" ? "accountId=" + bob : "ajax=true", export);
            var response = admin.GetAsync(export).Result;
            Assert.Equal("text/csv", response.Content.Headers.ContentType.MediaType);
            // The expected line must equal a whole line of the CSV after splitting on newlines.
            // The expected values have commas removed and the status's newline turned into a
            // space.
            Assert.Contains(line.Replace("{sfx}", sfx), response.Content.ReadAsStringAsync().Result.Split('\n'));
        }

        [Fact]
        public void ThePageShowsTheLastSevenDaysWithTheChartServedOnceByChartImg()
        {
            // Without dates the page covers the last seven days, so its first row is six days
            // before today.
            var page = text(admin, "/Reports/OverallActivity?ajax=true");
            Assert.Contains("<h1>Overall activity</h1>", page);
            Assert.Contains("<td>" + DateTime.Now.AddDays(-6).ToString("dddd, MMMM d, yyyy", new System.Globalization.CultureInfo("en-US")) + "</td>", page);
            var chart = Regex.Match(page, "src=\"(/ChartImg.axd[^\"]*)\"").Groups[1].Value;
            var image = admin.GetAsync(chart).Result;
            Assert.Equal("image/png", image.Content.Headers.ContentType.MediaType);
            // The body must begin with the first four bytes of the PNG signature.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, image.Content.ReadAsByteArrayAsync().Result.Take(4));
            // The same chart URL gives 404 on a second request, so each chart can be fetched only
            // once.
            Assert.Equal(HttpStatusCode.NotFound, admin.GetAsync(chart).Result.StatusCode);
        }

        [Theory]
        [InlineData("03/01/2001", "03/21/2001", "<td>Thursday, March 1, 2001</td><td>0</td>")]
        [InlineData("03/01/2001", "03/22/2001", "<td>Week of March 1, 2001</td><td>14</td>")]
        [InlineData("01/01/2001", "05/27/2001", "<td>Week of February 26, 2001</td><td>7</td>")]
        [InlineData("01/01/2001", "05/28/2001", "<td>March 2001</td><td>14</td>")]
        public void DaysUpToTwentyWeeksUpToAHundredFortySevenThenMonths(string start, string end, string row)
        {
            // March 1–21 stays daily, and March 1 has no activity. Through March 22 the rows
            // become weeks counted from the start, with all 14 activities in the first week. From
            // January 1 through May 27 the weeks run from Mondays; the one from February 26 holds
            // March 2–4: 2 + 2 + 3 = 7. Through May 28 the rows become months, with March holding
            // all 14.
            Assert.Contains(row, text(admin, "/Reports/OverallActivityReportResults?startDate=" + start + "&endDate=" + end + "&ajax=true"));
        }

        [Fact]
        public void OnlyAdministratorsGetReports()
        {
            // A signed-in non-administrator is refused both the results and the export. An
            // anonymous request for a report page gets a script that opens the login page.
            site.CreateUser("Carl" + sfx, "pw");
            var user = site.SignIn("Carl" + sfx, "pw");
            Assert.Equal(HttpStatusCode.Forbidden, user.GetAsync("/Reports/MostActiveAccountsReportResults?" + week).Result.StatusCode);
            Assert.Equal(HttpStatusCode.Forbidden, user.GetAsync("/Reports/UserCountExport?" + week).Result.StatusCode);
            Assert.Contains("window.open('/Login'", site.GetText("/Reports/MostFollowedAccounts?ajax=true"));
        }
    }
}
