using System;
using VelteLix.Engine;

namespace VelteLix
{
    public class SolutionInfoImpl : ModelEntityImpl, SolutionInfo
    {
        internal SolutionInfoImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) { }
        public int getMaxLevels()
        {
            return ((int)APIEngine.RunMethod(this, "getMaxLevels", new object[0]));
        }
        public System.String[] getPNamesOuter()
        {
            return ((System.String[])APIEngine.RunMethod(this, "getPNamesOuter", new object[0]));
        }
        public bool isStructured()
        {
            return ((bool)APIEngine.RunMethod(this, "isStructured", new object[0]));
        }
        public System.String[] getPUnitsOuter()
        {
            return ((System.String[])APIEngine.RunMethod(this, "getPUnitsOuter", new object[0]));
        }
        public int getLevels()
        {
            return ((int)APIEngine.RunMethod(this, "getLevels", new object[0]));
        }
        public System.String[] getLevelNames()
        {
            return ((System.String[])APIEngine.RunMethod(this, "getLevelNames", new object[0]));
        }
        public System.String[] getSplitLevelNames()
        {
            return ((System.String[])APIEngine.RunMethod(this, "getSplitLevelNames", new object[0]));
        }
        public System.String[] getSplitLevelDescriptions()
        {
            return ((System.String[])APIEngine.RunMethod(this, "getSplitLevelDescriptions", new object[0]));
        }
        public System.String getName(int level)
        {
            return ((System.String)APIEngine.RunMethod(this, "getName", new object[]{5, level}));
        }
        public System.String[] getSplitName(int level)
        {
            return ((System.String[])APIEngine.RunMethod(this, "getSplitName", new object[]{5, level}));
        }
        public System.String[] getSolDescriptions(int level, int[] levels, bool paramInclusion, bool indexInclusion)
        {
            return ((System.String[])APIEngine.RunMethod(this, "getSolDescriptions", new object[]{5, level, 6, levels, 3, paramInclusion, 3, indexInclusion}));
        }
        public int[] getIndicies(int level, int[] levels)
        {
            return ((int[])APIEngine.RunMethod(this, "getIndicies", new object[]{5, level, 6, levels}));
        }
        public int[] getSolnum(int outersolnum, bool strict)
        {
            return ((int[])APIEngine.RunMethod(this, "getSolnum", new object[]{5, outersolnum, 3, strict}));
        }
        public int[] getOuterSolnum()
        {
            return ((int[])APIEngine.RunMethod(this, "getOuterSolnum", new object[0]));
        }
        public double[][] getVals(int level, int[] levels)
        {
            return ((double[][])APIEngine.RunMethod(this, "getVals", new object[]{5, level, 6, levels}));
        }
        public int[][] mapToSolnum(int[][] levelSetting, bool expandInput)
        {
            return ((int[][])APIEngine.RunMethod(this, "mapToSolnum", new object[]{7, levelSetting, 3, expandInput}));
        }
        public int[][] mapToLevel(int[] outersolnum, int[] innersolnum, bool compressedOutput)
        {
            return ((int[][])APIEngine.RunMethod(this, "mapToLevel", new object[]{6, outersolnum, 6, innersolnum, 3, compressedOutput}));
        }
        public int[] getISol(int outersolnum, int innersolnum)
        {
            return ((int[])APIEngine.RunMethod(this, "getISol", new object[]{5, outersolnum, 5, innersolnum}));
        }
        public int getISol(int outersolnum, double t)
        {
            return ((int)APIEngine.RunMethod(this, "getISol", new object[]{5, outersolnum, 12, t}));
        }
        public int getMaxInner(int[] outersolnum)
        {
            return ((int)APIEngine.RunMethod(this, "getMaxInner", new object[]{6, outersolnum}));
        }
        public bool isValid()
        {
            return ((bool)APIEngine.RunMethod(this, "isValid", new object[0]));
        }
        public System.String getLevelDescription(int level)
        {
            return ((System.String)APIEngine.RunMethod(this, "getLevelDescription", new object[]{5, level}));
        }
        public System.String getSol(int outersolnum)
        {
            return ((System.String)APIEngine.RunMethod(this, "getSol", new object[]{5, outersolnum}));
        }
        public System.String[] getSplitLevelUnits()
        {
            return ((System.String[])APIEngine.RunMethod(this, "getSplitLevelUnits", new object[0]));
        }
        public bool isValid(bool checkNative)
        {
            return ((bool)APIEngine.RunMethod(this, "isValid", new object[]{3, checkNative}));
        }
        public int[][] mapToLevel(int[] outersolnum, int[] innersolnum, bool compressedOutput, bool checkNative)
        {
            return ((int[][])APIEngine.RunMethod(this, "mapToLevel", new object[]{6, outersolnum, 6, innersolnum, 3, compressedOutput, 3, checkNative}));
        }
        public System.String[] getSplitUnit(int level)
        {
            return ((System.String[])APIEngine.RunMethod(this, "getSplitUnit", new object[]{5, level}));
        }
        public System.String getUnit(System.String name)
        {
            return ((System.String)APIEngine.RunMethod(this, "getUnit", new object[]{0, name}));
        }
    }
}
