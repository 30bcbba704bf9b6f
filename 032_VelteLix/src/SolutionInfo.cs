/*
 * Declares a contract for solution numbering that offers only query and mapping methods, with no
 * setters. Callers read level counts, names, units and descriptions, then translate between
 * per-level index settings and outer/inner solution number pairs through mapToSolnum and the two
 * mapToLevel overloads. It declares no state of its own and takes its identity members from
 * ModelEntity and PrimitiveModelEntity.
 */
namespace VelteLix
{
    public interface SolutionInfo : ModelEntity, PrimitiveModelEntity
    {

        int getMaxLevels();

        string[] getPNamesOuter();

        bool isStructured();

        string[] getPUnitsOuter();

        int getLevels();

        string[] getLevelNames();

        string[] getSplitLevelNames();

        string[] getSplitLevelDescriptions();

        string getName(int level);

        string[] getSplitName(int level);

        string[] getSolDescriptions(int level, int[] levels, bool paramInclusion, bool indexInclusion);

        int[] getIndicies(int level, int[] levels);

        int[] getSolnum(int outersolnum, bool strict);

        int[] getOuterSolnum();

        double[][] getVals(int level, int[] levels);

        /// <summary>
        /// Input and output are jagged int arrays, so rows may differ in length and callers should
        /// read each row's own length.
        /// </summary>
        int[][] mapToSolnum(int[][] levelSetting, bool expandInput);

        int[][] mapToLevel(int[] outersolnum, int[] innersolnum, bool compressedOutput);

        int[] getISol(int outersolnum, int innersolnum);

        int getISol(int outersolnum, double t);

        int getMaxInner(int[] outersolnum);

        bool isValid();

        string getLevelDescription(int level);

        string getSol(int outersolnum);

        string[] getSplitLevelUnits();

        bool isValid(bool checkNative);

        int[][] mapToLevel(int[] outersolnum, int[] innersolnum, bool compressedOutput, bool checkNative);

        string[] getSplitUnit(int level);

        string getUnit(string name);

    }

}
