/*
 * Wrappers over Netapi32 calls that find the machine's domain. TryGetDomain reports the name of
 * the domain the machine has joined, and GetDomain asks for a domain controller name. Each copies
 * the native string into a managed string and then releases the native buffer with
 * NetApiBufferFree.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace Pulse.Web.UI {
	public static class Win32 {
		public static bool TryGetDomain( out string domain ) {
			Win32.Internal.NetJoinStatus status = Win32.Internal.NetJoinStatus.NetSetupUnknownStatus;
			IntPtr pDomain = IntPtr.Zero;
			int result = Win32.Internal.NetGetJoinInformation( null, out pDomain, out status );
			domain = null;
			// The buffer is copied and freed before the result is checked, so it is released on
			// every path that received one.
			if( pDomain != IntPtr.Zero ) {
				domain = Marshal.PtrToStringAuto( pDomain );
				Win32.Internal.NetApiBufferFree( pDomain );
			}
			// Only a domain join returns true; a workgroup or unjoined machine gives false with
			// domain null, and a nonzero result throws Win32Exception.
			if( result == Win32.Internal.ErrorSuccess ) {
				if( status == Win32.Internal.NetJoinStatus.NetSetupDomainName ) {
					return true;
				}
				domain = null;
				return false;
			}
			throw new Win32Exception( result );
		}

		public static string GetDomain() {
			IntPtr dcName = IntPtr.Zero;
			string domainController = string.Empty;
			try {
				int nStatus = Win32.Internal.NetGetDCName( null, null, out dcName );
				// On failure the empty string is returned, and the finally block still frees the
				// buffer.
				if( nStatus == Win32.Internal.ErrorSuccess ) {
					domainController = Marshal.PtrToStringAuto( dcName );
				}
			} finally {
				Win32.Internal.NetApiBufferFree( dcName );
			}
			return domainController;
		}

		internal class Internal {
			public const int ErrorSuccess = 0;
			public enum NetJoinStatus {
				NetSetupUnknownStatus = 0,
				NetSetupUnjoined,
				NetSetupWorkgroupName,
				NetSetupDomainName
			}

			[DllImport("Netapi32.dll", EntryPoint = "NetGetDCName", CharSet = CharSet.Unicode)]
			public static extern int NetGetDCName( string serverName, string domainName, out IntPtr buffer );

			[DllImport( "Netapi32.dll", EntryPoint = "NetGetJoinInformation", CharSet = CharSet.Unicode, SetLastError = true )]
			public static extern int NetGetJoinInformation( string server, out IntPtr domain, out NetJoinStatus status );

			[DllImport( "Netapi32.dll", EntryPoint = "NetApiBufferFree" )]
			public static extern int NetApiBufferFree( IntPtr Buffer );
		}
	}
}
