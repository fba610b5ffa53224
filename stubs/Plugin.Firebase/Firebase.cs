// Stand-in for the Firebase namespace that the Android Firebase bindings bring along with
// Plugin.Firebase (not served here): MauiProgram.cs has `using Firebase;` and uses nothing from it
// outside Android, so the namespace only has to exist.
namespace Firebase;

internal static class NamespaceMarker
{
}
