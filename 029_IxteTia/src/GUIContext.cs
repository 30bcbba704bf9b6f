namespace IxteTia
{
    /// <summary>
    /// The part of the desktop a context help request comes from; sent upper case to the server.
    /// </summary>
    public enum GUIContext
    {
        DESKTOPVIEW,
        MODELTREE,
        SETTINGS,
        PROPERTIES,
        RIBBON,
        COMPLETION,
        ADDPHYSICSVIEW,
        ADDSTUDYVIEW,
        NEWVIEW,
        APPLICATIONLIBRARY,
        APPLICATIONLIBRARYUPDATE,
        PARTLIBRARY,
        PARTLIBRARYUPDATE,
        MODELWIZARD,
        MATERIALBROWSER
    }
}
