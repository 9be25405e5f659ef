// Stands in for WPF's PresentationCore, which Mono does not ship: WinShell's ShellItem has
// BitmapSource fields, and its class loads only where this type is found.
[assembly: System.Reflection.AssemblyVersion("4.0.0.0")]

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource
    {
    }
}
