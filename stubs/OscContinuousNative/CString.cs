// Stand-in for ATL's CSimpleString and CString (atlsimpstr.h, atlstr.h): a pointer to a
// NUL-terminated UTF-16 string; a CString starts with its CSimpleString.
using System.Runtime.InteropServices;

namespace ATL
{
    public unsafe struct CSimpleString
    {
        internal ushort* m_pszData;
    }

    public unsafe struct CString
    {
        internal CSimpleString m_simpleString;

        /// <summary>
        /// A native CString holding value (never freed; for the managed side to hand the host).
        /// </summary>
        public static CString* Create(string value)
        {
            var str = (CString*)NativeMemory.Alloc((nuint)sizeof(CString));
            str->m_simpleString.m_pszData = (ushort*)Marshal.StringToHGlobalUni(value);
            return str;
        }
    }
}
