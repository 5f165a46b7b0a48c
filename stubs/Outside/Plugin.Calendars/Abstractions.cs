// Stand-in for Plugin.Calendars (not served here): the parts only import the namespace, so it holds no API.
namespace Plugin.Calendars.Abstractions
{
    internal static class NamespaceHolder
    {
    }
}
