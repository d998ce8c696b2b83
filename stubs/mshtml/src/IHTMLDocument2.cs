// Stands in for the MSHTML interop assembly (Microsoft.mshtml): only IHTMLDocument2.createStyleSheet,
// declared as the dispatch interface of the browser document, so the call reaches the document on
// Windows.
using System.Runtime.InteropServices;

namespace mshtml
{
    [ComImport]
    [Guid("332C4425-26CB-11D0-B483-00C04FD90119")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLDocument2
    {
        /// <summary>
        /// Adds a style sheet to the document at lIndex (-1 or past the end appends).
        /// </summary>
        [DispId(1071)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IHTMLStyleSheet createStyleSheet([MarshalAs(UnmanagedType.BStr)] string bstrHref, int lIndex);
    }
}
