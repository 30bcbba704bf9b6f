using System;

public struct Version
{
    /**
     * @brief Name of application, must not contain any spaces.
     */
    private const string name         = "5.1";

    /**
     * @brief Major part of version number.
     */	
	private const string major        = "0";
	            
	/**
	 * @brief Minor part of version number; build number(only increase).
	 */
	private const string build        = "234";
    

	// Full version including name, number and build.
	public const string MajorVersion = name + "." + major;
	public const string FullVersion  = name + "." + major + "." + build;    
} // struct Versioninformation
