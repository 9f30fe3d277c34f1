/*
 * Declares Win32 message, style and index constants, the structures native calls fill in, and
 * static P/Invoke entry points into user32 and kernel32. These cover combo box inspection, cursor
 * position, focus, message sending, window style reads and high-resolution timing. Callers pass a
 * struct by ref and read back the fields the call wrote.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
namespace EvbeTix
{

///<summary>
///Class for calling Win32 API functions.
///</summary>
internal class NativeMethods {

  // constants
  internal const int WM_COMMAND = 0x111;
  internal const int WM_HSCROLL = 0x114;
  internal const int WM_SETCURSOR = 0x020;
  internal const int WM_MOUSEMOVE = 0x200;
  internal const int WM_LBUTTONDOWN = 0x201;
  internal const int DC_BUTTONS = 0x1000;
  internal const int SS_TYPEMASK = 0x0000001F;
  internal const int CB_SHOWDROPDOWN = 0x14F;
  /// <summary>
  /// Combo box notification codes arrive in the high word of a WM_COMMAND wParam.
  /// </summary>
  internal const int CBN_DROPDOWN = 7;
  internal const int CBN_CLOSEUP = 8;
  internal const int SB_LEFT = 6;
  internal const int SB_RIGHT = 7;
  /// <summary>
  /// Index for GetWindowLong; masking its result with WS_EX_LAYERED tells whether the window is
  /// layered.
  /// </summary>
  internal const int GWL_EXSTYLE = -20;
  internal const int WS_EX_LAYERED = 0x00080000;

  // private constructor to prevent instantiation, because all members are static
  private NativeMethods () {}

  // structs
  internal struct COMBOBOXINFO
  {
    /// <summary>
    /// Must be set to the struct's marshalled size before calling GetComboBoxInfo, or the call
    /// fails.
    /// </summary>
    public int cbSize;
    public RECT rcItem;
    public RECT rcButton;
    public int stateButton;
    public IntPtr hWndCombo;
    public IntPtr hWndEdit;
    public IntPtr hWndList;
  }

  /// <summary>
  /// Field order matches the native RECT, and C# structs default to sequential layout, so
  /// reordering fields breaks marshalling.
  /// </summary>
  internal struct RECT
  {
    public int Left;
    public int Top;
    public int Right;
    public int Bottom;
  }

  internal struct POINT
  {
    public int X;
    public int Y;
  }

  // native function calls
  [DllImport ("user32", SetLastError=false, CharSet=CharSet.Auto, ExactSpelling=false,
    EntryPoint="GetComboBoxInfo")]
  [return: MarshalAs(UnmanagedType.U1)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern bool GetComboBoxInfo ( IntPtr hwndCombo, ref COMBOBOXINFO info );

  /// <summary>
  /// Returns nonzero on success; the point receives screen coordinates.
  /// </summary>
  [DllImport ("user32", CharSet=CharSet.Auto, SetLastError=false, ExactSpelling=true,
    EntryPoint="GetCursorPos")]
  [SuppressUnmanagedCodeSecurity]
  internal static extern int GetCursorPos ( ref POINT point );

  [DllImport ("user32", CharSet=CharSet.Auto, SetLastError=true, ExactSpelling=true,
    EntryPoint="SetFocus")]
  [SuppressUnmanagedCodeSecurity]
  internal static extern IntPtr SetFocus ( IntPtr hWnd );

  /// <summary>
  /// Binds the ANSI entry point by exact name; what the return value means depends on the message
  /// sent.
  /// </summary>
  [DllImport ("user32.dll", CharSet=CharSet.Ansi, SetLastError=true, ExactSpelling=true,
    EntryPoint="SendMessageA")]
  [SuppressUnmanagedCodeSecurity]
  internal static extern IntPtr SendMessage ( IntPtr hWnd, int msg, int wParam, IntPtr lParam );

  [DllImport ("user32.dll", CharSet=CharSet.Ansi, SetLastError=true, ExactSpelling=false,
    EntryPoint="GetWindowLong")]
  internal static extern int GetWindowLong ( IntPtr hWnd, int nIndex );

  /// <summary>
  /// Yields counts per second, and returns false when no high-resolution counter exists.
  /// </summary>
  [DllImport ("kernel32", SetLastError=false, CharSet=CharSet.Auto, ExactSpelling=false,
    EntryPoint="QueryPerformanceFrequency")]
  [return:MarshalAs(UnmanagedType.U1)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern bool QueryPerformanceFrequency (ref long performanceFrequency);

  /// <summary>
  /// Elapsed seconds are the counter difference divided by the frequency, e.g. 3,000,000 counts at
  /// 10,000,000 per second gives 0.3 s.
  /// </summary>
  [DllImport ("kernel32", CharSet=CharSet.Auto, SetLastError=false, ExactSpelling=false,
    EntryPoint="QueryPerformanceCounter")]
  [return:MarshalAs(UnmanagedType.U1)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern bool QueryPerformanceCounter (ref long performanceCounter);
}
}
