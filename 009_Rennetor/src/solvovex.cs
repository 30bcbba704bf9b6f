using Rennetor;
using solvovex.Properties;
using System;
using System.IO;
namespace Rennetor
{
	public class RennetorMain
	{
		[System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
		private delegate int getNumberOfNUMANodes();

		[System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
		private delegate int isHyperThread();

		[System.Runtime.InteropServices.DllImport("kernel32", EntryPoint = "LoadLibrary")]
		public static extern System.IntPtr LoadLibrary(string dllName);

		[System.Runtime.InteropServices.DllImport("kernel32", EntryPoint = "GetProcAddress")]
		public static extern System.IntPtr GetProcAddress(System.IntPtr hModule, string functionName);

		[System.Runtime.InteropServices.DllImport("kernel32", EntryPoint = "FreeLibrary")]
		public static extern bool FreeLibrary(System.IntPtr hModule);

		[System.STAThread]
		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, Flags = System.Security.Permissions.SecurityPermissionFlag.ControlAppDomain)]
		private static void Main(string[] args)
		{
			Rennetor.RennetorMain.launchRennetor(args);
		}

		public static void launchRennetor(string[] args)
		{
			Rennetor.RennetorMain.SetEnvironment(args);
			Rennetor.RennetorMain.SetBrowserEmulationFeatureControlKey();
			string directoryName = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
			System.AppDomainSetup appDomainSetup = new System.AppDomainSetup();
			appDomainSetup.ConfigurationFile = directoryName + "\\CsAssembly.exe.config";
			string baseDirectory = System.AppDomain.CurrentDomain.BaseDirectory;
			System.IO.DirectoryInfo directoryInfo = new System.IO.DirectoryInfo(baseDirectory);
			appDomainSetup.ApplicationBase = directoryInfo.Parent.FullName;
			System.AppDomain appDomain = System.AppDomain.CreateDomain("AD RENNETOR", null, appDomainSetup);
			System.Environment.SetEnvironmentVariable("RENNETOR_APPCLIENT_MODE", "on");
			appDomain.ExecuteAssembly(baseDirectory + "\\CsAssembly.exe", args);
		}

		private static void SetBrowserEmulationFeatureControlKey()
		{
			string keyPath = "Software\\Microsoft\\Internet Explorer\\Main\\FeatureControl\\FEATURE_BROWSER_EMULATION";
			Microsoft.Win32.RegistryKey registryKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(keyPath, Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree);
			string fileName = System.IO.Path.GetFileName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
			try
			{
				registryKey.SetValue(fileName, 11000u, Microsoft.Win32.RegistryValueKind.DWord);
			}
			catch (System.Exception)
			{
			}
		}

		private static string GetSystemUtilLib()
		{
			string baseDirectory = System.AppDomain.CurrentDomain.BaseDirectory;
			System.IO.DirectoryInfo directoryInfo = new System.IO.DirectoryInfo(baseDirectory);
			string path = directoryInfo.FullName.Replace("\\bin\\", "\\lib\\");
			return System.IO.Path.Combine(path, "cssystemutil.dll");
		}

		private static bool IsHyperThread()
		{
			if (System.Environment.OSVersion.Version.Major <= 5)
			{
				return false;
			}
			string systemUtilLib = Rennetor.RennetorMain.GetSystemUtilLib();
			System.IntPtr module = Rennetor.RennetorMain.LoadLibrary(systemUtilLib);
			if (module == System.IntPtr.Zero)
			{
				return false;
			}
			System.IntPtr procAddress = Rennetor.RennetorMain.GetProcAddress(module, "isHyperThread");
			if (procAddress == System.IntPtr.Zero)
			{
				Rennetor.RennetorMain.FreeLibrary(module);
				return false;
			}
			Rennetor.RennetorMain.isHyperThread isHyperThread = (Rennetor.RennetorMain.isHyperThread)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(procAddress, typeof(Rennetor.RennetorMain.isHyperThread));
			int result = isHyperThread();
			Rennetor.RennetorMain.FreeLibrary(module);
			return result != 0;
		}

		private static int GetNumberOfNUMANodes()
		{
			if (System.Environment.OSVersion.Version.Major <= 5)
			{
				return 1;
			}
			string systemUtilLib = Rennetor.RennetorMain.GetSystemUtilLib();
			System.IntPtr module = Rennetor.RennetorMain.LoadLibrary(systemUtilLib);
			if (module == System.IntPtr.Zero)
			{
				return 1;
			}
			System.IntPtr procAddress = Rennetor.RennetorMain.GetProcAddress(module, "getNumberOfNUMANodes");
			if (procAddress == System.IntPtr.Zero)
			{
				Rennetor.RennetorMain.FreeLibrary(module);
				return 1;
			}
			Rennetor.RennetorMain.getNumberOfNUMANodes getNumberOfNUMANodes = (Rennetor.RennetorMain.getNumberOfNUMANodes)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(procAddress, typeof(Rennetor.RennetorMain.getNumberOfNUMANodes));
			int result = getNumberOfNUMANodes();
			Rennetor.RennetorMain.FreeLibrary(module);
			return System.Math.Max(result, 1);
		}

		private static string GetNpFromPreferences(string prefsDir)
		{
			bool active = false;
			string numberOfProcessors = null;
			try
			{
				System.IO.FileInfo fileInfo = new System.IO.FileInfo(prefsDir + "\\rennetor.prefs");
				if (fileInfo.Exists)
				{
					using (System.IO.StreamReader streamReader = new System.IO.StreamReader(fileInfo.FullName))
					{
						string line = null;
						while ((line = streamReader.ReadLine()) != null)
						{
							if (line.Contains("cluster.processor.numberofprocessorsactive"))
							{
								active = line.Split(new char[]
								{
									'='
								})[1].StartsWith("on");
							}
							else if (line.Contains("cluster.processor.numberofprocessors"))
							{
								numberOfProcessors = line.Split(new char[]
								{
									'='
								})[1];
							}
						}
					}
				}
			}
			catch (System.Exception)
			{
			}
			if (!active)
			{
				numberOfProcessors = null;
			}
			return numberOfProcessors;
		}

		public static void SetEnvironment(string[] args)
		{
			string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile);
			path = System.IO.Path.Combine(System.IO.Path.Combine(path, ".rennetor"), "v51");
			string numThreads = System.Environment.GetEnvironmentVariable("RENNETOR_NUM_THREADS");
			if (numThreads == null)
			{
				numThreads = System.Environment.GetEnvironmentVariable("OMP_NUM_THREADS");
			}
			string numaSets = null;
			string nnHost = null;
			string mpMode = null;
			string mpDebug = System.Environment.GetEnvironmentVariable("RENNETOR_MP_DEBUG");
			string mklDynamic = null;
			string numaFirst = System.Environment.GetEnvironmentVariable("RENNETOR_NUM_NUMAFIRST");
			string fakeCadDir = null;
			string fakeCadLogFile = null;
			for (int i = 0; i < args.Length; i++)
			{
				if (i < args.Length - 1 && "-np" == args[i])
				{
					numThreads = args[i + 1];
				}
				if (args[i].StartsWith("-Dcs.np="))
				{
					numThreads = args[i].Replace("-Dcs.np=", "");
				}
				if (i < args.Length - 1 && "-nnhost" == args[i])
				{
					nnHost = args[i + 1];
				}
				if (args[i].StartsWith("-Dcs.nnhost="))
				{
					nnHost = args[i].Replace("-Dcs.nnhost=", "");
				}
				if (i < args.Length - 1 && "-mpmode" == args[i])
				{
					mpMode = args[i + 1];
				}
				if (args[i].StartsWith("-Dcs.mpmode="))
				{
					mpMode = args[i].Replace("-Dcs.mpmode=", "");
				}
				if (i < args.Length - 1 && "-numasets" == args[i])
				{
					numaSets = args[i + 1];
				}
				if (args[i].StartsWith("-Dcs.numasets="))
				{
					numaSets = args[i].Replace("-Dcs.numasets=", "");
				}
				if (i < args.Length - 1 && "-mpdebug" == args[i])
				{
					mpDebug = args[i + 1];
				}
				if (args[i].StartsWith("-Dcs.mpdebug="))
				{
					mpDebug = args[i].Replace("-Dcs.mpdebug=", "");
				}
				if (i < args.Length - 1 && "-mkldynamic" == args[i])
				{
					mklDynamic = args[i + 1];
				}
				if (args[i].StartsWith("-Dcs.mkldynamic="))
				{
					mklDynamic = args[i].Replace("-Dcs.mkldynamic=", "");
				}
				if (i < args.Length - 1 && "-numafirst" == args[i])
				{
					numaFirst = args[i + 1];
				}
				if (args[i].StartsWith("-Dcs.numafirst="))
				{
					numaFirst = args[i].Replace("-Dcs.numafirst=", "");
				}
				if (i < args.Length - 1 && "-prefsdir" == args[i])
				{
					path = args[i + 1];
				}
				if (args[i].StartsWith("-Dcs.prefsdir="))
				{
					path = args[i].Replace("-Dcs.prefsdir=", "");
				}
				if (args[i].StartsWith("-Dcs.fakecaddir="))
				{
					fakeCadDir = args[i].Replace("-Dcs.fakecaddir=", "");
				}
				if (args[i].StartsWith("-Dcs.fakecadlogfile="))
				{
					fakeCadLogFile = args[i].Replace("-Dcs.fakecadlogfile=", "");
				}
			}
			if (numThreads == null)
			{
				numThreads = Rennetor.RennetorMain.GetNpFromPreferences(path);
			}
			if (numThreads != null && numThreads.Length > 0)
			{
				System.Environment.SetEnvironmentVariable("OMP_NUM_THREADS", numThreads);
			}
			else
			{
				string threads = System.Environment.GetEnvironmentVariable("RENNETOR_NUM_THREADS");
				if (threads != null && threads.Length != 0)
				{
					System.Environment.SetEnvironmentVariable("OMP_NUM_THREADS", threads);
				}
				threads = System.Environment.GetEnvironmentVariable("OMP_NUM_THREADS");
				if (threads == null || threads.Length == 0)
				{
					string ccpNodes = System.Environment.GetEnvironmentVariable("CCP_NODES");
					int processesPerHost = 1;
					if (ccpNodes != null)
					{
						string[] nodes = ccpNodes.Split(new char[]
						{
							' '
						});
						for (int j = 0; j < nodes.Length - 1; j++)
						{
							if (nodes[j] == System.Environment.MachineName)
							{
								processesPerHost = int.Parse(nodes[j + 1]);
								processesPerHost = System.Math.Max(1, processesPerHost);
							}
						}
					}
					else if (nnHost != null)
					{
						processesPerHost = int.Parse(nnHost);
						processesPerHost = System.Math.Max(1, processesPerHost);
					}
					int threadCount = System.Environment.ProcessorCount / processesPerHost;
					threadCount = (Rennetor.RennetorMain.IsHyperThread() ? (threadCount / 2) : threadCount);
					threadCount = ((threadCount > 1) ? threadCount : 1);
					threads = threadCount.ToString();
					System.Environment.SetEnvironmentVariable("OMP_NUM_THREADS", threads);
				}
				numThreads = threads;
			}
			int numaCount = 1;
			int firstNuma = -1;
			if (numaFirst != null)
			{
				firstNuma = int.Parse(numaFirst);
			}
			if (mpMode == null)
			{
				mpMode = System.Environment.GetEnvironmentVariable("RENNETOR_MP_MODE");
			}
			if (mpMode != null)
			{
				if (mpMode == "throughput")
				{
					if (System.Environment.GetEnvironmentVariable("KMP_LIBRARY") == null)
					{
						System.Environment.SetEnvironmentVariable("KMP_LIBRARY", "throughput");
					}
					if (System.Environment.GetEnvironmentVariable("KMP_BLOCKTIME") == null)
					{
						System.Environment.SetEnvironmentVariable("KMP_BLOCKTIME", "200");
					}
				}
				else if (mpMode == "turnaround")
				{
					if (System.Environment.GetEnvironmentVariable("KMP_LIBRARY") == null)
					{
						System.Environment.SetEnvironmentVariable("KMP_LIBRARY", "turnaround");
					}
					if (System.Environment.GetEnvironmentVariable("KMP_BLOCKTIME") == null)
					{
						System.Environment.SetEnvironmentVariable("KMP_BLOCKTIME", "200");
					}
				}
				else if (mpMode == "owner")
				{
					if (System.Environment.GetEnvironmentVariable("KMP_LIBRARY") == null)
					{
						System.Environment.SetEnvironmentVariable("KMP_LIBRARY", "turnaround");
					}
					if (System.Environment.GetEnvironmentVariable("KMP_BLOCKTIME") == null)
					{
						System.Environment.SetEnvironmentVariable("KMP_BLOCKTIME", "200");
					}
					numaCount = Rennetor.RennetorMain.GetNumberOfNUMANodes();
				}
			}
			else
			{
				if (System.Environment.GetEnvironmentVariable("KMP_LIBRARY") == null)
				{
					System.Environment.SetEnvironmentVariable("KMP_LIBRARY", "turnaround");
				}
				if (System.Environment.GetEnvironmentVariable("KMP_BLOCKTIME") == null)
				{
					System.Environment.SetEnvironmentVariable("KMP_BLOCKTIME", "200");
				}
			}
			if (numaSets != null)
			{
				numaCount = int.Parse(numaSets);
			}
			else
			{
				numaSets = System.Environment.GetEnvironmentVariable("RENNETOR_NUM_NUMA");
				if (numaSets != null)
				{
					numaCount = int.Parse(numaSets);
				}
			}
			string affinity = System.Environment.GetEnvironmentVariable("KMP_AFFINITY");
			if (affinity == null || "verbose" == affinity)
			{
				affinity = ((affinity == null) ? "" : (affinity + ","));
				if (numaCount > 1 || firstNuma >= 0)
				{
					firstNuma = ((firstNuma >= 0) ? firstNuma : 0);
					int totalThreads = int.Parse(numThreads);
					int threadsPerSet = 1 + (totalThreads - 1) / numaCount;
					if (threadsPerSet > 1)
					{
						int start = firstNuma * threadsPerSet;
						int end = start + totalThreads;
						affinity += "granularity=core,proclist=[";
						for (int set = firstNuma; set < numaCount + firstNuma; set++)
						{
							string list = "";
							for (int proc = start; proc < System.Math.Min(start + threadsPerSet, end); proc++)
							{
								list += System.Convert.ToString(proc);
								if (proc < System.Math.Min(start + threadsPerSet, end) - 1)
								{
									list += ",";
								}
							}
							string group = "{" + list + "}";
							list = "";
							for (int k = start; k < System.Math.Min(start + threadsPerSet, end); k++)
							{
								list += group;
								if (k < System.Math.Min(start + threadsPerSet, end) - 1)
								{
									list += ",";
								}
							}
							affinity += list;
							start += threadsPerSet;
						}
						affinity += "],explicit";
						System.Environment.SetEnvironmentVariable("KMP_AFFINITY", affinity);
					}
				}
			}
			if ("kmp" != mpDebug)
			{
				if (affinity.Length == 0)
				{
					System.Environment.SetEnvironmentVariable("KMP_AFFINITY", "nowarnings");
				}
				else if (!affinity.ToLowerInvariant().Contains("nowarnings"))
				{
					System.Environment.SetEnvironmentVariable("KMP_AFFINITY", "nowarnings," + affinity);
				}
				string kmpWarnings = System.Environment.GetEnvironmentVariable("KMP_WARNINGS");
				if (kmpWarnings == null)
				{
					System.Environment.SetEnvironmentVariable("KMP_WARNINGS", "0");
				}
			}
			else
			{
				if (affinity.Length == 0)
				{
					System.Environment.SetEnvironmentVariable("KMP_AFFINITY", "warnings");
				}
				else if (!affinity.ToLowerInvariant().Replace("nowarnings", "").Contains("warnings"))
				{
					System.Environment.SetEnvironmentVariable("KMP_AFFINITY", "warnings," + affinity);
				}
				string kmpWarnings = System.Environment.GetEnvironmentVariable("KMP_WARNINGS");
				if (kmpWarnings == null)
				{
					System.Environment.SetEnvironmentVariable("KMP_WARNINGS", "1");
				}
			}
			if (mklDynamic != null)
			{
				System.Environment.SetEnvironmentVariable("MKL_DYNAMIC", mklDynamic.ToUpperInvariant());
			}
			if (fakeCadDir != null)
			{
				System.Environment.SetEnvironmentVariable("CSFAKECADDIR", fakeCadDir);
			}
			if (fakeCadLogFile != null)
			{
				System.Environment.SetEnvironmentVariable("CSFAKECADLOGFILE", fakeCadLogFile);
			}
		}
	}
}
namespace solvovex.Properties
{
	[System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), System.Diagnostics.DebuggerNonUserCode]
	internal class Resources
	{
		private static System.Resources.ResourceManager resourceMan;

		private static System.Globalization.CultureInfo resourceCulture;

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (solvovex.Properties.Resources.resourceMan == null)
				{
					System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager("solvovex.Properties.Resources", typeof(solvovex.Properties.Resources).Assembly);
					solvovex.Properties.Resources.resourceMan = resourceManager;
				}
				return solvovex.Properties.Resources.resourceMan;
			}
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static System.Globalization.CultureInfo Culture
		{
			get
			{
				return solvovex.Properties.Resources.resourceCulture;
			}
			set
			{
				solvovex.Properties.Resources.resourceCulture = value;
			}
		}

		internal Resources()
		{
		}
	}
}
public struct Version
{
	private const string name = "5.1";

	private const string major = "0";

	private const string build = "234";

	public const string MajorVersion = "5.1.0";

	public const string FullVersion = "5.1.0.234";
}
