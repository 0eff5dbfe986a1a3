// The log of the add-on's COM server stand-in: its entries, pages and summaries, and its log file, one
// line a page followed by one line an entry of that page, fields separated by tabs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace HTTPAnalyzer;

class Log : ILog
{
    public readonly List<Entry> Entries = new List<Entry>();
    public readonly List<Webpage> Pages = new List<Webpage>();

    public int Count => Entries.Count;
    public ICollection WebPages => Pages;
    public ISummary Summary => new Summary(Entries);
    public IEnumerator GetEnumerator() => Entries.GetEnumerator();

    public void Save(string fileName)
    {
        using (StreamWriter writer = new StreamWriter(fileName))
        {
            foreach (Webpage page in Pages)
            {
                writer.WriteLine(string.Join("\t", "page", page.Title, page.DOMReadyTime, page.PageLoadTime));
                foreach (Entry entry in page.Entries)
                {
                    writer.WriteLine(string.Join("\t", entry.SeqNO, entry.Method, entry.URL, entry.HTTPStatusCode, entry.Result,
                        entry.Start, entry.End, entry.Sent, entry.Received, entry.Saved, entry.Connected));
                }
            }
        }
    }

    public static Log Load(string fileName)
    {
        Log log = new Log();
        foreach (string[] field in File.ReadAllLines(fileName).Select(line => line.Split('\t')))
        {
            if (field[0] == "page")
            {
                log.Pages.Add(new Webpage { Title = field[1], DOMReadyTime = int.Parse(field[2]), PageLoadTime = int.Parse(field[3]) });
                continue;
            }
            Entry entry = new Entry
            {
                SeqNO = int.Parse(field[0]), Method = field[1], URL = field[2], HTTPStatusCode = int.Parse(field[3]), Result = field[4],
                Start = long.Parse(field[5]), End = long.Parse(field[6]), Sent = long.Parse(field[7]), Received = long.Parse(field[8]),
                Saved = long.Parse(field[9]), Connected = bool.Parse(field[10])
            };
            log.Entries.Add(entry);
            log.Pages.Last().Entries.Add(entry);
        }
        return log;
    }
}

class Webpage : IWebpage
{
    public readonly List<Entry> Entries = new List<Entry>();

    public string Title { get; set; } = "";
    public int PageLoadTime { get; set; }
    public int DOMReadyTime { get; set; }
    public int NetworkTime => (int)Entries.Sum(entry => entry.End - entry.Start);
    public bool IsUnGroupPage => false;
    public ISummary Summary => new Summary(Entries);
}

/// <summary>
/// One request. Start and End are milliseconds on the clock of Now; a request that got no response has
/// HTTPStatusCode 0 and the failure's name as its Result.
/// </summary>
class Entry : ILogEntry
{
    public int SeqNO { get; set; }
    public string Result { get; set; } = "";
    public string Method { get; set; } = "";
    public string URL { get; set; } = "";
    public int HTTPStatusCode { get; set; }
    public long Start, End, Sent, Received, Saved;
    public bool Connected;
    public string Body = "";

    public static long Now() => DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
}

class Summary : ISummary
{
    readonly List<Entry> entries;

    public Summary(List<Entry> entries)
    {
        this.entries = entries;
    }

    public int ElapsedTime => entries.Count == 0 ? 0 : (int)(entries.Max(entry => entry.End) - entries.Min(entry => entry.Start));
    public long BytesReceived => entries.Sum(entry => entry.Received);
    public long BytesSent => entries.Sum(entry => entry.Sent);
    public long CompressionSavedBytes => entries.Sum(entry => entry.Saved);

    /// <summary>
    /// Keep-alive is off, so each request that reached the server opened its own connection.
    /// </summary>
    public int RoundTrips => entries.Count(entry => entry.Connected);
    public int TCPConnects => RoundTrips;

    /// <summary>
    /// A host name is looked up for a request unless it came from the cache; an IP address is not.
    /// </summary>
    public int DNSLookUps => entries.Where(entry => entry.Result != "(Cache)").Select(entry => new Uri(entry.URL))
        .Where(url => url.HostNameType == UriHostNameType.Dns).Select(url => url.Host).Distinct().Count();

    public ICollection StatusCodes => Count(entries.Where(entry => entry.HTTPStatusCode != 0), entry => entry.HTTPStatusCode.ToString());
    public ICollection Errors => Count(entries.Where(entry => entry.HTTPStatusCode == 0), entry => entry.Result);

    static ICollection Count(IEnumerable<Entry> entries, Func<Entry, string> description) =>
        entries.GroupBy(description).Select(group => new SummaryResult(group.Key, group.Count())).ToList();
}

class SummaryResult : ISummaryResult
{
    public SummaryResult(string description, int count)
    {
        Description = description;
        Count = count;
    }

    public string Description { get; }
    public int Count { get; }
}
