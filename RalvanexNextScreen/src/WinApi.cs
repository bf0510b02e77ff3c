/*
 * Declares the Win32 functions the program calls through P/Invoke: GDI device-context and BitBlt
 * calls, mpr network-share connection calls, and user32 foreground and window-long calls. WinUser
 * wraps the window-long functions to pick the entry point by process bitness. user32 exports
 * GetWindowLongPtr and SetWindowLongPtr only in its 64-bit build, so a 32-bit process must call
 * GetWindowLong and SetWindowLong instead.
 */
using System;
using System.Runtime.InteropServices;

namespace Ralvanex.Utilites
{
	/// <summary>
	/// gdi32.dll の宣言（NsDrawImage の BitBlt 描画）
	/// </summary>
	public static class WinGDI
	{
		/// <summary>
		/// Raster operation that copies the source rectangle straight onto the destination.
		/// </summary>
		public const int SRCCOPY = 0x00CC0020;

		/// <summary>
		/// Usual order: create a compatible DC, select a bitmap into it, BitBlt from it, then
		/// restore the old object. Each created bitmap must be released with DeleteObject, and the
		/// DC with DeleteDC.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern IntPtr CreateCompatibleDC(IntPtr hdc);
		[DllImport("gdi32.dll")]
		public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);
		[DllImport("gdi32.dll")]
		public static extern bool BitBlt(IntPtr hdcDest, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hdcSrc, int nXSrc, int nYSrc, int dwRop);
		[DllImport("gdi32.dll")]
		public static extern bool DeleteObject(IntPtr hObject);
		[DllImport("gdi32.dll")]
		public static extern bool DeleteDC(IntPtr hdc);
	}

	/// <summary>
	/// mpr.dll の宣言（共有フォルダの接続）
	/// </summary>
	public static class Winnetwk
	{
		public const int RESOURCETYPE_DISK = 1;
		/// <summary>
		/// Makes the connection persistent by recording it in the user profile.
		/// </summary>
		public const int CONNECT_UPDATE_PROFILE = 1;
		/// <summary>
		/// WNet functions return this on success and an error code otherwise; ERROR_BAD_NET_NAME
		/// means the network name could not be found.
		/// </summary>
		public const int NO_ERROR = 0;
		public const int ERROR_BAD_NET_NAME = 67;

		/// <summary>
		/// Sequential Unicode layout, so the string fields marshal as wide-character pointers. The
		/// field order must match the Win32 structure.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct NETRESOURCE
		{
			public int dwScope;
			public int dwType;
			public int dwDisplayType;
			public int dwUsage;
			public string LocalName;
			public string RemoteName;
			public string Comment;
			public string Provider;
		}

		[DllImport("mpr.dll", CharSet = CharSet.Unicode)]
		public static extern int WNetAddConnection2(ref NETRESOURCE lpNetResource, string lpPassword, string lpUsername, int dwFlags);
		/// <summary>
		/// When fForce is true, the connection is cancelled even if files or jobs on it are still
		/// open.
		/// </summary>
		[DllImport("mpr.dll", CharSet = CharSet.Unicode)]
		public static extern int WNetCancelConnection2(string lpName, int dwFlags, bool fForce);
	}

	/// <summary>
	/// user32.dll の宣言（ウィンドウの前面表示とオーナー設定）
	/// </summary>
	public static class WinUser
	{
		public enum GWL
		{
			/// <summary>
			/// When used with SetWindowLongPtr, this index sets a top-level window's owner, not its
			/// child-window parent.
			/// </summary>
			GWL_HWNDPARENT = -8,
		}

		[DllImport("user32.dll")]
		public static extern IntPtr GetForegroundWindow();
		[DllImport("user32.dll")]
		public static extern bool SetForegroundWindow(IntPtr hWnd);
		[DllImport("user32.dll", EntryPoint = "GetWindowLong")]
		private static extern IntPtr GetWindowLong32(HandleRef hWnd, int nIndex);
		[DllImport("user32.dll", EntryPoint = "GetWindowLongPtr")]
		private static extern IntPtr GetWindowLongPtr64(HandleRef hWnd, int nIndex);
		[DllImport("user32.dll", EntryPoint = "SetWindowLong")]
		private static extern IntPtr SetWindowLong32(HandleRef hWnd, int nIndex, IntPtr dwNewLong);
		[DllImport("user32.dll", EntryPoint = "SetWindowLongPtr")]
		private static extern IntPtr SetWindowLongPtr64(HandleRef hWnd, int nIndex, IntPtr dwNewLong);

		public static IntPtr GetWindowLongPtr(HandleRef hWnd, int nIndex)
		{
			// IntPtr.Size is 8 only in a 64-bit process.
			return IntPtr.Size == 8 ? GetWindowLongPtr64(hWnd, nIndex) : GetWindowLong32(hWnd, nIndex);
		}

		public static IntPtr SetWindowLongPtr(HandleRef hWnd, int nIndex, IntPtr dwNewLong)
		{
			return IntPtr.Size == 8 ? SetWindowLongPtr64(hWnd, nIndex, dwNewLong) : SetWindowLong32(hWnd, nIndex, dwNewLong);
		}
	}
}
