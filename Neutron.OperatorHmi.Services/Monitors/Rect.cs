using System.Runtime.InteropServices;

namespace Neutron.OperatorHmi.Services.Monitors;

/// <summary>
/// A rectangle in screen pixels, laid out as the Windows RECT structure.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct Rect
{
    public int Left;
    public int Top;
    public int Right;
    public int Bottom;
}
