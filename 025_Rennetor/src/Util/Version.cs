using System;

namespace Rennetor.Util
{
public class Version
{
    /**
     * @brief Name of application, must not contain any spaces.
     */
    private static String name = "RENNETOR 5.1";
    private static String ext = "";

    /**
     * @brief Major part of version number.
     */	
    private static int major = 0;

    /**
     * @brief Minor part of version number; build number(only increase).
     */
    private static int build = 234;

    public static string GetVersionString()
    {
        return GetFullName() + ext;
    }

    public static string  GetFullName()
    {
        return name + "." + major + "." + build;
    }
}

}
