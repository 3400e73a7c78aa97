using System;
using System.Reflection;
using System.Security;
using System.Security.Principal;
using System.Runtime.InteropServices;

namespace Logger
{
    /// <summary>
    /// Reads the user of the current network session through netapi32.
    /// </summary>
    public static class Credential
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct WKSTA_USER_INFO_1
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string wkui1_username;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string wkui1_logon_domain;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string wkui1_oth_domains;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string wkui1_logon_server;
        }


        /// <summary>
        /// The NetWkstaUserGetInfo function returns information
        /// about the currently logged-on user.
        /// </summary>
        /// <param name="reserved">Reserved. Must be NULL</param>
        /// <param name="level">The level of information requested</param>
        /// <param name="lpBuffer">Pointer to the allocated buffer</param> 
        /// <returns>Integer value if successful</returns>
        [DllImport("netapi32.dll", SetLastError = true)]
        static extern int NetWkstaUserGetInfo(string reserved, int level, out IntPtr lpBuffer);

        /// <summary>
        /// This function frees the buffer allocated by
        /// the network management functions
        /// </summary>
        [DllImport("Netapi32.dll")]
        static extern uint NetApiBufferFree(IntPtr buffer);


        /// <summary>
        /// Get current user, using windows system API. 
        /// </summary>
        /// <param name="strUser">Returns the username</param>
        /// <param name="strDomain">Returns the domain of the username</param>
        public static void GetCurrentUserInfo(ref string strUser, ref string strDomain)
        {
            IntPtr ipBuffer = IntPtr.Zero;

            try
            {
                // Level 1 selects the WKSTA_USER_INFO_1 layout. The struct fields must stay in
                // this order and as LPWStr to match it.
                int iReturnValue = NetWkstaUserGetInfo(null, 1, out ipBuffer);

                if (0 == iReturnValue)
                {
                    if (ipBuffer != IntPtr.Zero)
                    {
                        // The strings are copied into managed strings before the buffer is freed
                        // in the finally block.
                        WKSTA_USER_INFO_1 wkiBufferInfo = (WKSTA_USER_INFO_1)Marshal.PtrToStructure(ipBuffer, typeof(WKSTA_USER_INFO_1));
                        strUser = wkiBufferInfo.wkui1_username;
                        strDomain = wkiBufferInfo.wkui1_logon_domain;
                    }
                }
                else
                {
                    // A nonzero code is a Win32 error; as an HRESULT it becomes an exception, and the
                    // ref values are left as they were. On success with a null buffer they are also
                    // left unchanged.
                    Marshal.ThrowExceptionForHR(unchecked((int)0x80070000) | iReturnValue);
                }
            }
            finally
            {
                // The buffer is freed on every path, including when an exception is thrown.
                if (ipBuffer != IntPtr.Zero)
                {
                    NetApiBufferFree(ipBuffer);
                    ipBuffer = IntPtr.Zero;
                }
            }
        }
    }
}
