/*
 * Checks MainForm's byte-size formatting and its demo, which the tests run by finding controls by
 * name, filling the URL box, clicking the run button and reading the result boxes.
 */
using System.Windows.Forms;
using demo;
using Xunit;

public class MainFormTests
{
    /// <summary>
    /// 1024 stays "1024 Bytes" and 1024 × 1024 stays "1024.00 KB", so a unit is used only once the
    /// value is strictly above it; 1536 / 1024 gives 1.50 KB.
    /// </summary>
    [Theory]
    [InlineData(0L, "0 Bytes")]
    [InlineData(1024L, "1024 Bytes")]
    [InlineData(1536L, "1.50 KB")]
    [InlineData(1024L * 1024, "1024.00 KB")]
    [InlineData(1024L * 1024 * 3 / 2, "1.50 MB")]
    [InlineData(1024L * 1024 * 1024 * 3 / 2, "1.50 GB")]
    [InlineData(1024L * 1024 * 1024 * 1024 * 3 / 2, "1.50 TB")]
    public void FormatByteSizeTakesTheLargestUnitThatTheValueExceeds(long bytes, string expected)
    {
        Assert.Equal(expected, MainForm.FormatByteSize(bytes));
    }

    [Fact]
    public void RunDemoFillsTheTabsAndTheEventLog()
    {
        string url = TestServer.Start(TestServer.Page);
        MainForm form = RunDemo(url);

        string urls = Text(form, "infoTextBox");
        Assert.Contains("Total file received : 3", urls);
        // TestServer.Page sends no caching headers, and each test server has its own port, so the
        // shared cache holds none of these URLs.
        Assert.Contains("Total file read from cache (Result=\"Cache\" or \"304\") : 0", urls);
        Assert.Contains("   1: 200 GET " + url + "\r\n   2: 200 GET " + url + "logo.png\r\n   3: 404 GET " + url + "missing.js", urls);
        Assert.Contains("Webpage Title: Test page", Text(form, "webpageTextBox"));
        Assert.Contains("Status Codes:\r\n    200 : 2\r\n    404 : 1", Text(form, "totalSummaryTextBox"));
        Assert.DoesNotContain("Error Codes", Text(form, "totalSummaryTextBox"));
        Assert.Contains(" OnNewEntry:" + url + "missing.js", Text(form, "eventTextBox"));
        Assert.Contains(" OnUpdateEntry:" + url + "missing.js", Text(form, "eventTextBox"));
    }

    [Fact]
    public void RunDemoOnAClosedPortShowsTheErrorCodes()
    {
        // Nothing listens on this port, so the one request fails with ConnectFailure and status 0,
        // and the summary counts it under errors instead of status codes.
        MainForm form = RunDemo("http://127.0.0.1:" + TestServer.FreePort() + "/");

        Assert.Contains("NavigateAndWait returned false", Text(form, "infoTextBox"));
        Assert.Contains("Error Codes:\r\n    ConnectFailure : 1", Text(form, "totalSummaryTextBox"));
    }

    static MainForm RunDemo(string url)
    {
        MainForm form = new MainForm();
        form.Show();
        form.Controls.Find("urlTextBox", true)[0].Text = url;
        ((Button)form.Controls.Find("runDemoButton", true)[0]).PerformClick();
        return form;
    }

    static string Text(Form form, string name)
    {
        return form.Controls.Find(name, true)[0].Text;
    }
}
