// Part of the plain stand-in of the Android framework: stands in for Raygun4Net's RaygunClient; crash reporting is an outside service, so attaching does nothing.
namespace Mindscape.Raygun4Net
{
    public class RaygunClient
    {
        public RaygunClient(string apiKey)
        {
        }

        public static void Attach(string apiKey)
        {
        }
    }
}
