/// <summary>
/// Thin static wrappers forward each call to Llbridge, passing raw null-terminated byte strings
/// straight through and returning the native pointers unchanged. Calls whose Llbridge result is a
/// bool are turned into an int of 1 for success or 0 for failure. cw is the one helper that copies
/// a native byte string into a managed string.
/// </summary>
internal unsafe class Module1
{
    /// <summary>
    /// Reads bytes from inString up to the first zero byte, so the pointer must address a
    /// null-terminated buffer.
    /// </summary>
    internal static string cw(sbyte* inString)
    {
        return new string(inString);
    }

    internal static unsafe sbyte* getInterfaceName()
    {
        sbyte* returnValue = Llbridge.getInterfaceName();
        return returnValue;
    }

    /// <summary>
    /// names and values are arrays of string pointers, so each should hold nEquations entries.
    /// </summary>
    internal static unsafe int setEquations(int nEquations, sbyte** names, sbyte** values)
    {
        bool success = Llbridge.setEquations(nEquations, names, values);
        // Maps true to 1 and false to 0, so a failed call returns 0; openModel, saveModel, close
        // and quit use the same mapping.
        return success ? 1 : 0;
    }

    internal static unsafe sbyte* exportModel2(sbyte* assocFileName)
    {
        sbyte* returnValue = Llbridge.exportModel2(assocFileName);
        return returnValue;
    }

    internal static unsafe sbyte* exportModel3(sbyte* cadIdsFile, int needAllBodies)
    {
        sbyte* returnValue = Llbridge.exportModel3(cadIdsFile, needAllBodies);
        return returnValue;
    }

    internal static unsafe sbyte* getGeomUnit(int type)
    {
        sbyte* returnValue = Llbridge.getGeomUnit(type);
        return returnValue;
    }

    internal static unsafe sbyte* getLastError()
    {
        sbyte* returnValue = Llbridge.getLastError();
        return returnValue;
    }

    internal static unsafe sbyte* getLastErrorDetails()
    {
        sbyte* returnValue = Llbridge.getLastErrorDetails();
        return returnValue;
    }

    internal static unsafe sbyte* getLastWarnings()
    {
        sbyte* returnValue = Llbridge.getLastWarnings();
        return returnValue;
    }

    internal static unsafe int openModel(sbyte* model)
    {
        bool success = Llbridge.openModel(model);
        return success ? 1 : 0;
    }

    internal static unsafe int saveModel(sbyte* filename)
    {
        bool success = Llbridge.saveModel(filename);
        return success ? 1 : 0;
    }

    internal static int close()
    {
        bool success = Llbridge.close();
        return success ? 1 : 0;
    }

    internal static int quit()
    {
        bool success = Llbridge.quit();
        return success ? 1 : 0;
    }

    internal static void useCKL()
    {
        Llbridge.useCKL();
    }

    internal static void terminateLL()
    {
        Llbridge.terminateLL();
    }

    internal static unsafe int queryFeatureVersion(sbyte* featureName)
    {
        return Llbridge.queryFeatureVersion(featureName);
    }

    internal static unsafe sbyte* queryFeatureType(sbyte* featureName)
    {
        sbyte* returnValue = Llbridge.queryFeatureType(featureName);
        return returnValue;
    }

    /// <summary>
    /// warning is a pointer to a string pointer, which lets the callee hand a second string back
    /// through it alongside the returned one.
    /// </summary>
    internal static unsafe sbyte* getParameterInfo(sbyte* inNames, sbyte** warning)
    {
        sbyte* returnValue = Llbridge.getParameterInfo(inNames, warning);
        return returnValue;
    }

    internal static void setAssocFlags(int assocFlags)
    {
        Llbridge.setAssocFlags(assocFlags);
    }

    internal static void setObjectTypeFilter(int objectTypeFilterFlag)
    {
        Llbridge.setObjectTypeFilter(objectTypeFilterFlag);
    }
}
