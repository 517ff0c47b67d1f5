// Part of the plain stand-in of the Android framework: Java.Interop is only imported by the app, so it holds a placeholder.
namespace Java.Interop
{
    public static class JavaInteropPlaceholder
    {
    }
}
