// Stand-in for the add-on's type library, the interop assembly Interop.HTTPAnalyzer: only the members
// that the project's files use. The add-on's COM server stand-in (stubs/AddOnServer) implements them.
using System.Collections;

namespace HTTPAnalyzer;

public interface IHTTPAnalyzer
{
}

public interface ILogEvents
{
    void OnNewEntry(ILogEntry Entry, ref bool DiscardIt);
    void OnUpdateEntry(ILogEntry Entry);
}

/// <summary>
/// The log file formats that SaveLog writes.
/// </summary>
public enum LogType
{
    Text
}

public interface ILogEntry
{
    int SeqNO { get; }
    string Result { get; }
    string Method { get; }
    string URL { get; }
    int HTTPStatusCode { get; }
}

/// <summary>
/// Enumerates its ILogEntry items in the order they were recorded.
/// </summary>
public interface ILog : IEnumerable
{
    int Count { get; }
    ICollection WebPages { get; }
    ISummary Summary { get; }
}

/// <summary>
/// Times are in milliseconds.
/// </summary>
public interface IWebpage
{
    string Title { get; }
    int PageLoadTime { get; }
    int DOMReadyTime { get; }
    int NetworkTime { get; }
    bool IsUnGroupPage { get; }
    ISummary Summary { get; }
}

/// <summary>
/// ElapsedTime is in milliseconds; StatusCodes and Errors hold ISummaryResult items.
/// </summary>
public interface ISummary
{
    int ElapsedTime { get; }
    long BytesReceived { get; }
    long BytesSent { get; }
    long CompressionSavedBytes { get; }
    int RoundTrips { get; }
    int DNSLookUps { get; }
    int TCPConnects { get; }
    ICollection StatusCodes { get; }
    ICollection Errors { get; }
}

public interface ISummaryResult
{
    string Description { get; }
    int Count { get; }
}
