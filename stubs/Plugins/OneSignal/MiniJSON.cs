// Stand-in for the MiniJSON helper that ships with the OneSignal Unity SDK: the project only imports its namespace.
namespace OneSignalPush.MiniJSON
{
    public static class Json
    {
    }
}
