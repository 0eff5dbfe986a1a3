using System.Runtime.InteropServices;

namespace IEHTTPAnalyzerV4;

/// <summary>
/// The add-on's ILogEvents as .NET events. HTTPAnalyzerAddOnClass routes them to the add-on, so the
/// interface needs a Guid.
/// </summary>
[Guid("5D1E3C2A-7B4F-4E8A-9C61-2F0B8D4A6E13")]
[TypeLibType(TypeLibTypeFlags.FHidden)]
public interface ILogEvents_Event
{
    event ILogEvents_OnNewEntryEventHandler OnNewEntry;
    event ILogEvents_OnUpdateEntryEventHandler OnUpdateEntry;
}
