/*
 * Defines the handler types for the analyzer's two log events; ComVisible false keeps them out of
 * what COM sees.
 */
using System.Runtime.InteropServices;
using HTTPAnalyzer;

namespace IEHTTPAnalyzerV4;

/// <summary>
/// DiscardIt is passed in and out by reference, so a value a handler assigns goes back to the
/// event's caller.
/// </summary>
[ComVisible(false)]
public delegate void ILogEvents_OnNewEntryEventHandler([In][MarshalAs(UnmanagedType.Interface)] ILogEntry Entry, [In][Out] ref bool DiscardIt);
[ComVisible(false)]
public delegate void ILogEvents_OnUpdateEntryEventHandler([In][MarshalAs(UnmanagedType.Interface)] ILogEntry Entry);
