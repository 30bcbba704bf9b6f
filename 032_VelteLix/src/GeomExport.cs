/*
 * Holds export settings as string getter and setter pairs, alongside a geometry object selection.
 */
namespace VelteLix
{
    public interface GeomExport : ModelEntity, PrimitiveModelEntity, SelectionContainer
    {
        string getCompat();
        void setCompat(string value);
        string getSTLFormat();
        void setSTLFormat(string value);
        string getLengthUnit();
        /// <summary>
        /// Units and versions are passed as plain strings.
        /// </summary>
        void setLengthUnit(string unit);
        string getAcisVersion();
        void setAcisVersion(string version);
        GeomObjectSelection selection();
    }
}
