namespace RENNETOR.LiveLink.Revit.GeometryHandling
{
    /// <summary>
    ///     Kinds of associativity mapping files written next to the exported SAT files.
    ///     The value is the mapping format version written in the file's header.
    /// </summary>
    public enum AssocFileType
    {
        CurtainGeometry = 2
    }
}
