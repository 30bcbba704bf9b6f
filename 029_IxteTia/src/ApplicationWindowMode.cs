namespace IxteTia
{
    /// <summary>
    /// MULTIPLE: every desktop window is a window of its own.
    /// SINGLE: secondary desktops that share with the primary one are stacked in the primary window.
    /// </summary>
    public enum ApplicationWindowMode
    {
        MULTIPLE,
        SINGLE
    }
}
