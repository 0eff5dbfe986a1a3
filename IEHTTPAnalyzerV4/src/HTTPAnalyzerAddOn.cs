using System.Runtime.InteropServices;

namespace IEHTTPAnalyzerV4;

/// <summary>
/// The coclass interface: new HTTPAnalyzerAddOn() creates HTTPAnalyzerAddOnClass.
/// </summary>
[ComImport]
[Guid("041589B7-F6FB-4C94-8341-0C202B20BB2F")]
[CoClass(typeof(HTTPAnalyzerAddOnClass))]
public interface HTTPAnalyzerAddOn : IHTTPAnalyzerAddOn, ILogEvents_Event
{
}
