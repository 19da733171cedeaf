// Stand-ins for two outside packages that the files only name in using lines: an empty namespace
// each (a namespace from another assembly is seen through a type in it, so each holds one
// internal marker and nothing else).
namespace Facebook.Unity
{
    internal static class Marker { }
}

namespace Boomlagoon.JSON
{
    internal static class Marker { }
}
