/*
 * Receives ILogEvents callbacks and passes each one to the delegate stored for it, doing nothing
 * when that delegate is null.
 */
using System.Runtime.InteropServices;

namespace IEHTTPAnalyzerV4;

[TypeLibType(TypeLibTypeFlags.FHidden)] // 0x0010
[ClassInterface(ClassInterfaceType.None)]
public sealed class ILogEvents_SinkHelper : HTTPAnalyzer.ILogEvents
{
    public ILogEvents_OnNewEntryEventHandler m_OnNewEntryDelegate = null!;
    public ILogEvents_OnUpdateEntryEventHandler m_OnUpdateEntryDelegate = null!;
    public int m_dwCookie = 0;

    /// <summary>
    /// The internal constructor lets only code in this assembly create a sink.
    /// </summary>
    internal ILogEvents_SinkHelper()
    {
    }

    /// <summary>
    /// With no handler set, DiscardIt goes back unchanged; otherwise the handler may write to it
    /// through the ref.
    /// </summary>
    public void OnNewEntry(HTTPAnalyzer.ILogEntry Entry, ref bool DiscardIt)
    {
        m_OnNewEntryDelegate?.Invoke(Entry, ref DiscardIt);
    }
    public void OnUpdateEntry(HTTPAnalyzer.ILogEntry Entry)
    {
        m_OnUpdateEntryDelegate?.Invoke(Entry);
    }
}
