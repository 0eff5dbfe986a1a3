// Stand-in for the add-on's COM server, registered in stubs/ole32/registry for HTTPAnalyzerAddOnClass's
// CLSID. There is no browser here whose traffic it could capture, so it browses itself with System.Net:
// it loads the page and each resource that the page names in src="...", and records each request.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using IEHTTPAnalyzerV4;
using SHDocVw;

namespace HTTPAnalyzer;

/// <summary>
/// Fetch sends every request, recorded or not, and adds an entry to the log only while Start has
/// been called without Pause, the URL contains a filter part (when a filter is set), and no
/// OnNewEntry handler discards it. NavigateAndWait fetches the page, then each double-quoted src
/// value in its body, resolved against the page URL, while the deadline lasts. Send fills the entry
/// from the cache or over HTTP. The cache, cookie container and visited URLs are static, so every
/// instance shares them and Clear empties only the log. Deleting cookies marks them expired rather
/// than removing them.
/// </summary>
public class AddOnServer : IHTTPAnalyzerAddOn, ILogEvents_Event
{
    /// <summary>
    /// Cache and cookies last for the whole process, as a browser's outlive one window.
    /// </summary>
    static readonly Dictionary<string, CacheItem> cache = new Dictionary<string, CacheItem>();
    static readonly CookieContainer cookies = new CookieContainer();
    static readonly HashSet<Uri> visited = new HashSet<Uri>();

    IWebBrowser2 browser;
    bool addonBarShown, started, paused;
    string[] filter;
    Log log = new Log();

    public event ILogEvents_OnNewEntryEventHandler OnNewEntry;
    public event ILogEvents_OnUpdateEntryEventHandler OnUpdateEntry;

    public ILog Log => log;

    bool Recording => started && !paused;

    public void Start() => started = true;
    public void Stop() => started = false;
    public void Pause() => paused = true;
    public void Resume() => paused = false;
    public void Clear() => log = new Log();
    public void AttachIE(IWebBrowser2 IE) => browser = IE;
    public void ShowAddonBar(bool Show) => addonBarShown = Show;
    public void SetFilter(string FilterFile) => filter = File.ReadAllLines(FilterFile).Where(part => part.Length > 0).ToArray();
    public void ClearFilter() => filter = null;
    public void SaveLog(string FileName, LogType LogType) => log.Save(FileName);
    public void LoadLog(string FileName) => log = HTTPAnalyzer.Log.Load(FileName);

    public bool DeleteUrlCache(string URL) => cache.Remove(URL);
    public void DeleteAllCache() => cache.Clear();

    public void DeleteCacheForRecordedURLs()
    {
        foreach (Entry entry in log)
        {
            cache.Remove(entry.URL);
        }
    }

    public void DeleteSessionCookies() => ExpireCookies(visited, cookie => cookie.Expires == DateTime.MinValue);
    public ushort DeletePersistentCookie(string URL) => (ushort)ExpireCookies(new[] { new Uri(URL) }, cookie => cookie.Expires != DateTime.MinValue);
    public void DeleteCookiesForRecordedURLs() => ExpireCookies(log.Entries.Select(entry => new Uri(entry.URL)), cookie => true);
    public void DeleteAllCookies() => ExpireCookies(visited, cookie => true);

    static int ExpireCookies(IEnumerable<Uri> urls, Func<Cookie, bool> which)
    {
        int count = 0;
        foreach (Uri url in urls)
        {
            foreach (Cookie cookie in cookies.GetCookies(url))
            {
                if (!cookie.Expired && which(cookie))
                {
                    cookie.Expired = true;
                    count++;
                }
            }
        }
        return count;
    }

    /// <summary>
    /// Loads the page, then the resources it names one after the other. False when the page got no
    /// response or when TimeOutSecs (-1: no limit) ran out first.
    /// </summary>
    public bool NavigateAndWait(string URL, int TimeOutSecs = -1)
    {
        if (browser == null)
        {
            return false;
        }
        DateTime deadline = TimeOutSecs < 0 ? DateTime.MaxValue : DateTime.Now.AddSeconds(TimeOutSecs);
        Webpage page = new Webpage();
        if (Recording)
        {
            log.Pages.Add(page);
        }
        long start = Entry.Now();
        Entry document = Fetch(URL, deadline, page);
        page.DOMReadyTime = (int)(Entry.Now() - start);
        page.Title = Regex.Replace(Regex.Match(document.Body, "<title>([^<]*)</title>", RegexOptions.IgnoreCase).Groups[1].Value, @"\s+", " ").Trim();
        foreach (Match source in Regex.Matches(document.Body, "src=\"([^\"]*)\"", RegexOptions.IgnoreCase))
        {
            if (DateTime.Now < deadline)
            {
                Fetch(new Uri(new Uri(URL), source.Groups[1].Value).AbsoluteUri, deadline, page);
            }
        }
        page.PageLoadTime = (int)(Entry.Now() - start);
        return document.HTTPStatusCode != 0 && DateTime.Now < deadline;
    }

    Entry Fetch(string url, DateTime deadline, Webpage page)
    {
        Entry entry = new Entry { SeqNO = log.Count + 1, Method = "GET", URL = url, Start = Entry.Now() };
        bool discard = false;
        bool keep = Recording && (filter == null || filter.Any(url.Contains));
        if (keep)
        {
            OnNewEntry?.Invoke(entry, ref discard);
            keep = !discard;
        }
        if (keep)
        {
            log.Entries.Add(entry);
            page.Entries.Add(entry);
        }
        Send(entry, deadline);
        entry.End = Entry.Now();
        if (keep)
        {
            OnUpdateEntry?.Invoke(entry);
        }
        return entry;
    }

    static void Send(Entry entry, DateTime deadline)
    {
        Uri url = new Uri(entry.URL);
        visited.Add(url);
        cache.TryGetValue(entry.URL, out CacheItem cached);
        if (cached != null && cached.FreshUntil > DateTime.Now)
        {
            entry.HTTPStatusCode = 200;
            entry.Result = "(Cache)";
            entry.Body = cached.Body;
            return;
        }

        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
        request.KeepAlive = false;
        request.CookieContainer = cookies;
        request.Headers[HttpRequestHeader.AcceptEncoding] = "gzip, deflate";
        if (deadline != DateTime.MaxValue)
        {
            request.Timeout = request.ReadWriteTimeout = Math.Max(1, (int)(deadline - DateTime.Now).TotalMilliseconds);
        }
        if (cached != null)
        {
            request.IfModifiedSince = cached.LastModified;
        }
        HttpWebResponse response;
        try
        {
            response = (HttpWebResponse)request.GetResponse();
        }
        catch (WebException e) when (e.Response != null)
        {
            response = (HttpWebResponse)e.Response;
        }
        catch (WebException e)
        {
            entry.Result = e.Status.ToString();
            entry.Connected = e.Status != WebExceptionStatus.ConnectFailure && e.Status != WebExceptionStatus.NameResolutionFailure;
            return;
        }

        using (response)
        {
            MemoryStream received = new MemoryStream();
            response.GetResponseStream().CopyTo(received);
            byte[] body = Decode(received.ToArray(), response.ContentEncoding);
            entry.Connected = true;
            entry.HTTPStatusCode = (int)response.StatusCode;
            entry.Result = entry.HTTPStatusCode.ToString();
            entry.Body = entry.HTTPStatusCode == 304 ? cached.Body : Encoding.UTF8.GetString(body);
            entry.Sent = Encoding.ASCII.GetByteCount("GET " + url.PathAndQuery + " HTTP/1.1\r\n") + request.Headers.ToByteArray().Length;
            entry.Received = Encoding.ASCII.GetByteCount("HTTP/" + response.ProtocolVersion + " " + entry.Result + " " + response.StatusDescription + "\r\n")
                + response.Headers.ToByteArray().Length + received.Length;
            entry.Saved = body.Length - received.Length;

            Match maxAge = Regex.Match(response.Headers[HttpResponseHeader.CacheControl] ?? "", @"max-age=(\d+)");
            if (entry.HTTPStatusCode == 200 && (maxAge.Success || response.Headers[HttpResponseHeader.LastModified] != null))
            {
                cache[entry.URL] = new CacheItem(entry.Body, DateTime.Now.AddSeconds(maxAge.Success ? int.Parse(maxAge.Groups[1].Value) : 0), response.LastModified);
            }
        }
    }

    static byte[] Decode(byte[] body, string encoding)
    {
        if (encoding != "gzip" && encoding != "deflate")
        {
            return body;
        }
        MemoryStream decoded = new MemoryStream();
        using (Stream stream = encoding == "gzip"
            ? new GZipStream(new MemoryStream(body), CompressionMode.Decompress)
            : new DeflateStream(new MemoryStream(body), CompressionMode.Decompress))
        {
            stream.CopyTo(decoded);
        }
        return decoded.ToArray();
    }

    class CacheItem
    {
        public readonly string Body;
        public readonly DateTime FreshUntil;
        public readonly DateTime LastModified;

        public CacheItem(string body, DateTime freshUntil, DateTime lastModified)
        {
            Body = body;
            FreshUntil = freshUntil;
            LastModified = lastModified;
        }
    }
}
