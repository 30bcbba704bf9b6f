// The one window add-in (015) in the Inventor stand-in, beside the LiveLink add-in, as Inventor runs add-ins: on its
// own user interface thread. The session (add-ins loaded from their manifests, a part with a block, New clicked and
// the desktop started) is set up once for all tests; the desktop cannot run here, so the tests answer its commands
// and report its start as it would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Inventor;
using Rennetor.FendaTix.AddIn;
using Rennetor.FendaTix.AddIn.DesktopHostHandling;

/// <summary>Inventor's user interface thread: a message loop the host's part runs its actions on.</summary>
public sealed class InventorThread : IDisposable
{
    readonly ManualResetEvent ready = new ManualResetEvent(false);
    Control invoker;

    public InventorThread()
    {
        Thread thread = new Thread(() =>
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            invoker = new Control();
            invoker.CreateControl();
            ready.Set();
            System.Windows.Forms.Application.Run();
        });
        thread.SetApartmentState(ApartmentState.STA);
        thread.IsBackground = true;
        thread.Start();
        ready.WaitOne();
    }

    public T Run<T>(Func<T> action)
    {
        T result = default(T);
        Exception error = null;
        invoker.Invoke(new MethodInvoker(() =>
        {
            try { result = action(); }
            catch (Exception e) { error = e; }
        }));
        if (error != null) throw new InvalidOperationException("Failed on Inventor's thread", error);
        return result;
    }

    public void Run(Action action) { Run(() => { action(); return 0; }); }

    /// <summary>Waits (at most 20 seconds) while Inventor's thread goes on, until the condition holds there.</summary>
    public bool WaitFor(Func<bool> condition)
    {
        DateTime end = DateTime.Now.AddSeconds(20);
        while (!Run(condition))
        {
            if (DateTime.Now > end) return false;
            Thread.Sleep(20);
        }
        return true;
    }

    public void Dispose() { invoker.Invoke(new MethodInvoker(System.Windows.Forms.Application.ExitThread)); }
}

public sealed class OneWindowSession : IDisposable
{
    public readonly InventorThread Thread = new InventorThread();
    public readonly string Root = Path.GetDirectoryName(typeof(OneWindowSession).Assembly.Location);
    public readonly string Dir = Path.Combine(Path.GetTempPath(), "owtest_" + Guid.NewGuid().ToString("N"));
    public Inventor.Application Inventor;
    public ApplicationAddIn LiveLink, OneWindow;
    public PartDocument Part;
    public ICadEmbeddedDesktop Desktop;

    /// <summary>What the desktop was asked, in order.</summary>
    public readonly List<string> DesktopLog = new List<string>();

    public OneWindowSession()
    {
        // The installation the add-ins look for beside them
        Directory.CreateDirectory(Path.Combine(Root, "plugins"));
        Directory.CreateDirectory(Path.Combine(Root, "lib"));
        Directory.CreateDirectory(Dir);
        AnswerAsDesktop();

        Thread.Run(() =>
        {
            Inventor = new Inventor.Application();
            LiveLink = LoadAddIn(Inventor, "RennetorCadInterface.addin");
            OneWindow = LoadAddIn(Inventor, "RennetorInventorOneWindowAddIn.addin");
            Part = (PartDocument)Inventor.Documents.Add(DocumentTypeEnum.kPartDocumentObject);
            Part.ComponentDefinition.AddBlock("Solid1");
            Part.SaveAs(Path.Combine(Dir, "Block.ipt"), false);
            Click("new");
            // The desktop reports its start to the embedded desktop the launcher was handed
            Desktop = (ICadEmbeddedDesktop)typeof(RENNETOR.External.DesktopLauncher.Launcher)
                .GetField("m_CadEmbeddedDesktop", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Desktop.PostApplicationStartup();
        });
        Thread.WaitFor(() => Logged("transfer geometry").Count >= 2);
    }

    public void Dispose()
    {
        Thread.Run(() =>
        {
            OneWindow.Deactivate();
            LiveLink.Deactivate();
        });
        Thread.Dispose();
    }

    /// <summary>Loads an add-in as Inventor does from its manifest beside it.</summary>
    public ApplicationAddIn LoadAddIn(Inventor.Application inventor, string manifestName)
    {
        XElement manifest = XElement.Load(Path.Combine(Root, manifestName));
        Assembly assembly = Assembly.LoadFrom(Path.Combine(Root, (string)manifest.Element("Assembly")));
        string classId = ((string)manifest.Element("ClassId")).Trim('{', '}');
        Type serverType = assembly.GetTypes().First(t => t.GetCustomAttributes(typeof(GuidAttribute), false).Cast<GuidAttribute>()
            .Any(g => string.Equals(g.Value, classId, StringComparison.OrdinalIgnoreCase)));
        ApplicationAddIn addIn = inventor.ApplicationAddIns.Add((ApplicationAddInServer)Activator.CreateInstance(serverType),
            (string)manifest.Element("DisplayName"), (string)manifest.Element("ClientId"), assembly.Location);
        addIn.Activate();
        return addIn;
    }

    public void Click(string tag)
    {
        ((ButtonDefinition)Inventor.CommandManager.ControlDefinitions[tag + ":RENNETOR51"]).Execute();
    }

    public List<string> Logged(string prefix)
    {
        lock (DesktopLog) return DesktopLog.Where(line => line.StartsWith(prefix)).ToList();
    }

    void Log(string line)
    {
        lock (DesktopLog) DesktopLog.Add(line);
    }

    /// <summary>The desktop's command table, as the desktop sets it up: each command is recorded.</summary>
    void AnswerAsDesktop()
    {
        CsCommands.RunAction = action => Log("action " + action);
        CsCommands.TransferGeomCommand = (trigger, renderMode) => Log("transfer geometry");
        CsCommands.GetCsUnits = () => new[] { "m", "meter", "1" };
        CsCommands.SetSelectionCommand = (points, edges, boundaries, domains, select, clear) =>
            Log("select p[" + points.Trim() + "] e[" + edges.Trim() + "] b[" + boundaries.Trim() + "] d[" + domains.Trim() + "]");
        CsCommands.IsReadOnly = file => false;
        CsCommands.AddSaveDataCommand = (folder, files) => Log("store " + folder + " " + string.Join(";", files));
        CsCommands.SaveModelCommand = file => Log("save " + file);
        CsCommands.AcquireLock = file => true;
        CsCommands.OpenModelCommand = (file, password) => Log("open " + file + " " + password);
        CsCommands.GetModelStatus = file => true;
        CsCommands.SetDirty = dirty => Log("dirty " + dirty);
        // the model's geometry, finalized into a body file naming its two bodies
        CsCommands.ConvertFinalizedGeometry = finalized =>
        {
            string file = Path.Combine(Dir, "finalized.sab");
            System.IO.File.WriteAllLines(file, new[] { "Body: geom1_1", "Body: geom1_2" });
            return file;
        };
    }

    /// <summary>Acts on the modal dialog once it shows (within 10 seconds), as a user would.</summary>
    public static void WhenShown(Action<Form> user)
    {
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
        DateTime end = DateTime.Now.AddSeconds(10);
        timer.Tick += (s, e) =>
        {
            Form form = System.Windows.Forms.Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Visible);
            if (form != null || DateTime.Now > end) timer.Dispose();
            if (form != null) user(form);
        };
        timer.Start();
    }
}
