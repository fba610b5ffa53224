namespace TcIoTCommunicator;

/// <summary>
/// Gives every entry's keyboard a "Done" return key. It changes the MAUI entry mapper, so it must
/// run before the app is built; entries created afterwards get it.
/// </summary>
public static class EntryHandler
{
    public static void AddDone()
    {
        Microsoft.Maui.Handlers.EntryHandler.Mapper.AppendToMapping("Done", (handler, view) =>
        {
            if (view is Entry entry)
                entry.ReturnType = ReturnType.Done;
        });
    }
}
