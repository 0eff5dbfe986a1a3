/*
 * Exposes a COM-creatable object whose methods, Log property and both events are all extern and
 * marked InternalCall, so no body runs in managed code and each call is routed by the runtime to
 * the COM object named by the class GUID. Creating an instance with new makes the runtime activate
 * that CLSID, and the same object answers through IHTTPAnalyzerAddOn, HTTPAnalyzerAddOn and
 * ILogEvents_Event. Log entries are reported through the two events, whose handlers use the
 * delegate types declared alongside.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using SHDocVw;

namespace IEHTTPAnalyzerV4;

/// <summary>
/// ClassInterface None means the runtime builds no class interface for this type, so callers reach
/// the members only through the interfaces in the base list; FCanCreate marks the class as one that
/// can be instantiated. The string form of ComSourceInterfaces takes a null-separated list of fully
/// qualified names, and here it holds one event interface followed by null characters.
/// </summary>
[ComImport]
[Guid("8447C8F5-9E54-4E05-BF95-0D27C941AFEF")]
[ComSourceInterfaces("HTTPAnalyzer.ILogEvents, Interop.HTTPAnalyzer, Version=4.0.0.0, Culture=neutral, PublicKeyToken=null\0\0")]
[TypeLibType(TypeLibTypeFlags.FCanCreate)]
[ClassInterface(ClassInterfaceType.None)]
public class HTTPAnalyzerAddOnClass : IHTTPAnalyzerAddOn, HTTPAnalyzerAddOn, ILogEvents_Event
{
    /// <summary>
    /// These DispIds must match those of IHTTPAnalyzerAddOn, because late-bound callers resolve
    /// members by number rather than by name; the numbers are not in declaration order, so do not
    /// renumber them to fit it.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [DispId(201)]
    public virtual extern void Stop();

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [DispId(202)]
    public virtual extern void Clear();

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [DispId(210)]
    public virtual extern void Start();

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [DispId(211)]
    public virtual extern void LoadLog([In] [MarshalAs(UnmanagedType.BStr)] string FileName);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [DispId(212)]
    public virtual extern void SaveLog([In] [MarshalAs(UnmanagedType.BStr)] string FileName, [In] HTTPAnalyzer.LogType LogType);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [DispId(213)]
    public virtual extern void SetFilter([In] [MarshalAs(UnmanagedType.BStr)] string FilterFile);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [DispId(206)]
    public virtual extern void ClearFilter();

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [DispId(209)]
    public virtual extern bool DeleteUrlCache([In] [MarshalAs(UnmanagedType.BStr)] string URL);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [DispId(214)]
    public virtual extern void DeleteSessionCookies();

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [DispId(215)]
    public virtual extern ushort DeletePersistentCookie([In] [MarshalAs(UnmanagedType.BStr)] string URL);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [DispId(203)]
    public virtual extern void Pause();

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [DispId(204)]
    public virtual extern void Resume();

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [DispId(301)]
    public virtual extern void AttachIE([In] [MarshalAs(UnmanagedType.Interface)] IWebBrowser2 IE);

    /// <summary>
    /// TimeOutSecs is optional, so a caller that omits it passes -1; the boolean result comes
    /// straight from the COM object.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [DispId(303)]
    public virtual extern bool NavigateAndWait([In] [MarshalAs(UnmanagedType.BStr)] string URL, [In] int TimeOutSecs = -1);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [DispId(304)]
    public virtual extern void ShowAddonBar([In] bool Show);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [DispId(305)]
    public virtual extern void DeleteCacheForRecordedURLs();

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [DispId(306)]
    public virtual extern void DeleteAllCache();

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [DispId(307)]
    public virtual extern void DeleteCookiesForRecordedURLs();

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [DispId(308)]
    public virtual extern void DeleteAllCookies();

    /// <summary>
    /// Log has only a getter, and its ILog result is marshalled as an interface pointer to the
    /// object's log.
    /// </summary>
    [DispId(309)]
    public virtual extern HTTPAnalyzer.ILog Log { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }

    /// <summary>
    /// Like the methods, the add and remove accessors of both events are extern InternalCall, so
    /// subscribing hands the delegate to the runtime rather than storing it in a managed field.
    /// </summary>
    [method: System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    public virtual extern event ILogEvents_OnNewEntryEventHandler OnNewEntry;

    [method: System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    public virtual extern event ILogEvents_OnUpdateEntryEventHandler OnUpdateEntry;
}
