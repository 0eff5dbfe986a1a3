/*
 * Tests the add-on through its coclass interface against local TestServer pages. Each test starts
 * a recording add-on with Recording, navigates, then checks the log. Results lists the entries as
 * "Result URL" in recorded order. Describe flattens entries, pages and summaries into text so that
 * two logs can be compared.
 */
using System.IO;
using System.Linq;
using HTTPAnalyzer;
using IEHTTPAnalyzerV4;
using SHDocVw;
using Xunit;

public class AddOnTests
{
    [Fact]
    public void PauseStopsRecordingAndFiringUntilResumeAndClearEmptiesTheLog()
    {
        string url = TestServer.Start(TestServer.Page);
        HTTPAnalyzerAddOn addon = Recording();
        int fired = 0;
        // Firings count up as 1, 2, 3 for the page, logo.png and missing.js, so only the second
        // one, logo.png, is discarded.
        addon.OnNewEntry += (ILogEntry entry, ref bool discardIt) => discardIt = ++fired == 2;

        addon.Pause();
        // Fetch checks Recording before raising OnNewEntry, so this navigation fires nothing.
        addon.NavigateAndWait(url);
        Assert.Equal(0, fired);
        addon.Resume();
        addon.NavigateAndWait(url);
        Assert.Equal(3, fired);
        Assert.Equal(new[] { "200 " + url, "404 " + url + "missing.js" }, Results(addon));
        Assert.Single(addon.Log.WebPages);

        addon.Clear();
        Assert.Equal(0, addon.Log.Count);
        Assert.Empty(addon.Log.WebPages);
    }

    [Fact]
    public void LoadLogReadsBackWhatSaveLogWrote()
    {
        HTTPAnalyzerAddOn addon = Recording();
        addon.NavigateAndWait(TestServer.Start(TestServer.Page));
        // Nothing listens on this port, so the second page holds one failed entry with status 0,
        // and its failure fields go through the file as well.
        addon.NavigateAndWait("http://127.0.0.1:" + TestServer.FreePort() + "/");
        string saved = Describe(addon.Log), file = Path.GetTempFileName();

        addon.SaveLog(file, LogType.Text);
        addon.Clear();
        addon.LoadLog(file);
        Assert.Equal(saved, Describe(addon.Log));
    }

    [Fact]
    public void SetFilterRecordsOnlyTheURLsThatContainAPartUntilClearFilter()
    {
        string url = TestServer.Start(TestServer.Page) + "index.html", filter = Path.GetTempFileName();
        // Only the page URL contains "index.html", and neither part matches logo.png or
        // missing.js.
        File.WriteAllLines(filter, new[] { "index.html", "other" });
        HTTPAnalyzerAddOn addon = Recording();

        addon.SetFilter(filter);
        addon.NavigateAndWait(url);
        Assert.Equal(new[] { "200 " + url }, Results(addon));
        addon.ClearFilter();
        addon.NavigateAndWait(url);
        // One filtered entry plus all three from the unfiltered navigation.
        Assert.Equal(4, addon.Log.Count);
    }

    [Fact]
    public void FreshAndUnchangedResponsesComeFromTheCacheUntilDeleted()
    {
        string url = TestServer.Start(context =>
        {
            if (context.Request.Url.AbsolutePath == "/fresh.png")
            {
                // max-age=600 keeps fresh.png fresh for ten minutes. The page has only
                // Last-Modified, so it is cached but stale at once and gets revalidated with
                // If-Modified-Since.
                context.Response.Headers["Cache-Control"] = "max-age=600";
            }
            else if (context.Request.Headers["If-Modified-Since"] != null)
            {
                context.Response.StatusCode = 304;
                return;
            }
            context.Response.Headers["Last-Modified"] = "Sat, 01 Aug 2026 00:00:00 GMT";
            TestServer.Write(context, 200, "<img src=\"fresh.png\">");
        });
        HTTPAnalyzerAddOn addon = Recording();

        addon.NavigateAndWait(url);
        addon.NavigateAndWait(url);
        // On the second visit the page is revalidated (304, body taken from the cache) and
        // fresh.png never leaves the process.
        Assert.Equal(new[] { "200 " + url, "200 " + url + "fresh.png", "304 " + url, "(Cache) " + url + "fresh.png" }, Results(addon));
        // Cache hits leave Connected false, so only the two first requests and the 304 count: 3.
        Assert.Equal(3, addon.Log.Summary.RoundTrips);

        Assert.True(addon.DeleteUrlCache(url + "fresh.png"));
        Assert.False(addon.DeleteUrlCache(url + "fresh.png"));
        addon.NavigateAndWait(url);
        // Index 5 is the third visit's fresh.png, which has to go over the network again after its
        // deletion.
        Assert.Equal("200 " + url + "fresh.png", Results(addon)[5]);
        addon.DeleteCacheForRecordedURLs();
        // A 304 does not re-cache the page, but its first 200 did, so this false shows that the
        // recorded-URL deletion removed it.
        Assert.False(addon.DeleteUrlCache(url));
    }

    [Fact]
    public void CookiesComeBackUntilDeleted()
    {
        // The status tells how many cookies the request brought: 200 none, 201 one, 202 both.
        string url = TestServer.Start(context =>
        {
            context.Response.AppendHeader("Set-Cookie", "session=1");
            context.Response.AppendHeader("Set-Cookie", "persistent=1; Max-Age=86400");
            TestServer.Write(context, 200 + context.Request.Cookies.Count, "");
        });
        HTTPAnalyzerAddOn addon = Recording();

        addon.NavigateAndWait(url);
        addon.NavigateAndWait(url);
        addon.DeleteSessionCookies();
        addon.NavigateAndWait(url);
        Assert.Equal(1, addon.DeletePersistentCookie(url));
        addon.NavigateAndWait(url);
        addon.DeleteCookiesForRecordedURLs();
        addon.NavigateAndWait(url);
        addon.DeleteAllCookies();
        addon.NavigateAndWait(url);
        // Every response sets both cookies again, so each deletion shows only on the next visit:
        // none, both, persistent only after session deletion, session only after persistent
        // deletion, then none twice.
        Assert.Equal(new[] { "200", "202", "201", "201", "200", "200" }, Results(addon).Select(result => result.Split(' ')[0]));
    }

    /// <summary>
    /// Without an attached browser NavigateAndWait returns false, and before Start nothing is
    /// recorded, so every test needs both.
    /// </summary>
    static HTTPAnalyzerAddOn Recording()
    {
        HTTPAnalyzerAddOn addon = new HTTPAnalyzerAddOn();
        addon.AttachIE(new InternetExplorer());
        addon.Start();
        return addon;
    }

    static string[] Results(HTTPAnalyzerAddOn addon)
    {
        return addon.Log.Cast<ILogEntry>().Select(entry => entry.Result + " " + entry.URL).ToArray();
    }

    /// <summary>
    /// This covers the fields the text log keeps. Page times, network time and summaries are
    /// rebuilt on load from the saved Start, End, byte and status fields.
    /// </summary>
    static string Describe(ILog log)
    {
        return string.Join("\n", log.Cast<ILogEntry>().Select(entry => $"{entry.SeqNO} {entry.Method} {entry.URL} {entry.HTTPStatusCode} {entry.Result}")
            .Concat(log.WebPages.Cast<IWebpage>().Select(page => $"{page.Title} {page.PageLoadTime} {page.DOMReadyTime} {page.NetworkTime} {page.IsUnGroupPage} {Describe(page.Summary)}"))
            .Concat(new[] { Describe(log.Summary) }));
    }

    static string Describe(ISummary summary)
    {
        return $"{summary.ElapsedTime} {summary.BytesReceived} {summary.BytesSent} {summary.CompressionSavedBytes} {summary.RoundTrips} {summary.DNSLookUps} {summary.TCPConnects} "
            + string.Join(",", summary.StatusCodes.Cast<ISummaryResult>().Concat(summary.Errors.Cast<ISummaryResult>()).Select(result => result.Description + ":" + result.Count));
    }
}
