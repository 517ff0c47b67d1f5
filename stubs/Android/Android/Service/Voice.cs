// Part of the plain stand-in of the Android framework: Android.Service.Voice is only imported by the app, so it holds a placeholder.
namespace Android.Service.Voice
{
    public static class VoicePlaceholder
    {
    }
}
