// Stands in for the MSHTML interop assembly (Microsoft.mshtml): only IHTMLStyleSheet.addRule,
// declared as the dispatch interface of the browser's style sheet object.
using System.Runtime.InteropServices;

namespace mshtml
{
    [ComImport]
    [Guid("3050F2E3-98B5-11CF-BB82-00AA00BDCE0B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLStyleSheet
    {
        /// <summary>
        /// Adds the rule "bstrSelector { bstrStyle }" at lIndex (-1 appends); returns its index.
        /// </summary>
        [DispId(1010)]
        int addRule([MarshalAs(UnmanagedType.BStr)] string bstrSelector, [MarshalAs(UnmanagedType.BStr)] string bstrStyle, int lIndex);
    }
}
