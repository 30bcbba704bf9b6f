/*
 * Pairs a selection accessor with load and save overloads that differ in how the file contents are
 * located.
 */
namespace VelteLix
{
    public interface Expr : ExpressionEntity, SelectionEntity, SelectionContainer, StudyContainer, ExpressionBase, ModelEntity, PrimitiveModelEntity
    {
        XDLocalSelection selection();
        void loadFile(string path);
        void loadFile(string path, char delim);
        void loadFile(string path, string sheet, string cell);
        void saveFile(string path);
        void saveFile(string path, char delim);
        /// <summary>
        /// Only this save overload takes header and overwrite flags.
        /// </summary>
        void saveFile(string path, string sheet, string cell, bool includeHeaders, bool overwrite);
    }
}
