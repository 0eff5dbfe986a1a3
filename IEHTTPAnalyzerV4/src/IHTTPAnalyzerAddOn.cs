/*
 * Declares the dual COM interface, identified by its GUID, that the add-on class implements; FDual
 * and FDispatchable let callers bind either through vtable slots or through IDispatch using the
 * DispIds. Every member of HTTPAnalyzer.IHTTPAnalyzer is redeclared with new because a ComImport
 * interface takes its vtable layout only from its own declarations, so the order here fixes the
 * slot order.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using SHDocVw;

namespace IEHTTPAnalyzerV4;

[ComImport]
[Guid("041589B7-F6FB-4C94-8341-0C202B20BB2F")]
[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
public interface IHTTPAnalyzerAddOn : HTTPAnalyzer.IHTTPAnalyzer
{
    /// <summary>
    /// Keep the members in this order and insert nothing between them: vtable calls go by position,
    /// so moving a line would send calls to the wrong native method, while the unsorted DispIds
    /// govern only IDispatch calls.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(201)]
    new void Stop();
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(202)]
    new void Clear();
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(210)]
    new void Start();
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(211)]
    new void LoadLog([In][MarshalAs(UnmanagedType.BStr)] string FileName);
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(212)]
    new void SaveLog([In][MarshalAs(UnmanagedType.BStr)] string FileName, [In] HTTPAnalyzer.LogType LogType);
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(213)]
    new void SetFilter([In][MarshalAs(UnmanagedType.BStr)] string FilterFile);
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(206)]
    new void ClearFilter();
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(209)]
    new bool DeleteUrlCache([In][MarshalAs(UnmanagedType.BStr)] string URL);
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(214)]
    new void DeleteSessionCookies();
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(215)]
    new ushort DeletePersistentCookie([In][MarshalAs(UnmanagedType.BStr)] string URL);
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(203)]
    new void Pause();
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(204)]
    new void Resume();
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(301)]
    new void AttachIE([In][MarshalAs(UnmanagedType.Interface)] IWebBrowser2 IE);
    /// <summary>
    /// The default of -1 for TimeOutSecs is filled in at each call site that omits the argument.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(303)]
    new bool NavigateAndWait([In][MarshalAs(UnmanagedType.BStr)] string URL, [In] int TimeOutSecs = -1);
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(304)]
    new void ShowAddonBar([In] bool Show);
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(305)]
    new void DeleteCacheForRecordedURLs();
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(306)]
    new void DeleteAllCache();
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(307)]
    new void DeleteCookiesForRecordedURLs();
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(308)]
    new void DeleteAllCookies();
    /// <summary>
    /// Log is declared last, so its getter takes the vtable slot after DeleteAllCookies.
    /// </summary>
    [DispId(309)]
    new HTTPAnalyzer.ILog Log { [MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Interface)] get; }
}
