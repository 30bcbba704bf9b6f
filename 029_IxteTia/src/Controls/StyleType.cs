namespace IxteTia.Controls
{
    /// <summary>
    /// How a range of a styled text area is formatted: a tag, the content between tags, or a symbol.
    /// </summary>
    internal enum StyleType
    {
        Tag,
        Content,
        Symbol
    }
}
