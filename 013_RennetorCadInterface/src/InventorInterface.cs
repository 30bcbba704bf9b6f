/*
 * Runs inside Inventor as an add-in and lets an external client do two jobs: export the active
 * part or assembly as per-body .sat and .txt files, and push parameter expressions back into the
 * model. Activate must run first, because it stores the application object and builds the
 * BidirectionalHandler that the parameter and warning methods go through. AnalyzeGeometry restores
 * saved associativity (a key context plus a GeomContextDataDictionary), hands off to AnalyzePart
 * or AnalyzeAssembly, and these feed each chosen body through the Add…CadAssoc… helpers into three
 * shared dictionaries. SaveGeometryToSatAndTxt writes those dictionaries out, and the caller gets
 * the file paths joined by '§'. Parameter updates run inside one Inventor transaction, which ends
 * or aborts according to the returned status. The static hidden-body set and bodycounter are
 * shared across calls.
 */
namespace Rennetor.CadInterface
{
  using System;
  using System.IO;
  using System.Text;
  using System.Windows.Forms;
  using System.Collections.Generic;
  using Inventor;
  using System.Text.RegularExpressions;
  using System.Globalization;
  using System.Linq;
  using System.Diagnostics;
  using System.Reflection;
  using System.Threading;
  using Rennetor.CadInterface.Associativity;
  using Rennetor.CadInterface.Selections;
  using Rennetor.CadInterface.CADParameters;
  using System.Runtime.InteropServices;
  using Attribute = System.Attribute;
  using Environment = System.Environment;
  
  /// <summary>
  /// Activate reads this GUID by reflection and wraps it in braces to make the add-in CLSID string
  /// that it passes to the BidirectionalHandler; AddInGuid reads the same attribute for any type.
  /// </summary>
  [Guid("112DF642-4CE5-4399-AA0C-669F90319602")]
  public class InventorInterface : ApplicationAddInServer, AutomationInterface, IParameterVersionHandler
  {
    /// <summary>
    /// Set in Activate and released and nulled in Deactivate; almost every other member
    /// dereferences it, so they only work between those two calls.
    /// </summary>
    Inventor.Application m_inventorApplication = null;
    /// <summary>
    /// Reset to 0 at the start of each AnalyzeGeometry; OutputBody takes the current value as the
    /// body number and then increments it when it gets no explicit label (-1).
    /// </summary>
    private int bodycounter;
    private List<byte[]> m_lstContextKeys = new List<byte[]>();
    private List<byte[]> m_lstRefIds = new List<byte[]>();
    private List<int> m_lstTransIds = new List<int>();
    private Dictionary<int, byte[]> m_dictRefIds = new Dictionary<int, byte[]>();
    private List<string> m_FileNames = new List<string>();
    /// <summary>
    /// Compared with ActiveEnvironment.InternalName; only while that environment is active does a
    /// non-null HiddenBodiesToTransfer replace the normal visibility rules for choosing bodies.
    /// </summary>
    private static String RennetorMultiphysicsAnalyzeEnvironmentInternalName = "RENNETOR Multiphysics:Environment";

    /// <summary>
    /// Built in Activate; the parameter-list methods delegate to it, and
    /// UpdateEquation/UpdateEquations store their warning text on it, so all of these fail with a
    /// NullReferenceException if Activate did not get as far as creating it.
    /// </summary>
    private BidirectionalHandler m_bidirectionalHandler = null;
    
    /// <summary>
    /// Filled in by RequestReciprocalAutomationConnection with another add-in's automation object,
    /// and cleared in Deactivate; ModelIsBeingExported calls into it late-bound.
    /// </summary>
    public object OneWindowAutomation { get; set; }

    public InventorInterface()
    {
    }

    /// <summary>
    /// Two independent steps run here: first, older copies of a companion add-in are turned off,
    /// with any failure only traced; then the CLSID string and the BidirectionalHandler are built.
    /// An exception in the second step is shown to the user, and m_bidirectionalHandler then stays
    /// null.
    /// </summary>
    public void Activate(Inventor.ApplicationAddInSite addInSiteObject, bool firstTime)
    {
      try
      {
        m_inventorApplication = addInSiteObject.Application;

        try
        {
          // Disable any older 5.0 versions of One Window for Inventor
          Version rennetorBuildVersion = new Version(Assembly.GetExecutingAssembly().GetName().Version.Major,
            Assembly.GetExecutingAssembly().GetName().Version.Minor,
            Assembly.GetExecutingAssembly().GetName().Version.Build);
        
          // Add-ins are picked by a display-name prefix, so every add-in whose name starts with
          // the literal is checked, not just one.
          foreach (ApplicationAddIn inventorAddin in m_inventorApplication.ApplicationAddIns)
          {
            if (inventorAddin.DisplayName.StartsWith("One Window for Inventor"))
            {
              // The other add-in's version comes from the file at its Location, cut to
              // major.minor.build so it compares like for like with rennetorBuildVersion.
              Version ovwBuildVersion = new Version(FileVersionInfo.GetVersionInfo(inventorAddin.Location).FileMajorPart,
                FileVersionInfo.GetVersionInfo(inventorAddin.Location).FileMinorPart,
                FileVersionInfo.GetVersionInfo(inventorAddin.Location).FileBuildPart);

              // The comparison is strict: for example 5.0.1 against 5.1.0 turns auto-load off,
              // while an equal or newer build keeps its setting.
              if (ovwBuildVersion < rennetorBuildVersion)
              {
                inventorAddin.LoadAutomatically = false;
              }
            }
          }
        }
        catch (Exception e)
        {
          // Only traced, so a bad add-in entry never stops the handler from being created below.
          Trace.WriteLine(e.ToString());
        }

        Attribute attraddin = Attribute.GetCustomAttribute(typeof(InventorInterface), typeof(GuidAttribute));
        string strAddInCLSID = "{" + ((GuidAttribute)attraddin).Value + "}"; ;


        // This instance is passed both as the automation interface and as the parameter version
        // handler, and the braced CLSID goes with it.
        this.m_bidirectionalHandler = new BidirectionalHandler(this.m_inventorApplication, this, strAddInCLSID, this);

        
      }
      catch (Exception e)
      {
        System.Windows.Forms.MessageBox.Show(e.ToString());
      }



    }

    public void Deactivate()
    {
      OneWindowAutomation = null;
      try
      {
        // Errors from closing the service host are swallowed so that the COM release below still
        // runs.
        if (this.m_bidirectionalHandler != null)
        {
          // close client connection
          m_bidirectionalHandler.CloseServiceHost();
        }
      }
      catch (Exception)
      {
      }

      // Releases the runtime-callable wrapper for the application and drops the field, so any
      // later call that uses m_inventorApplication throws a NullReferenceException.
      if (Marshal.IsComObject(m_inventorApplication)) Marshal.ReleaseComObject(m_inventorApplication);
      this.m_inventorApplication = null;

      // Forcing finalizers and a collection here lets other COM wrappers that are still
      // unreferenced be released while the add-in unloads.
      GC.WaitForPendingFinalizers();
      GC.Collect();
    }

    public void ExecuteCommand(int commandID)
    {
    }

    /// <summary>
    /// Each read builds a new AddinWrapper around this instance, so callers get different wrapper
    /// objects that share the same state.
    /// </summary>
    public object Automation
    {
      get
      {
        return new AddinWrapper(this);
      }
    }

    public void Execute(string param)
    {
    }

    /// <summary>Analyze geometry (construct it from scratch if needed).
    /// </summary>
    public Int64 AnalyzeGeometry(out string filenamestr, out int status, string strAssocFilename, int needAllBodies)
    {
      // Tells the linked automation object that an export is starting; the outer finally sends
      // false, even when the export throws.
      ModelIsBeingExported(true);
      try
      {
      filenamestr = "";
      Inventor._Document invdoc = m_inventorApplication.ActiveDocument;
      // With no open document, status 1 is returned and nothing is exported or saved.
      if (invdoc == null)
      {
        status = 1;
        return 0;
      }

      GeomContextDataDictionary geomAssocDictionary = new GeomContextDataDictionary();
      GeomContextDataDictionary cadAssocDictionary = new GeomContextDataDictionary();
      // When needAllBodies is 1, the associativity file is read only if it has content; any other
      // value always reads it, so a missing file then fails inside SerializeDeserialize or
      // FileInfo.
      if (needAllBodies != 1)
      {
        cadAssocDictionary = SerializeDeserialize.GetContextDataDictionary(strAssocFilename);
      }
      else
      {
        FileInfo fileInfo = new FileInfo(strAssocFilename);
        if (fileInfo.Length != 0)
        {
          cadAssocDictionary = SerializeDeserialize.GetContextDataDictionary(strAssocFilename);
        }
      }
      
      AssocGlobalMap geomAssocMap = new AssocGlobalMap();
      AssocAttribTranslator assocAttribTranslator = null;
      // The older AssocGlobalMap format is read from the same file only when the new dictionary
      // came back empty and not all bodies are needed; otherwise it is read whenever the file is
      // non-empty.
      if (needAllBodies != 1 && cadAssocDictionary.Count == 0)
      {
        geomAssocMap = AssocHelper.GetAssocMap(strAssocFilename);
      }
      else
      {
        FileInfo fileInfo = new FileInfo(strAssocFilename);
        if (fileInfo.Length != 0)
        {
          geomAssocMap = AssocHelper.GetAssocMap(strAssocFilename);
        }
      }
      // With no saved labels in either format, labels stored as attributes on the document are
      // tried; a highest label of 0 means there are none, and the translator is dropped so later
      // steps treat the model as new.
      if (geomAssocMap.nextBodyLabel == 0 && cadAssocDictionary.Count == 0)
      {
        assocAttribTranslator = AssocAttribTranslator.TryCreateAssocAttribTranslator(invdoc);
        if (assocAttribTranslator != null) {
          geomAssocMap.nextBodyLabel = assocAttribTranslator.GetHighestLabel();
          if (geomAssocMap.nextBodyLabel == 0) {
            assocAttribTranslator = null;
          }
        }
      }

      // Every body file is named from this base as base_N.txt and base_N.sat in the user's temp
      // folder, so files from an earlier export with the same numbers are overwritten.
      string filename = System.IO.Path.GetTempPath() + "rennetor_inventor";
      List<string> filenames = new List<string>();
      string strStatusBarText = m_inventorApplication.StatusBarText;
      Transaction oTrans = null;
      // Switching the thread to en-us makes every number written to the .txt files use '.' as the
      // decimal separator, whatever the user's locale; the finally block puts the old culture
      // back.
      CultureInfo previousCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
      System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("en-us");

      this.bodycounter = 0;
      try
      {
        invdoc.ReferenceKeyManager.CreateKeyContext();
        m_inventorApplication.StatusBarText = "Synchronizing with RENNETOR Multiphysics";
        // Blocking user interaction and opening an unidentified transaction keeps the document
        // from being edited while keys and bodies are read; both are undone in the finally block.
        m_inventorApplication.UserInterfaceManager.UserInteractionDisabled = true;
        oTrans = m_inventorApplication.TransactionManager._StartUnidentifiedTransaction();

        // The shared body numbering in CADAssocHelper restarts before each dispatch, so labels do
        // not carry over from a previous export.
        CADAssocHelper.ResetBodyNumberCounter();

        // Only part and assembly documents are analysed; for any other type nothing is written and
        // the returned path string is empty.
        switch (invdoc.DocumentType)
        {
          case DocumentTypeEnum.kAssemblyDocumentObject: // assembly
            status = AnalyzeAssembly(filename, filenames, invdoc, geomAssocMap, assocAttribTranslator, cadAssocDictionary, ref geomAssocDictionary);
            break;
          case DocumentTypeEnum.kPartDocumentObject: // part
            status = AnalyzePart(filename, filenames, invdoc, geomAssocMap, assocAttribTranslator, cadAssocDictionary, ref geomAssocDictionary);
            break;
        }
      }
      finally
      {
        // Runs even when the analysis throws: the transaction is ended and the associativity
        // dictionary is saved. The dictionary is the one AnalyzePart or AnalyzeAssembly may have
        // replaced through the ref parameter, or the empty new one if neither ran.
        if (oTrans != null)
        {
          oTrans.End();
        }
        SerializeDeserialize.SaveContextDataDictionary(strAssocFilename, geomAssocDictionary);
        m_inventorApplication.UserInterfaceManager.UserInteractionDisabled = false;
        m_inventorApplication.StatusBarText = strStatusBarText;
        System.Threading.Thread.CurrentThread.CurrentCulture = previousCulture;
      }

      // The client splits this string on '§'; for each body AnalyzePart/AnalyzeAssembly add paths
      // in the order they are written, for example "…_0.sat§…_0.txt".
      filenamestr = string.Join("§", filenames.ToArray());
      string cstemppath = "c:\\comsoltemp";
      // If the fixed directory exists, every exported file is also copied there, overwriting old
      // copies; a failed copy stops the remaining copies silently and does not change the result.
      if (Directory.Exists(cstemppath))
      {
        try
        {
          foreach (string oldname in filenames)
          {
            string newname = System.IO.Path.GetFileName(oldname);
            System.IO.File.Copy(oldname, Path.Combine(cstemppath, newname), true);
          }
        }
        catch (Exception)
        {
        }
      }

      // Success is reported as 0 here, no matter which status the analysis set.
      status = 0;
      return 0;
      }
      finally
      {
        ModelIsBeingExported(false);
      }
    }

    /// <summary>
    /// Each call makes its own key context and serializes it with the key, so every stored entity
    /// carries context bytes that GetObjectFromReferenceKey can load on its own later. On any
    /// exception refKey becomes null and false is returned.
    /// </summary>
    private bool GetReferenceKeyFromObject(Inventor.Document doc, Inventor.Face face, ref byte[] refKey, ref byte[] contextData)
    {
      try
      {
        int oContext = doc.ReferenceKeyManager.CreateKeyContext();
        face.GetReferenceKey(ref refKey, oContext);
        doc.ReferenceKeyManager.SaveContextToArray(oContext, ref contextData);
        return true;
      }
      catch (Exception)
      {
        refKey = null;
        return false;
      }
    }

    private bool GetReferenceKeyFromObject(Inventor.Document doc, Inventor.Edge edge, ref byte[] refKey, ref byte[] contextData)
    {
      try
      {
        int oContext = doc.ReferenceKeyManager.CreateKeyContext();
        edge.GetReferenceKey(ref refKey, oContext);
        doc.ReferenceKeyManager.SaveContextToArray(oContext, ref contextData);
        return true;
      }
      catch (Exception)
      {
        refKey = null;
        return false;
      }
    }

    /// <summary>
    /// Picks or restores a reference-key context, collects visible and hidden solid bodies and
    /// work-surface bodies from every unsuppressed leaf occurrence, writes them out, and then
    /// stores the key context in the dictionary for the next session. contextData is the dictionary
    /// key under which CADAssocHelper files the entities.
    /// </summary>
    private int AnalyzeAssembly(string filename, List<string> filenames, Inventor.Document doc, AssocGlobalMap assocGlobalMap, AssocAttribTranslator assocAttribTranslator, 
        GeomContextDataDictionary previouslySavedAssocDictionary,
        ref GeomContextDataDictionary cadAssocDictionary)
    {
      byte[] contextData = new byte[0];
      Inventor.AssemblyDocument assemblyDoc = doc as Inventor.AssemblyDocument;

      // If a full Update throws, a deferred RequestUpdate is used so that the export can still
      // continue with the current geometry.
      try
      {
        assemblyDoc.Update();
      }
      catch
      {
        assemblyDoc.RequestUpdate();
      }
      
      bool keepAssocBetweenSessions = true;

      int oContext = 0;
      bool isNewKeyContext = false;
      // A new context is made only when neither the old map nor the saved dictionary holds context
      // data. The one-byte array {1} then marks "entries stored under the placeholder key" instead
      // of real context bytes.
      if (assocGlobalMap == null ||
          assocGlobalMap.oContextData.GetLength(0) == 0)
      {
        if (previouslySavedAssocDictionary == null ||
            previouslySavedAssocDictionary.Count == 0)
        {
          oContext = doc.ReferenceKeyManager.CreateKeyContext();

          cadAssocDictionary.DocumentType = GeomContextDataDictionary.ASSEMBLYDOCUMENT;
          cadAssocDictionary.DocumentGuid = m_inventorApplication.ActiveDocument.InternalName;
          contextData = new byte[] { 1 }; 
          isNewKeyContext = true;
        }
      }
      if (!isNewKeyContext)
      {
        if (assocGlobalMap.oContextData.Length > 0)
        {
          // Context bytes from the old map format are loaded, and the same bytes become the
          // dictionary key, so new entries are grouped under that context.
          oContext = doc.ReferenceKeyManager.LoadContextFromArray(ref assocGlobalMap.oContextData);
          contextData = assocGlobalMap.oContextData;
        }
        else
        {
          byte[] KeyContextData = new byte[0];

          // Saved dictionaries come in two shapes: either the first key is itself the context
          // bytes (length other than 1), or the key is the {1} placeholder and the bytes live in
          // ContextData.
          if (previouslySavedAssocDictionary.Keys.Count > 0 &&
              previouslySavedAssocDictionary.Keys.First().Count() != 1)
          {
            contextData = previouslySavedAssocDictionary.Keys.First();
            KeyContextData = previouslySavedAssocDictionary.Keys.First();
          }
          else
          {
            KeyContextData = previouslySavedAssocDictionary.ContextData;
            contextData = new byte[] { 1 };
          }
          // A saved context is reused only for an assembly dictionary from this same document, or
          // from one with an empty DocumentGuid; otherwise a new context is made and the saved
          // dictionary is ignored for matching.
          if (previouslySavedAssocDictionary.DocumentType == GeomContextDataDictionary.ASSEMBLYDOCUMENT &&
              previouslySavedAssocDictionary.DocumentGuid == m_inventorApplication.ActiveDocument.InternalName)
          {
            oContext = doc.ReferenceKeyManager.LoadContextFromArray(ref KeyContextData);
          }
          else if (previouslySavedAssocDictionary.DocumentType == GeomContextDataDictionary.ASSEMBLYDOCUMENT &&
                previouslySavedAssocDictionary.DocumentGuid.Length == 0)
          {
            oContext = doc.ReferenceKeyManager.LoadContextFromArray(ref KeyContextData);
          }
          else
          {
            oContext = doc.ReferenceKeyManager.CreateKeyContext();
            previouslySavedAssocDictionary = null;
            contextData = new byte[] { 1 };
          }
        }
        // The output dictionary is always stamped with the current document's type and internal
        // name, which the document check above compares on the next export.
        cadAssocDictionary.DocumentType = GeomContextDataDictionary.ASSEMBLYDOCUMENT;
        cadAssocDictionary.DocumentGuid = m_inventorApplication.ActiveDocument.InternalName;
      }

      GeomComponentMap geomComponentMap = new GeomComponentMap(oContext);
      // AllLeafOccurrences flattens sub-assemblies, so bodies are collected only from parts at any
      // depth, each once per occurrence.
      ComponentOccurrencesEnumerator coe = assemblyDoc.ComponentDefinition.Occurrences.AllLeafOccurrences;

      Dictionary<object, Dictionary<int, List<int>>> surfaceBodyFaceEdgeGroupsDictionary = new Dictionary<object, Dictionary<int, List<int>>>();
      Dictionary<object, Dictionary<int, List<int>>> surfaceBodyFaceVertexGroupsDictionary = new Dictionary<object, Dictionary<int, List<int>>>();
      Dictionary<object, List<int>> nonManifoldEdges = new Dictionary<object, List<int>>();
      foreach (ComponentOccurrence co in coe)
      {
        SurfaceBodies sb = co.SurfaceBodies;
        int scount = sb.Count;
        if (!co.Suppressed)
        {
          // do also work surface bodies
          Inventor.Document oDoc = null;
          Inventor.PartDocument oPartDoc = null;
          Inventor.ComponentDefinition oCompDef = null;
          Inventor.WorkSurfaces worksurfaces = null;

          // If the occurrence's definition document cannot be read, oPartDoc stays null and only
          // its solid bodies below are considered.
          try
          {
            oDoc = co.Definition.Document;
            if (oDoc.DocumentType == Inventor.DocumentTypeEnum.kPartDocumentObject)
            {
              oPartDoc = oDoc as Inventor.PartDocument;
            }
          }
          catch (Exception) {}
          
          if (oPartDoc != null)
          {
            oCompDef = oPartDoc.ComponentDefinition;
          }

          if (oCompDef != null) {
            if (oCompDef is Inventor.PartComponentDefinition) {
               worksurfaces = (oCompDef as Inventor.PartComponentDefinition).WorkSurfaces;
            }
          }
          
          if (worksurfaces != null) {
            // Work-surface bodies belong to the part definition, so each one is put into assembly
            // space with CreateGeometryProxy before it is added. The original part-level body goes
            // along as originSurfaceBody for the hidden-body check.
            foreach (Inventor.WorkSurface worksurface in worksurfaces) {
              Inventor.SurfaceBodies wssb = worksurface.SurfaceBodies;
              foreach (Inventor.SurfaceBody body in wssb) {

                scount++;
                object oSurfBody = null;
                co.CreateGeometryProxy(body, out oSurfBody);
                Inventor.SurfaceBodyProxy oSurfaceBodyProxy = oSurfBody as Inventor.SurfaceBodyProxy;            

                AddAssemblyBodyToCadAssocHelper(surfaceBodyFaceEdgeGroupsDictionary, 
                    surfaceBodyFaceVertexGroupsDictionary, nonManifoldEdges, doc, 
                    assocGlobalMap, oContext, contextData, cadAssocDictionary, previouslySavedAssocDictionary, 
                    co, oSurfaceBodyProxy, keepAssocBetweenSessions, assocAttribTranslator, body);
              }
            }
          }

          if ( sb != null) {
            AddAssemblyBodiesToCadAssocHelper(surfaceBodyFaceEdgeGroupsDictionary, 
                surfaceBodyFaceVertexGroupsDictionary, nonManifoldEdges, doc,
                assocGlobalMap, oContext, contextData, cadAssocDictionary, previouslySavedAssocDictionary, 
                co, sb, keepAssocBetweenSessions, assocAttribTranslator);
          }
        }
      }
      // All bodies are added to the three dictionaries before anything is written, and files and
      // labels are produced in one pass here.
      SaveGeometryToSatAndTxt.OutputBodiesToFiles(surfaceBodyFaceEdgeGroupsDictionary, surfaceBodyFaceVertexGroupsDictionary, nonManifoldEdges, 
          cadAssocDictionary,
          previouslySavedAssocDictionary, doc, contextData, oContext, filename, filenames, keepAssocBetweenSessions);


      // The entries gathered under contextData are moved to a new dictionary keyed by the {1}
      // placeholder, and the serialized key context goes into ContextData. That is the second
      // saved shape read back in the branch above.
      if (cadAssocDictionary.Keys.Count > 0)
      {
        byte[] oGeomAssocContextData = new byte[0];

        doc.ReferenceKeyManager.SaveContextToArray(oContext, ref oGeomAssocContextData);

        cadAssocDictionary = new GeomContextDataDictionary(new byte[] { 1 }, cadAssocDictionary[contextData])
        {
          DocumentGuid = cadAssocDictionary.DocumentGuid,
          DocumentType = cadAssocDictionary.DocumentType,
          HiddenEntities = cadAssocDictionary.HiddenEntities,
          KeyContext = cadAssocDictionary.KeyContext,
          RevisionId = cadAssocDictionary.RevisionId,
          ContextData = oGeomAssocContextData
        };
      }
    	
      return 0;
    }

    /// <summary>
    /// Adds the part's solid bodies. In the hidden-transfer mode only bodies in
    /// HiddenBodiesToTransfer are added and visibility is ignored; otherwise every visible body is
    /// added. A hidden body is added only when the old map records no hidden entities, or the
    /// previous dictionary is marked as legacy.
    /// </summary>
    private void AddPartBodiesToCadAssocHandler(Dictionary<object, Dictionary<int, List<int>>> surfaceBodyFaceEdgeGroupsDictionary, 
        Dictionary<object, Dictionary<int, List<int>>> surfaceBodyFaceVertexGroupsDictionary, 
        Dictionary<object, List<int>> nonManifoldEdges, Inventor.Document doc, AssocGlobalMap assocGlobalMap,
        GeomContextDataDictionary previouslySavedAssocDictionary, int iSavedKeyContext,
        byte[] contextData, GeomContextDataDictionary cadAssocDictionary, 
        Inventor.SurfaceBodies sb, bool keepAssocBetweenSessions, AssocAttribTranslator assocAttribTranslator)
    {
      if (HiddenBodiesToTransfer != null && 
        m_inventorApplication.ActiveEnvironment.InternalName.Equals(RennetorMultiphysicsAnalyzeEnvironmentInternalName))
      {
        foreach (Inventor.SurfaceBody body in sb)
        {
          if (HiddenBodiesToTransfer.Contains(body))
          {
            CADAssocHelper.Add(surfaceBodyFaceEdgeGroupsDictionary, surfaceBodyFaceVertexGroupsDictionary, nonManifoldEdges,
                          cadAssocDictionary, previouslySavedAssocDictionary, contextData, iSavedKeyContext,
                          null, null, body, doc, keepAssocBetweenSessions, assocAttribTranslator, assocGlobalMap);
          }
        }
        return;
      }
      
      foreach (Inventor.SurfaceBody body in sb)
      {
        if (body.Visible)
        {
          CADAssocHelper.Add(surfaceBodyFaceEdgeGroupsDictionary, surfaceBodyFaceVertexGroupsDictionary, nonManifoldEdges,
            cadAssocDictionary, previouslySavedAssocDictionary, contextData, iSavedKeyContext,
            null, null, body, doc, keepAssocBetweenSessions, assocAttribTranslator, assocGlobalMap);
        }
        if (!body.Visible)
        {
          if (assocGlobalMap.HiddenEntities == null || 
              (previouslySavedAssocDictionary != null && 
              previouslySavedAssocDictionary.HiddenEntities.StartsWith("legacy")))
          {
            CADAssocHelper.Add(surfaceBodyFaceEdgeGroupsDictionary, surfaceBodyFaceVertexGroupsDictionary, nonManifoldEdges,
            cadAssocDictionary, previouslySavedAssocDictionary, contextData, iSavedKeyContext,
            null, null, body, doc, keepAssocBetweenSessions, assocAttribTranslator, assocGlobalMap);

            // Marking the output "legacy50" makes the next export, which reads this as the
            // previous dictionary, keep including hidden bodies.
            cadAssocDictionary.HiddenEntities = "legacy50"; 
          }
        }
      }
    }

    /// <summary>
    /// Single-body form of AddPartBodiesToCadAssocHandler, used for each work-surface body; it
    /// applies the same hidden-transfer, visibility and legacy rules.
    /// </summary>
    private void AddPartBodyToCadAssocHelper(
      Dictionary<object, Dictionary<int, List<int>>> surfaceBodyFaceEdgeGroupsDictionary, 
      Dictionary<object, Dictionary<int, List<int>>> surfaceBodyFaceVertexGroupsDictionary, 
      Dictionary<object, List<int>> nonManifoldEdges, Inventor.Document doc, AssocGlobalMap assocGlobalMap,
      GeomContextDataDictionary previouslySavedAssocDictionary, int iSavedKeyContext,
      byte[] contextData, GeomContextDataDictionary cadAssocDictionary,
      Inventor.SurfaceBody body, bool keepAssocBetweenSessions, AssocAttribTranslator assocAtribTranslator)
    {
      if (HiddenBodiesToTransfer != null &&
        m_inventorApplication.ActiveEnvironment.InternalName.Equals(RennetorMultiphysicsAnalyzeEnvironmentInternalName))
      {
        if (HiddenBodiesToTransfer.Contains(body))
        {
          CADAssocHelper.Add(surfaceBodyFaceEdgeGroupsDictionary, surfaceBodyFaceVertexGroupsDictionary, nonManifoldEdges,
              cadAssocDictionary, previouslySavedAssocDictionary, contextData, iSavedKeyContext,
              null, null, body, doc, keepAssocBetweenSessions, assocAtribTranslator, assocGlobalMap);
        }
        return;
      }
      if (body.Visible)
      {
        CADAssocHelper.Add(surfaceBodyFaceEdgeGroupsDictionary, surfaceBodyFaceVertexGroupsDictionary, nonManifoldEdges,
            cadAssocDictionary, previouslySavedAssocDictionary, contextData, iSavedKeyContext,
            null, null, body, doc, keepAssocBetweenSessions, assocAtribTranslator, assocGlobalMap);
      }
      if (!body.Visible)
      {
        if (assocGlobalMap.HiddenEntities == null || 
            (previouslySavedAssocDictionary != null && previouslySavedAssocDictionary.HiddenEntities.StartsWith(
            "legacy")))
        {
          CADAssocHelper.Add(surfaceBodyFaceEdgeGroupsDictionary, surfaceBodyFaceVertexGroupsDictionary, nonManifoldEdges,
            cadAssocDictionary, previouslySavedAssocDictionary, contextData, iSavedKeyContext, 
            null, null, body, doc, keepAssocBetweenSessions, assocAtribTranslator, assocGlobalMap);

          cadAssocDictionary.HiddenEntities = "legacy50";
        }
      }
    }

    /// <summary>
    /// Assembly form of the body filter: bodies are handled as proxies in the occurrence's context,
    /// and co goes to CADAssocHelper so entities are keyed in the assembly. The legacy test here
    /// reads cadAssocDictionary (the output being built), not the previous dictionary.
    /// </summary>
    private void AddAssemblyBodiesToCadAssocHelper(Dictionary<object, Dictionary<int, List<int>> >surfaceBodyFaceEdgeGroupsDictionary, 
      Dictionary<object, Dictionary<int, List<int>>> surfaceBodyFaceVertexGroupsDictionary, 
      Dictionary<object, List<int>> nonManifoldEdges, Inventor.Document doc, AssocGlobalMap assocGlobalMap,
      int iSavedKeyContext,
      byte[] contextData, GeomContextDataDictionary cadAssocDictionary, GeomContextDataDictionary previouslySavedAssocDictionary,
      Inventor.ComponentOccurrence co, Inventor.SurfaceBodies sb, bool keepAssocBetweenSessions, AssocAttribTranslator assocAtribTranslator)
    {
      if (HiddenBodiesToTransfer != null && 
        m_inventorApplication.ActiveEnvironment.InternalName.Equals(RennetorMultiphysicsAnalyzeEnvironmentInternalName))
      {
        foreach (Inventor.SurfaceBody body in sb)
        {
          // In hidden-transfer mode, a body that is not a SurfaceBodyProxy is passed on as null by
          // the cast.
          if (HiddenBodiesToTransfer != null && body != null && HiddenBodiesToTransfer.Contains(body))
          {
            CADAssocHelper.Add(surfaceBodyFaceEdgeGroupsDictionary, surfaceBodyFaceVertexGroupsDictionary, nonManifoldEdges,
                        cadAssocDictionary, previouslySavedAssocDictionary, contextData, iSavedKeyContext,
                        co, body as Inventor.SurfaceBodyProxy, null, doc, keepAssocBetweenSessions, assocAtribTranslator, assocGlobalMap);
          }
        }
        return;
      }

      foreach (Inventor.SurfaceBodyProxy oSurfBody in sb)
      {
        if (oSurfBody.Visible)
        {
          CADAssocHelper.Add(surfaceBodyFaceEdgeGroupsDictionary, surfaceBodyFaceVertexGroupsDictionary, nonManifoldEdges,
            cadAssocDictionary, previouslySavedAssocDictionary, contextData, iSavedKeyContext,
            co, oSurfBody, null, doc, keepAssocBetweenSessions, assocAtribTranslator, assocGlobalMap);
        }
        if (!oSurfBody.Visible)
        {
          if (assocGlobalMap.HiddenEntities == null || 
              cadAssocDictionary.HiddenEntities.StartsWith("legacy"))
          {
            CADAssocHelper.Add(surfaceBodyFaceEdgeGroupsDictionary, surfaceBodyFaceVertexGroupsDictionary, nonManifoldEdges,
              cadAssocDictionary, previouslySavedAssocDictionary, contextData, iSavedKeyContext,
              co, oSurfBody, null, doc, keepAssocBetweenSessions, assocAtribTranslator, assocGlobalMap);

            cadAssocDictionary.HiddenEntities = "legacy50";
          }
        }
      }
    }

    /// <summary>
    /// Single-body assembly form, used for proxied work-surface bodies. In hidden-transfer mode the
    /// set is tested against originSurfaceBody when the caller gives one, otherwise against the
    /// proxy itself.
    /// </summary>
    private void AddAssemblyBodyToCadAssocHelper(
      Dictionary<object, Dictionary<int, List<int>>> surfaceBodyFaceEdgeGroupsDictionary,
      Dictionary<object, Dictionary<int, List<int>>> surfaceBodyFaceVertexGroupsDictionary,
      Dictionary<object, List<int>> nonManifoldEdges, 
      Inventor.Document doc, AssocGlobalMap assocGlobalMap,
      int iSavedKeyContext, byte[] contextData, GeomContextDataDictionary cadAssocDictionary,
      GeomContextDataDictionary previouslySavedAssocDictionary,
      Inventor.ComponentOccurrence co, Inventor.SurfaceBodyProxy oSurfBody, bool keepAssocBetweenSessions, AssocAttribTranslator assocAttribTranslator,
      Inventor.SurfaceBody originSurfaceBody = null)
    {

      if (HiddenBodiesToTransfer != null &&
        m_inventorApplication.ActiveEnvironment.InternalName.Equals(RennetorMultiphysicsAnalyzeEnvironmentInternalName))
      {
        Inventor.SurfaceBody sb;
        if (originSurfaceBody != null)
        {
          sb = originSurfaceBody;
        }
        else
        {
          sb = oSurfBody as Inventor.SurfaceBody;
        }

        if (sb != null && HiddenBodiesToTransfer.Contains(sb))
        {
          CADAssocHelper.Add(surfaceBodyFaceEdgeGroupsDictionary, surfaceBodyFaceVertexGroupsDictionary, nonManifoldEdges,
                      cadAssocDictionary, previouslySavedAssocDictionary, contextData, iSavedKeyContext, co, oSurfBody, null,
                      doc, keepAssocBetweenSessions, assocAttribTranslator, assocGlobalMap);
        }

          return;
      }

      if (oSurfBody.Visible)
      {
        CADAssocHelper.Add(surfaceBodyFaceEdgeGroupsDictionary, surfaceBodyFaceVertexGroupsDictionary, nonManifoldEdges,
            cadAssocDictionary, previouslySavedAssocDictionary, contextData, iSavedKeyContext, co, oSurfBody, null, doc, keepAssocBetweenSessions, assocAttribTranslator, assocGlobalMap);
      }
      if (!oSurfBody.Visible)
      {
        if (assocGlobalMap.HiddenEntities == null || 
            cadAssocDictionary.HiddenEntities.StartsWith("legacy"))
        {
          CADAssocHelper.Add(surfaceBodyFaceEdgeGroupsDictionary, surfaceBodyFaceVertexGroupsDictionary, nonManifoldEdges,
              cadAssocDictionary, previouslySavedAssocDictionary, contextData, iSavedKeyContext, co, oSurfBody, null, doc, keepAssocBetweenSessions, assocAttribTranslator, assocGlobalMap);

          cadAssocDictionary.HiddenEntities = "legacy50";
        }
      }
    }

    /// <summary>
    /// Writes one body as a .txt description (header, instance transform, association lines,
    /// selection info) plus a .sat file, and adds both paths to filenames, .sat first. A body with
    /// no faces is skipped and uses no body number.
    /// </summary>
    private void OutputBody(string strInstances, string filename, List<string> filenames, Inventor.SurfaceBody body, string strBodyStr, int iBodyLabel, Inventor.Document doc, string bodyName)
    {
      if (body.Faces.Count == 0)
      {
        return;
      }


      int bodynr;
      // A caller-supplied label fixes the file number; -1 takes the next bodycounter value, for
      // example 0, then 1 on the next call.
      if (iBodyLabel != -1)
      {
        bodynr = iBodyLabel;
      }
      else
      {
        bodynr = this.bodycounter++;
      }
      string txtfilename = filename + "_" + bodynr + ".txt";
      string bodyfilename = filename + "_" + bodynr + ".sat";
      StreamWriter hfile = new StreamWriter(txtfilename);

      hfile.WriteLine("Version: 1");
      hfile.WriteLine("LengthUnit: cm");
      // With no instance text a default header is written: no transform and the instance id AAA
      // followed by the body number, for example AAA3.
      if (strInstances == "")
      {
        hfile.WriteLine("Transform: None");
        hfile.WriteLine("InstanceID: {0}{1}", "AAA", bodynr);
      }
      else
      {
        hfile.Write(strInstances);
      }

      StringBuilder strSelectionInfo = new StringBuilder();
      Inventor.Material oMaterial = null;
      Inventor.PartDocument oPartDoc = doc as Inventor.PartDocument;
      // For an assembly, the material comes from the unsuppressed leaf occurrence whose Name
      // equals bodyName; the loop does not stop at the first match, so the last matching
      // occurrence wins, and with no match no selection block is written.
      if (oPartDoc == null)
      {          
        Inventor.AssemblyDocument oAssyDoc = doc as Inventor.AssemblyDocument;

        Inventor.ComponentOccurrencesEnumerator oCompOccs = oAssyDoc.ComponentDefinition.Occurrences.AllLeafOccurrences;
        foreach (Inventor.ComponentOccurrence oComponent in oCompOccs)
        {
          if (!oComponent.Suppressed)
          {
            oPartDoc = oComponent.Definition.Document as Inventor.PartDocument;
            if (bodyName == oComponent.Name)
            {
              oMaterial = oPartDoc.ComponentDefinition.Material;
            }
          }
        }
      }
      else
      {
        oMaterial = oPartDoc.ComponentDefinition.Material;
      }
      if (oMaterial != null)
      {
        // The material's internal name is split around its first colon: for a name shaped like
        // 12:Steel, the id group is "12" and the name group is "Steel", which gives "SelectionId:
        // 12Steel" and "SelectionName: Steel".
        Match materialMatch = Regex.Match(oMaterial.InternalName, ":(.+)");
        string materialName = materialMatch.Groups[1].Value;
        strSelectionInfo.Append("SelectionId: ");
        Match materialId = Regex.Match(oMaterial.InternalName, "(\\d+):");
        strSelectionInfo.Append(materialId.Groups[1].Value.ToString());
        strSelectionInfo.Append(materialName);
        strSelectionInfo.Append(Environment.NewLine);
        strSelectionInfo.Append("SelectionName: ");
        strSelectionInfo.Append(materialName);
        strSelectionInfo.Append(Environment.NewLine);
        strSelectionInfo.Append("InstanceIDSel: ");
        strSelectionInfo.Append("AAA");
        // The selection instance id reuses the digits after AAA in the instance text, so it
        // matches the InstanceID written in the header.
        if (strInstances != "")
        {
          Match match = Regex.Match(strInstances, "AAA(\\d+)");
          strSelectionInfo.Append(match.Groups[1].Value.ToString());
        }
        else
        {
          strSelectionInfo.Append(bodynr); 
        }
        strSelectionInfo.Append(Environment.NewLine);
        // Solids are marked level 3 and surface bodies level 2.
        if (body.IsSolid)
        {
          strSelectionInfo.Append("SelectionLevel: 3");
        }
        else
        {
          strSelectionInfo.Append("SelectionLevel: 2");
        }
        strSelectionInfo.Append(Environment.NewLine);
        strSelectionInfo.Append("BodySel: ");
        Match assoc = Regex.Match(strBodyStr, "FaceId: (\\d+).*?EdgeId: (\\d+).*?VertexId: (\\d+)", RegexOptions.Singleline);
        // The body is identified by its smallest vertex id if any vertex ids are present,
        // otherwise by its smallest edge id, otherwise by its smallest face id. For example
        // VertexId: 7 and VertexId: 3 give "BodyMinVertex$3".
        if (Regex.Match(strBodyStr, "VertexId: (\\d+)").ToString() != "")
        {
          MatchCollection vertices = Regex.Matches(strBodyStr, "VertexId: (\\d+)");
          int minVertex = int.Parse(vertices[0].Groups[1].Value);
          for (int i = 1; i < vertices.Count; i++)
          {
              if (int.Parse(vertices[i].Groups[1].Value) < minVertex)
              {
                  minVertex = int.Parse(vertices[i].Groups[1].Value);
              }
          }
          strSelectionInfo.Append("BodyMinVertex");
          strSelectionInfo.Append("$");
          strSelectionInfo.Append(minVertex);
        }
        else if (Regex.Match(strBodyStr, "EdgeId: (\\d+)").ToString() != "")
        {
          MatchCollection edges = Regex.Matches(strBodyStr, "EdgeId: (\\d+)");
          int minEdge = int.Parse(edges[0].Groups[1].Value);
          for (int i = 1; i < edges.Count; i++)
          {
              if (int.Parse(edges[i].Groups[1].Value) < minEdge)
              {
                  minEdge = int.Parse(edges[i].Groups[1].Value);
              }
          }
          strSelectionInfo.Append("BodyMinEdge");
          strSelectionInfo.Append("$");
          strSelectionInfo.Append(minEdge);
        }
        else if (Regex.Match(strBodyStr, "FaceId: (\\d+)").ToString() != "")
        {
          MatchCollection faces = Regex.Matches(strBodyStr, "FaceId: (\\d+)");
          int minFace = int.Parse(faces[0].Groups[1].Value);
          for (int i = 1; i < faces.Count; i++)
          {
              if (int.Parse(faces[i].Groups[1].Value) < minFace)
              {
                  minFace = int.Parse(faces[i].Groups[1].Value);
              }
          }
          strSelectionInfo.Append("BodyMinFace");
          strSelectionInfo.Append("$");
          strSelectionInfo.Append(minFace);
        }

      }

      hfile.Write(strBodyStr);
      hfile.Write(strSelectionInfo.ToString());
      hfile.Close();

      // The solid representation of the body is what goes to the .sat file, written in the format
      // named in the call.
      Inventor.SurfaceBody oSolid = (Inventor.SurfaceBody)body.get_AlternateBody(Inventor.SurfaceBodyRepresentationEnum.kSolidRepresentation);
      oSolid.DataIO.WriteDataToFile("ACIS SAT with TransientKeys", bodyfilename);
      filenames.Add(bodyfilename);
      filenames.Add(txtfilename);
    }

    /// <summary>
    /// Part form of AnalyzeAssembly: the same choice of key context and the same final rewrap of
    /// the dictionary, but bodies come straight from the part definition with no occurrence, and
    /// the document type is PARTDOCUMENT.
    /// </summary>
    private int AnalyzePart(string filepath, List<string>filenames, Inventor.Document doc, AssocGlobalMap assocGlobalMap, 
        AssocAttribTranslator assocAttribTranslator,
        GeomContextDataDictionary previouslySavedAssocDictionary, ref GeomContextDataDictionary cadAssocDictionary)
    {
      byte[] contextData = new byte[0];
      Inventor.PartDocument oPartDoc = doc as Inventor.PartDocument;
      // Unlike the assembly path there is no fallback to RequestUpdate, so a failed update throws
      // out to AnalyzeGeometry.
      oPartDoc.Update();
      bool keepAssocBetweenSessions = true;

      int oContext = 0;
      bool isNewKeyContext = false;
      if (assocGlobalMap == null ||
          assocGlobalMap.oContextData.GetLength(0) == 0)
      {
        if (previouslySavedAssocDictionary == null ||
            previouslySavedAssocDictionary.Count == 0)
        {
          oContext = doc.ReferenceKeyManager.CreateKeyContext();

          cadAssocDictionary.DocumentType = GeomContextDataDictionary.PARTDOCUMENT;
          cadAssocDictionary.DocumentGuid = m_inventorApplication.ActiveDocument.InternalName;
          contextData = new byte[] { 1 };
          isNewKeyContext = true;
        }
      }
      if (!isNewKeyContext)
      {
        if (assocGlobalMap.oContextData.Length > 0)
        {
          oContext = doc.ReferenceKeyManager.LoadContextFromArray(ref assocGlobalMap.oContextData);
          contextData = assocGlobalMap.oContextData;
        }
        else
        {
          byte[] KeyContextData = new byte[0];

          if (previouslySavedAssocDictionary.Keys.Count > 0 &&
              previouslySavedAssocDictionary.Keys.First().Count() != 1)
          {
            contextData = previouslySavedAssocDictionary.Keys.First();
            KeyContextData = previouslySavedAssocDictionary.Keys.First();
          }
          else
          {
            KeyContextData = previouslySavedAssocDictionary.ContextData;
            contextData = new byte[] { 1 };
          }
          if (previouslySavedAssocDictionary.DocumentType == GeomContextDataDictionary.PARTDOCUMENT &&
              previouslySavedAssocDictionary.DocumentGuid == m_inventorApplication.ActiveDocument.InternalName)
          {
            oContext = doc.ReferenceKeyManager.LoadContextFromArray(ref KeyContextData);
          }
          else if (previouslySavedAssocDictionary.DocumentType == GeomContextDataDictionary.PARTDOCUMENT &&
                previouslySavedAssocDictionary.DocumentGuid.Length == 0)
          {
            oContext = doc.ReferenceKeyManager.LoadContextFromArray(ref KeyContextData);
          }
          else
          {
            oContext = doc.ReferenceKeyManager.CreateKeyContext();
            previouslySavedAssocDictionary = null;
            contextData = new byte[] { 1 };
          }
        }
        cadAssocDictionary.DocumentType = GeomContextDataDictionary.PARTDOCUMENT;
        cadAssocDictionary.DocumentGuid = m_inventorApplication.ActiveDocument.InternalName;
      }


      Inventor.ComponentDefinition oCompDef = oPartDoc.ComponentDefinition;
      Inventor.SurfaceBodies oSurfBodies = oCompDef.SurfaceBodies;

      Dictionary<object, Dictionary<int, List<int>>> surfaceBodyFaceEdgeGroupsDictionary = new Dictionary<object, Dictionary<int, List<int>>>();
      Dictionary<object, Dictionary<int, List<int>>> surfaceBodyFaceVertexGroupsDictionary = new Dictionary<object, Dictionary<int, List<int>>>();
      Dictionary<object, List<int>> nonManifoldEdges = new Dictionary<object, List<int>>();
      int iBodyCount = oSurfBodies.Count;
      Inventor.WorkSurfaces workSurfaces = null;
      // Work surfaces exist only on a PartComponentDefinition; their bodies are added one at a
      // time after the solid bodies.
      if (oCompDef is Inventor.PartComponentDefinition) {
        workSurfaces = (oCompDef as Inventor.PartComponentDefinition).WorkSurfaces;
        iBodyCount += workSurfaces.Count;
      }

      if (oSurfBodies != null)
      {
        AddPartBodiesToCadAssocHandler(surfaceBodyFaceEdgeGroupsDictionary, surfaceBodyFaceVertexGroupsDictionary, nonManifoldEdges, 
          doc, assocGlobalMap,
          previouslySavedAssocDictionary, oContext, contextData, cadAssocDictionary, oSurfBodies,
          keepAssocBetweenSessions, assocAttribTranslator);
      
      }
      if (workSurfaces != null) {
        foreach (Inventor.WorkSurface worksurface in workSurfaces) {
          // If a work surface throws, its remaining bodies are skipped, but the other work
          // surfaces are still processed.
          try {
            Inventor.SurfaceBodies wssb = worksurface.SurfaceBodies;
            foreach (Inventor.SurfaceBody body in wssb)
            {
              AddPartBodyToCadAssocHelper(surfaceBodyFaceEdgeGroupsDictionary, surfaceBodyFaceVertexGroupsDictionary, nonManifoldEdges, 
                  doc, assocGlobalMap, previouslySavedAssocDictionary, oContext, contextData, cadAssocDictionary, 
                  body, keepAssocBetweenSessions, assocAttribTranslator);
            }
            
          }catch(Exception) {
          }
        }
      }

      SaveGeometryToSatAndTxt.OutputBodiesToFiles(surfaceBodyFaceEdgeGroupsDictionary, surfaceBodyFaceVertexGroupsDictionary, nonManifoldEdges, 
          cadAssocDictionary, previouslySavedAssocDictionary, doc, contextData, oContext, filepath, filenames, keepAssocBetweenSessions);

      // Same rewrap as in AnalyzeAssembly: the entries move under the {1} key and the serialized
      // context goes into ContextData.
      if (cadAssocDictionary.Keys.Count > 0)
      {
        byte[] oGeomAssocContextData = new byte[0];
        doc.ReferenceKeyManager.SaveContextToArray(oContext, ref oGeomAssocContextData);
        
        cadAssocDictionary = new GeomContextDataDictionary(new byte[] { 1 }, cadAssocDictionary[contextData])
        {
          DocumentGuid = cadAssocDictionary.DocumentGuid,
          DocumentType = cadAssocDictionary.DocumentType,
          HiddenEntities = cadAssocDictionary.HiddenEntities,
          KeyContext = cadAssocDictionary.KeyContext,
          RevisionId = cadAssocDictionary.RevisionId,
          ContextData = oGeomAssocContextData
        };
      }
      
      return 0;
    }

    /// <summary>
    /// Returns a face-count line such as "Faces count: 4\r\n" and makes sure the body has the
    /// attribute set that UpdateAttrib manages. If reading the faces throws, the empty string is
    /// returned.
    /// </summary>
    private string BodyEntitiesToString(Inventor.SurfaceBody body)
    {
      string gstring = "";
      try
      {
        gstring +=  string.Format("Faces count: {0}\r\n", body.Faces.Count);

        Inventor.AttributeSets attset = body.AttributeSets;
        UpdateAttrib(attset);
      }
      catch (Exception)
      {
        // no face - no message to alert.
      }
      return gstring;
    }

    /// <summary>
    /// Formats an occurrence transform as "Transform: " followed by 16 comma-separated values, row
    /// by row. Translation is converted from Inventor's internal centimetres into the document's
    /// length unit, while the rotation entries and the bottom row are written unchanged.
    /// </summary>
    private string TransformToString(Inventor.Matrix transform)
    {
      StringBuilder transformString;
      if (transform == null)
      {
        transformString = new StringBuilder("Transform: None");
      }
      else
      {
        double[] matrix = new double[16];
        // GetMatrixData fills the 4x4 matrix in row order, so entry r*4+c is row r, column c, and
        // index r*4+3 is the translation of row r.
        transform.GetMatrixData(ref matrix);

        transformString = new StringBuilder("Transform: ");
        Inventor._Document doc = m_inventorApplication.ActiveDocument;
        Inventor.UnitsOfMeasure uom = doc.UnitsOfMeasure;
        Inventor.UnitsTypeEnum hlen = uom.LengthUnits;
        for (int r = 0; r < 3; r++)
        {
          for (int c = 0; c < 3; c++)
          {
            transformString.Append(matrix[r * 4 + c]);
            transformString.Append(",");
          }
          // For example, a translation of 2.54 (cm) in an inch document is written as 1.
          double val = uom.ConvertUnits(matrix[r * 4 + 3], "cm", hlen);
          transformString.Append(val);
          transformString.Append(",");
        }
        transformString.Append(matrix[12]);
        transformString.Append(",");
        transformString.Append(matrix[13]);
        transformString.Append(",");
        transformString.Append(matrix[14]);
        transformString.Append(",");
        transformString.Append(matrix[15]);
      }
      return transformString.ToString();
    }

    /// <summary>
    /// Creates the fixed-name attribute set on the entity if it does not exist yet; returns 1 on
    /// success and -1 if the attribute API throws.
    /// </summary>
    private int UpdateAttrib(Inventor.AttributeSets attsets)
    {
      try
      {
        if (attsets.NameIsUsed["RENNETOR"])
        {
          Inventor.AttributeSet attset = attsets["RENNETOR"];
        }
        else
        {
          attsets.Add("RENNETOR");
        }
      }
      catch (Exception)
      {
        return -1;
      }
      return 1;
    }

    /// <summary>
    /// Matches a body's stored face, edge and vertex keys to the current geometry in that order and
    /// joins the resulting "…Id:" lines; any exception is rethrown to the caller.
    /// </summary>
    private string UpdateAssocBody(GeomBodyMap geomBodyList, AssocBodyLabel BodyMap, AssocGlobalMap GlobalMap,
        Inventor.Document doc, AssocAttribTranslator assocAttribTranslator)
    {
      string gstring = "";
      try
      {
        gstring += UpdateAssocFace(geomBodyList, BodyMap, doc, assocAttribTranslator);
        gstring += UpdateAssocEdge(geomBodyList, BodyMap, doc, assocAttribTranslator);
        gstring += UpdateAssocVertex(geomBodyList, BodyMap, doc, assocAttribTranslator);
      }
      catch (Exception)
      {
        throw;
      }

      return gstring;
    }

    /// <summary>
    /// Rebinds every stored face key to the current model: matched entries take the face's current
    /// transient key, and entries whose binding fails are removed. Live faces that have no match
    /// then get new entries with fresh reference keys. Each line reads "FaceId: current,
    /// previous-or-attribute, current".
    /// </summary>
    private string UpdateAssocFace(GeomBodyMap geomBodyList, AssocBodyLabel BodyMap, 
        Inventor.Document doc, AssocAttribTranslator assocAttribTranslator)
    {
      string gstring = "";

      int iNumStored = 0;
      List<int> transKeyArray = new List<int>();
      foreach (AssocEntity faceMap in BodyMap.Faces)
      {
        int currentTransKey = -1;

        object Pointer = null;
        byte[] efHandle = new byte[0];
        // Stored ids are strings; StringToKey turns them back into key bytes, and they are bound
        // with the context bytes saved with that same entity.
        doc.ReferenceKeyManager.StringToKey(faceMap.GetPersistentId(), ref efHandle);
        object oObject = GetObjectFromReferenceKey(doc, efHandle, faceMap.oContextData, out Pointer);
        if (oObject != null)
        {
          Inventor.Face oFace = oObject as Inventor.Face;
          if (oFace != null)
          {
            iNumStored++;
            transKeyArray.Add(oFace.TransientKey);

            // The old transient key is kept only for the output line, for example "FaceId: 57, 41,
            // 57" when a face that was 41 is now 57.
            currentTransKey = faceMap.TransientKey;
            faceMap.TransientKey = oFace.TransientKey;

            faceMap.SetIsMatched(true);
            gstring += string.Format("{0}Id: {1}, {2}, {3}\r\n", "Face", faceMap.TransientKey, currentTransKey, faceMap.TransientKey);
          }
        }
        else // binding failed
        {
          faceMap.SetIsMatched(false);
        }
      }
      // Dropping entries whose binding failed before adding new ones keeps faces that were deleted
      // out of the saved map.
      BodyMap.Faces.RemoveUnMatched();
    
      // New faces are looked for only when there are more live faces than matched ones; a face is
      // new when its transient key is not among the matched keys.
      if (geomBodyList.faces.Count > iNumStored)
      {
        foreach (Inventor.Face oFace in geomBodyList.faces)
        {
          int oTransKey = oFace.TransientKey;
          if (transKeyArray.IndexOf(oTransKey) == -1)
          {
            int assocAttrib = -1;
            // Only when a translator exists is an attribute label looked for: first on the face,
            // then on the native face behind a proxy. The label (or -1) takes the middle field of
            // the output line.
            if (assocAttribTranslator != null) {
              assocAttrib = AssocAttribTranslator.GetAttrib(oFace.AttributeSets);
              if (assocAttrib == -1) {
                Inventor.FaceProxy oFaceProxy = oFace as Inventor.FaceProxy;
                if (oFaceProxy != null) {
                  assocAttrib = AssocAttribTranslator.GetAttrib(oFaceProxy.NativeObject.AttributeSets);
                }
              }
            }

            byte[] globalKey = new byte[0];
            byte[] contextData = new byte[0];
            // A face whose reference key cannot be made gets no entry and no line, and is matched
            // again on the next export.
            if (GetReferenceKeyFromObject(doc, oFace, ref globalKey, ref contextData))
            {
              string strGlobKey = doc.ReferenceKeyManager.KeyToString(ref globalKey);
              AssocEntity faceKeyStructure = new AssocEntity(contextData, strGlobKey, oFace.TransientKey);              
              
              BodyMap.Faces.Add(faceKeyStructure);

              gstring += string.Format("{0}Id: {1}, {2}, {3}\r\n", "Face", oFace.TransientKey, assocAttrib, oFace.TransientKey);
            }
            
          }
          
        }
      }
      return gstring;
    }

    /// <summary>
    /// Edge counterpart of UpdateAssocFace, with the same bind, prune, add-new sequence and output
    /// format, tagged "Edge".
    /// </summary>
    private string UpdateAssocEdge(GeomBodyMap geomBodyList, AssocBodyLabel BodyMap,
        Inventor.Document doc, AssocAttribTranslator assocAttribTranslator)
    {
      string gstring = "";
      int iNumStored = 0;
      List<int> transKeyArray = new List<int>();
      foreach (AssocEntity edgeMap in BodyMap.Edges)
      {
        int currentTransKey = -1;

        object Pointer = null;
        byte[] efHandle = new byte[0];
        doc.ReferenceKeyManager.StringToKey(edgeMap.GetPersistentId(), ref efHandle);
        object oObject = GetObjectFromReferenceKey(doc, efHandle, edgeMap.oContextData, out Pointer);
        if (oObject != null)
        {
          Inventor.Edge oEdge = oObject as Inventor.Edge;
          if (oEdge != null)
          { 
            iNumStored++;
            transKeyArray.Add(oEdge.TransientKey);

            currentTransKey = edgeMap.TransientKey;
            edgeMap.TransientKey = oEdge.TransientKey;

            edgeMap.SetIsMatched(true);
            gstring += string.Format("{0}Id: {1}, {2}, {3}\r\n", "Edge", edgeMap.TransientKey, currentTransKey, edgeMap.TransientKey);
          }
        }
        else // binding failed
        {
          edgeMap.SetIsMatched(false);
        }
      }
      BodyMap.Edges.RemoveUnMatched();

      if (geomBodyList.edges.Count > iNumStored)
      {
        foreach (Inventor.Edge oEdge in geomBodyList.edges)
        {
          int oTransKey = oEdge.TransientKey;
          if (transKeyArray.IndexOf(oTransKey) == -1)
          {
            int assocAttrib = -1;
            if (assocAttribTranslator != null)
            {
              assocAttrib = AssocAttribTranslator.GetAttrib(oEdge.AttributeSets);
              if (assocAttrib == -1) {
                Inventor.EdgeProxy oEdgeProxy = oEdge as Inventor.EdgeProxy;
                if (oEdgeProxy != null) {
                  assocAttrib = AssocAttribTranslator.GetAttrib(oEdgeProxy.NativeObject.AttributeSets);
                }
              }
            }

            byte[] globalKey = new byte[0];
            byte[] contextData = new byte[0];
            if (GetReferenceKeyFromObject(doc, oEdge, ref globalKey, ref contextData))
            {
              string strGlobKey = doc.ReferenceKeyManager.KeyToString(ref globalKey);
              AssocEntity edgeKeyStructure = new AssocEntity(contextData, strGlobKey, oEdge.TransientKey);

              BodyMap.Edges.Add(edgeKeyStructure);

              gstring += string.Format("{0}Id: {1}, {2}, {3}\r\n", "Edge", oEdge.TransientKey, assocAttrib, oEdge.TransientKey);
            }
            

          }
        }
      }
      return gstring;
    }

    /// <summary>
    /// Vertex counterpart of UpdateAssocFace, tagged "Vertex".
    /// </summary>
    private string UpdateAssocVertex(GeomBodyMap geomBodyList, AssocBodyLabel BodyMap,
        Inventor.Document doc, AssocAttribTranslator assocAttribTranslator)
    {
      string gstring = "";

      int iNumStored = 0;
      List<int> transKeyArray = new List<int>();
      foreach (AssocEntity vertexMap in BodyMap.Vertices)
      {
        int currentTransKey = -1;

        object Pointer = null;
        byte[] efHandle = new byte[0];
        doc.ReferenceKeyManager.StringToKey(vertexMap.GetPersistentId(), ref efHandle);
        object oObject = GetObjectFromReferenceKey(doc, efHandle, vertexMap.oContextData, out Pointer);
        if (oObject != null)
        {
          Inventor.Vertex oVertex = oObject as Inventor.Vertex;
          if (oVertex != null)
          {
            iNumStored++;
            transKeyArray.Add(oVertex.TransientKey);

            currentTransKey = vertexMap.TransientKey;
            vertexMap.TransientKey = oVertex.TransientKey;

            vertexMap.SetIsMatched(true);
            gstring += string.Format("{0}Id: {1}, {2}, {3}\r\n", "Vertex", vertexMap.TransientKey, currentTransKey, vertexMap.TransientKey);
          }
        }
        else // binding failed
        {
          vertexMap.SetIsMatched(false);
        }
      }
      BodyMap.Vertices.RemoveUnMatched();

      if (geomBodyList.vertices.Count > iNumStored)
      {
        foreach (Inventor.Vertex oVertex in geomBodyList.vertices)
        {
          int oTransKey = oVertex.TransientKey;
          if (transKeyArray.IndexOf(oTransKey) == -1)
          {
            int assocAttrib = -1;
            if (assocAttribTranslator != null) {
              assocAttrib = AssocAttribTranslator.GetAttrib(oVertex.AttributeSets);
              if (assocAttrib == -1) {
                Inventor.VertexProxy oVertexProxy = oVertex as Inventor.VertexProxy;
                if (oVertexProxy != null) {
                  assocAttrib = AssocAttribTranslator.GetAttrib(oVertexProxy.NativeObject.AttributeSets);
                }
              }
            }

            byte[] globalKey = new byte[0];
            byte[] contextData = new byte[0];
            if (GetReferenceKeyFromObject(doc, oVertex, ref globalKey, ref contextData))
            {
              string strGlobKey = doc.ReferenceKeyManager.KeyToString(ref globalKey);
              AssocEntity vertexKeyStructure = new AssocEntity(contextData, strGlobKey, oVertex.TransientKey);

              BodyMap.Vertices.Add(vertexKeyStructure);

              gstring += string.Format("{0}Id: {1}, {2}, {3}\r\n", "Vertex", oVertex.TransientKey, assocAttrib, oVertex.TransientKey);
            }
            
          }

        }
      }
      return gstring;
    }

    /// <summary>
    /// Vertex form of the per-entity key helper: one fresh context per key, with null and false
    /// returned on failure.
    /// </summary>
    private bool GetReferenceKeyFromObject(Inventor.Document doc, Inventor.Vertex vertex, ref byte[] refKey, ref byte[] contextData)
    {
      try
      {
        int oContext = doc.ReferenceKeyManager.CreateKeyContext();
        vertex.GetReferenceKey(ref refKey, oContext);
        doc.ReferenceKeyManager.SaveContextToArray(oContext, ref contextData);
        return true;
      }
      catch (Exception)
      {
        refKey = null;
        return false;
      }
    }

    /// <summary>
    /// Loads the saved context bytes and binds the key within that context; MatchType receives the
    /// kind of match Inventor reports. Any exception gives null for both the object and MatchType.
    /// </summary>
    private object GetObjectFromReferenceKey(Inventor.Document oDoc, byte[] refKey, byte[] contextData, out object MatchType)
    {
      try
      {
        int oContext = oDoc.ReferenceKeyManager.LoadContextFromArray(ref contextData);
        object ret = oDoc.ReferenceKeyManager.BindKeyToObject(ref refKey, oContext, out MatchType);
        // When a key binds to several objects, Inventor returns a collection; the first item
        // (these collections start at 1) is used.
        if (ret is Inventor.ObjectCollection)
        {
          return ((Inventor.ObjectCollection)ret)[1];
        }
        return ret;
      }
      catch (Exception)
      {
        MatchType = null;
        return null;
      }
    }

    /// <summary>
    /// name and value are parallel lists split on '§', so "d0§d1" with "5 mm§2 mm" updates d0 then
    /// d1 inside one transaction. A missing name ends with return 1 and status 3, and the other
    /// updates are still committed, because the finally block aborts only for rc 1 or status 1 left
    /// by the last update.
    /// </summary>
    public Int64 UpdateEquation(string name, string value, out int status)
    {
      Int64 rc = 0;
      status = 0;

      char[] delimit = ("§").ToCharArray();
      string[] strcollection = null;
      string[] valuecollection = null;
      strcollection = name.Split(delimit);
      valuecollection = value.Split(delimit);

      Transaction oTrans = null;
      
      try
      {
        oTrans = m_inventorApplication.TransactionManager._StartUnidentifiedTransaction();

        System.Text.StringBuilder errorMessageStrings = new System.Text.StringBuilder();
        bool notFoundParameterExists = false;
        for (int i = 0; i < strcollection.GetLength(0); i++)
        {
          rc = UpdateEquationSingle(strcollection[i], valuecollection[i], out status);
          // A name counts as missing only when the single update returns 0 with status 3; the
          // first one starts the message, and later ones are appended as ", name".
          if (rc == 0 && status == 3)
          {
            if (notFoundParameterExists == false)
            {
              errorMessageStrings.Append(string.Format("The_following_parameters_were_not_found_in_Inventor_X#{0}", strcollection[i]));
              notFoundParameterExists = true;
            }
            else
            {
              errorMessageStrings.Append(string.Format(", {0}", strcollection[i]));
            }
          }
        }
        // Always called, so an empty string clears warnings left by an earlier call.
        this.m_bidirectionalHandler.setLastWarnings(errorMessageStrings.ToString());
        if (notFoundParameterExists)
        {
          notFoundParameterExists = false;
          status = 3;
          return 1;
        }
      }
      finally
      {
        if (rc == 1 || status == 1)
        {
          oTrans.Abort();
          rc = 1;
        }
        else
        {
          if (oTrans != null)
          {
            oTrans.End();
          }            
        }
      }

      return rc;
    }

    #region Helper function
    /// <summary>
    /// Returns the text after the last backslash, or after the last forward slash if there is no
    /// backslash, for example "C:\\a\\B.ipt" gives "B.ipt"; a name with neither is returned as is.
    /// </summary>
    private string GetFileName(String fullPathFileName)
    {
      int lastBackSlash = fullPathFileName.LastIndexOf("\\");
      if (lastBackSlash != -1)
      {
        return fullPathFileName.Substring(lastBackSlash + 1);
      }
      else
      {
        lastBackSlash = fullPathFileName.LastIndexOf("/");

        if (lastBackSlash != -1)
        {
          return fullPathFileName.Substring(lastBackSlash + 1);
        }
      }

      return fullPathFileName;
    }
    #endregion

    /// <summary>
    /// A dotted name picks the target file: "d0.Part1.IPT" becomes parameter "d0" and file
    /// "Part1.ipt" (extension in lower case). Returns status 0 on success, status 3 when nothing
    /// matched, and status 1 when no document is open.
    /// </summary>
    public Int64 UpdateEquationSingle(string name, string value, out int status)
    {
      Inventor._Document invdoc = m_inventorApplication.ActiveDocument;
      if (invdoc == null)
      {
        status = 1;
        return 0;
      }

      string referenceFileName = "";
      string tempName = name;
      // Everything after the first dot is the file name, and only the part after the last dot is
      // lower-cased; with a single dot, as in "d0.ipt", the file part is just "ipt".
      int prefixIndex = name.IndexOf(".");
      int suffixIndex = name.LastIndexOf(".");
      if (prefixIndex != -1)
      {
        referenceFileName = name.Substring(prefixIndex + 1, suffixIndex - prefixIndex)
                          + name.Substring(suffixIndex + 1).ToLower();
        tempName = name.Substring(0, prefixIndex);
      }

      Inventor.Parameters parameters;
      switch (invdoc.DocumentType)
      {
        case Inventor.DocumentTypeEnum.kAssemblyDocumentObject:
          Inventor.AssemblyDocument assembly = (Inventor.AssemblyDocument)invdoc;
          parameters = assembly.ComponentDefinition.Parameters;
          bool updateParameterWithIdenticalPartIsSuccessed = false;
          long returnValue;
          // With no file part, or one that names the open assembly itself, the assembly's own
          // parameters are tried first.
          if (referenceFileName == "" || GetFileName(invdoc.FullFileName) == referenceFileName)
          {
            returnValue = UpdateParam(tempName, value, parameters, false, out status);
            if (status == 0)
            {
              updateParameterWithIdenticalPartIsSuccessed = true;
            }
          }
          // Otherwise the first referenced document whose normalized file name matches is tried. A
          // matching part or assembly ends the search, whether or not its update succeeds.
          if (!updateParameterWithIdenticalPartIsSuccessed)
          {
            foreach (Document document in assembly.AllReferencedDocuments)
            {
              string referencedDocumentName = GetFileName(document.FullFileName);
              suffixIndex = referencedDocumentName.LastIndexOf(".");
              // Only the extension is lower-cased before the case-sensitive comparison, so
              // "Part1.IPT" on disk matches "Part1.ipt", but differences in letter case within the
              // base name do not match.
              referencedDocumentName = referencedDocumentName.Substring(0, suffixIndex + 1)
                                 + referencedDocumentName.Substring(suffixIndex + 1).ToLower();

              if (document is Inventor.PartDocument)
              {
                if (String.Compare(referencedDocumentName, referenceFileName, false) != 0)
                {
                  continue;
                }
                parameters = ((Inventor.PartDocument)document).ComponentDefinition.Parameters;
                returnValue = UpdateParam(tempName, value, parameters, false, out status);
                if (status != 0)
                {
                  break;
                }
                updateParameterWithIdenticalPartIsSuccessed = true;
                break;
              }
              else if ((document is Inventor.AssemblyDocument) && (String.Compare(referencedDocumentName, referenceFileName, false) == 0))
              {
                parameters = ((Inventor.AssemblyDocument)document).ComponentDefinition.Parameters;
                returnValue = UpdateParam(tempName, value, parameters, false, out status);
                if (status != 0)
                {
                  break;
                }
                updateParameterWithIdenticalPartIsSuccessed = true;
                break;
              }
            }
          }
          // The assembly path reports a miss as return 1 with status 3, and success as 0 and 0.
          if (updateParameterWithIdenticalPartIsSuccessed == true)
          {
            status = 0;
            returnValue = 0;
          }
          else
          {
            status = 3;
            returnValue = 1;
          }

          return returnValue;
        case Inventor.DocumentTypeEnum.kPartDocumentObject:
          Inventor.PartDocument part = (Inventor.PartDocument)invdoc;
          parameters = part.ComponentDefinition.Parameters;
          // For a part document the whole name, dots included, is used as the parameter name.
          return UpdateParam(name, value, parameters, false, out status);
      }
      // Any other document type is treated as a success that changes nothing.
      status = 0;
      return 0;
    }

    /// <summary>
    /// Sets the user parameter with this name, or the model parameter if there is no user parameter
    /// and bUserOnly is false. Status 3 means the parameter was not found or Inventor rejected the
    /// expression; the return value is always 0.
    /// </summary>
    private static long UpdateParam(string name, string value, Inventor.Parameters param, bool bUserOnly, out int status)
    {
      Inventor.UserParameter prmUser = null;
      Inventor.ModelParameter prmModel = null;

      // The collection indexer throws for an unknown name, so that exception is the "not found"
      // signal.
      try
      {
        prmUser = param.UserParameters[name];
      }
      catch (Exception)
      {
        prmUser = null;
      }
      if (prmUser != null)
      {
          try
            {
              prmUser.Expression = value;
            }
            catch (Exception)
            {
              status = 3; // for invalid parameter
              return 0;
            }
      }
      else if (!bUserOnly)
      {
        try
        {
          prmModel = param.ModelParameters[name];
        }
        catch (Exception)
        {
          prmModel = null;
        }
        if (prmModel != null)
        {
          try
          {
              prmModel.Expression = value;
          }
          catch (Exception)
          {
            status = 3; // for invalid parameter
            return 0;
          }
        }
      }
      // Reached with both null only when no parameter was found, so status 3 here means "not
      // found" rather than "rejected".
      if (prmUser == null && prmModel == null)
      {
         status = 3; // for invalid parameter
         return 0;
       }
      status = 0;
      return 0;
    }

    /// <summary>
    /// Opens the file as a visible document; any failure gives status 1.
    /// </summary>
    public Int64 OpenModel(string modelname, int DocType, out int status)
    {
      try
      {
        m_inventorApplication.Documents.Open(modelname, true);
      }
      catch (Exception)
      {
        status = 1;
        return 0;
      }

      status = 0;
      return 0;
    }

    /// <summary>
    /// Saves the active document to filename: the same path saves in place, and a different path
    /// calls SaveAs with its copy flag set. A null or empty filename, or any failure, gives status
    /// 1.
    /// </summary>
    public Int64 SaveModel(string filename, out int status)
    {
      try
      {
        if (filename == null || filename.Length == 0)
        {
          throw new Exception("filename must not be empty");
        }
        Inventor._Document invdoc = m_inventorApplication.ActiveDocument;
        // Dialogs are suppressed while saving, and the caller's SilentOperation setting is
        // restored even if the save throws.
        bool state = m_inventorApplication.SilentOperation;
        m_inventorApplication.SilentOperation = true;
        try
        {
          if (filename.Equals(invdoc.FullFileName))
          {
            invdoc.Save();
          }
          else
          {
            invdoc.SaveAs(filename, true);
          }
        }
        finally
        {
          m_inventorApplication.SilentOperation = state;
        }
      }
      catch (Exception)
      {
        status = 1;
        return 0;
      }

      status = 0;
      return 0;
    }

    /// <summary>
    /// Closes the documents through CloseAll(false); any failure gives status 1.
    /// </summary>
    public Int64 Close(out int status)
    {
      try
      {
        m_inventorApplication.Documents.CloseAll(false);
      }
      catch (Exception)
      {
        status = 1;
        return 0;
      }

      status = 0;
      return 0;
    }

    /// <summary>
    /// Asks Inventor to quit; any failure gives status 1.
    /// </summary>
    public Int64 Quit(out int status)
    {
      try
      {
        m_inventorApplication.Quit();
      }
      catch (Exception)
      {
        status = 1;
        return 0;
      }

      status = 0;
      return 0;
    }

    /// <summary>
    /// type 1 returns the document's length unit and type 2 its angle unit as short strings such as
    /// "mm" or "deg"; any other type, or a failure, gives status 1. unit keeps its initial "in"
    /// unless a branch below overwrites it.
    /// </summary>
    public Int64 getGeomunit(int type, out string unit, out int status)
    {
      unit = "in";
      status = 0;
      Inventor._Document invdoc;
      Inventor.UnitsOfMeasure uom;
      Inventor.UnitsTypeEnum hlen;
      Inventor.UnitsTypeEnum gang;

      try
      {
        invdoc = m_inventorApplication.ActiveDocument;
        uom = invdoc.UnitsOfMeasure;
        switch (type)
        {
          case 1: // length
          	hlen = uom.LengthUnits;
          	Inventor.UnitsTypeEnum hlength = hlen;
          	switch (hlength)
          	{
          	  case Inventor.UnitsTypeEnum.kInchLengthUnits:
          	    unit = "in";
          	    break;
          	  case Inventor.UnitsTypeEnum.kFootLengthUnits:
          	    unit = "ft";
          	    break;
          	  case Inventor.UnitsTypeEnum.kCentimeterLengthUnits:
          	    unit = "cm";
          	    break;
          	  case Inventor.UnitsTypeEnum.kMillimeterLengthUnits:
          	    unit = "mm";
          	    break;
          	  case Inventor.UnitsTypeEnum.kMeterLengthUnits:
          	    unit = "m";
          	    break;
          	  case Inventor.UnitsTypeEnum.kMicronLengthUnits:
          	    unit = "um";
          	    break;
          	  case Inventor.UnitsTypeEnum.kYardLengthUnits:
          	    unit = "yd";
          	    break;
          	  case Inventor.UnitsTypeEnum.kMileLengthUnits:
          	    unit = "mi";
          	    break;
          	  // A length unit that is not in the table gets Inventor's own string for it.
          	  default:
          	  	unit = uom.GetStringFromType(hlen);
         			  break;
          	}
            break;
          case 2:
            gang = uom.AngleUnits;
            Inventor.UnitsTypeEnum gangle = gang;
          	switch (gangle)
          	{
          	  case Inventor.UnitsTypeEnum.kDegreeAngleUnits:
          	    unit = "deg";
          	    break;
          	  case Inventor.UnitsTypeEnum.kRadianAngleUnits:
          	    unit = "rad";
          	    break;
          	  default:
          	  	unit = uom.GetStringFromType(gang);
         			  break;
          	}
            break;
          default:
            status = 1;
            return 0;
        }
      }
      catch (Exception)
      {
        status = 1;
        return 0;
      }
      status = 0;
      return 0;
    }

    /// <summary>
    /// Dictionary form of UpdateEquation: all updates run in one transaction. A parameter that is
    /// not found gives return 1 with status 3 and a "…X#name, name" warning, but the updates that
    /// did succeed are still committed; only status 1 (no document) aborts.
    /// </summary>
    public Int64 UpdateEquations(Dictionary<string, string> eqDic, Dictionary<string, string> topLevelEqDic, bool onlyTopLevelParameters, out int status)
    {
      status = 0;
      long rc = 0;

      List<string> notUpdatedParameterKeys = new List<string>();

      Inventor.Transaction oTrans = null;
      try
      {
        oTrans = m_inventorApplication.TransactionManager._StartUnidentifiedTransaction();

        StringBuilder errorMessageStrings = new StringBuilder();
        bool notFoundParameterExists = false;

        // Every key that was not updated comes back in notUpdatedParameterKeys, whether it came
        // from the top-level or the per-document dictionary.
        rc = UpdateEquationSingle2(eqDic, topLevelEqDic, onlyTopLevelParameters, out notUpdatedParameterKeys, out status);
        if (notUpdatedParameterKeys.Count > 0)
        {
          notFoundParameterExists = true;

          bool firstElement = true;
          foreach (string eqKey in notUpdatedParameterKeys)
          {
            if (firstElement == true)
            {
              errorMessageStrings.Append(string.Format("The_following_parameters_were_not_found_in_Inventor_X#{0}", eqKey));
              firstElement = false;
            }
            else
            {
              errorMessageStrings.Append(string.Format(", {0}", eqKey));
            }
          }
          
        }
        this.m_bidirectionalHandler.setLastWarnings(errorMessageStrings.ToString());
        if (notFoundParameterExists)
        {
          notFoundParameterExists = false;
          status = 3;
          return 1;
        }
      }
      finally
      {
        // rc here is still the value from UpdateEquationSingle2, so the return of 1 after a miss
        // does not cause an abort.
        if (rc == 1 || status == 1)
        {
          oTrans.Abort();
          rc = 1;
        }
        else
        {
          if (oTrans != null)
          {
            oTrans.End();
          }
        }
      }

      return rc;
    }

    /// <summary>
    /// For an assembly, top-level names in topLevelEqDic are applied to the assembly. Names in
    /// eqDic shaped "param.docKey" are sent to the document whose key is the chain of display names
    /// without extension, for example "d3.Bolt@Sub@Top". Names that are updated are removed from
    /// the caller's dictionaries, and names left over come back in notFoundParameters with status
    /// 3.
    /// </summary>
    public Int64 UpdateEquationSingle2(Dictionary<string, string> eqDic, Dictionary<string, string> topLevelEqDic, bool onlyTopLevelParameters, out List<string> notFoundParameters, out int status)
    {
      Int64 rc = 0;
      status = 0;
      List<string> updatedParameterKeys = new List<string>();
      notFoundParameters = new List<string>();

      Inventor._Document invdoc = m_inventorApplication.ActiveDocument;
      if (invdoc == null)
      {
        status = 1;
        return 0;
      }

      Inventor.Parameters parameters;
      switch (invdoc.DocumentType)
      {
        case Inventor.DocumentTypeEnum.kAssemblyDocumentObject:
          Inventor.AssemblyDocument assembly = (Inventor.AssemblyDocument)invdoc;
          parameters = assembly.ComponentDefinition.Parameters;
          // With onlyTopLevelParameters set, eqDic is ignored and only the assembly's own
          // parameters are updated.
          if (onlyTopLevelParameters)
          {
            return UpdateParam(topLevelEqDic, parameters, out notFoundParameters, out status);
          }
          // This call fills notFoundParameters with the top-level misses; the misses from eqDic
          // are added to the same list further down.
          if (topLevelEqDic.Count != 0)
          {
            UpdateParam(topLevelEqDic, parameters, out notFoundParameters, out status);
          }

          // Keys map to documents: the top assembly is keyed by its bare name, for example "Top".
          Dictionary<string, Document> documentList = new Dictionary<string, Document>();
          documentList.Add(withoutSuffix(assembly.DisplayName), invdoc);

          string referencedDocumentName = "";
          Document referenceDoc = null;
          string referencedDocumentNonVersionName = "";
          string updatedReferencedDocumentKey = "";

          foreach (Document document in assembly.AllReferencedDocuments)
          {
            referencedDocumentName = withoutSuffix(document.DisplayName);
            // Only the first referencing document is followed at each level, so a part used in two
            // sub-assemblies gets one key through the first parent only: Bolt under Sub under Top
            // gives "Bolt@Sub@Top".
            referenceDoc = document.ReferencingDocuments[1];
            referencedDocumentNonVersionName = withoutSuffix(referenceDoc.DisplayName);
            updatedReferencedDocumentKey = referencedDocumentName + "@" + referencedDocumentNonVersionName;            
            while (referenceDoc.ReferencingDocuments.Count > 0)
            {
              referenceDoc = referenceDoc.ReferencingDocuments[1];
              updatedReferencedDocumentKey = updatedReferencedDocumentKey + "@" + withoutSuffix(referenceDoc.DisplayName);
            }
            
            // When two references produce the same key, the first one is kept.
            if (!documentList.ContainsKey(updatedReferencedDocumentKey))
            {
              documentList.Add(updatedReferencedDocumentKey, document);
            }
          }

          string parameterKeyWithoutFileName = "";
          string parameterName = "";
          foreach (string eqKey in eqDic.Keys)
          {
            parameterKeyWithoutFileName = "";
            // The parameter name is the text before the first dot and the document key is the
            // rest; a key with no dot addresses the top assembly.
            int indexPrefix = eqKey.IndexOf(".");
            if (indexPrefix != -1)
            {
              parameterKeyWithoutFileName = eqKey.Substring(indexPrefix+1);
              parameterName = eqKey.Substring(0, indexPrefix);
            }
            else
            {
              parameterName = eqKey;
            }
            
            if (parameterKeyWithoutFileName == "")
            {
              parameterKeyWithoutFileName = withoutSuffix(assembly.DisplayName);
            }
            if (documentList.ContainsKey(parameterKeyWithoutFileName))
            {
              Document doc = (Document)documentList[parameterKeyWithoutFileName];
              if (doc == null)
              {
                continue;
              }
              if (doc is Inventor.PartDocument)
              {
                parameters = ((Inventor.PartDocument)doc).ComponentDefinition.Parameters;
              }
              else
              {
                parameters = ((Inventor.AssemblyDocument)doc).ComponentDefinition.Parameters;
              }
              // The four-argument UpdateParam tries model parameters first, then user parameters.
              rc = UpdateParam(parameterName, eqDic[eqKey], parameters, out status);
              if (status == 0)
              {
                updatedParameterKeys.Add(eqKey);
              }
            }
          }
          // Updated keys are removed from the caller's eqDic, so after the call it holds only the
          // names that were not updated.
          if (updatedParameterKeys.Count > 0)
          {
            foreach (string updatedParameterKey in updatedParameterKeys)
            {
              eqDic.Remove(updatedParameterKey);
            }
          }
          if (eqDic.Count > 0)
          {
            notFoundParameters.AddRange(eqDic.Keys);
          }
          if (notFoundParameters.Count > 0)
          {
            status = 3;
          }
          
          return rc;
        case Inventor.DocumentTypeEnum.kPartDocumentObject:
          Inventor.PartDocument part = (Inventor.PartDocument)invdoc;
          parameters = part.ComponentDefinition.Parameters;

          // For a part, every name in eqDic is looked up in the part's own parameters, and the
          // dotted form is not split.
          return UpdateParam(eqDic, parameters, out notFoundParameters, out status);
        default:
          status = 0;
          return 0;
      }
    }

    /// <summary>
    /// Walks the model parameters, then the user parameters, setting every one whose exact name is
    /// a key in eqDic. Each applied key is removed from eqDic, so a key that was applied as a model
    /// parameter is not applied again as a user parameter. Keys left over are not found and give
    /// status 3. An expression Inventor rejects throws out of this method.
    /// </summary>
    private static long UpdateParam(Dictionary<string, string> eqDic, Inventor.Parameters param, out List<string> notFoundParameters, out int status)
    {
      status = 0;
      Int64 rc = 0;
      notFoundParameters = new List<string>();
      List<string> updatedParameterKeys = new List<string>();

      foreach (Inventor.ModelParameter prmModel in param.ModelParameters)
      {
        if (eqDic.ContainsKey(prmModel.Name))
        {
          prmModel.Expression = eqDic[prmModel.Name];
          updatedParameterKeys.Add(prmModel.Name);
        }
      }
      if (updatedParameterKeys.Count > 0)
      {
        foreach (string updatedParameterKey in updatedParameterKeys)
        {
          eqDic.Remove(updatedParameterKey);
        }

        updatedParameterKeys.Clear();
      }
      if (eqDic.Count > 0)
      {
        foreach (Inventor.UserParameter prmUser in param.UserParameters)
        {
          if (eqDic.ContainsKey(prmUser.Name))
          {
            prmUser.Expression = eqDic[prmUser.Name];
            updatedParameterKeys.Add(prmUser.Name);
          }
        }
        if (updatedParameterKeys.Count > 0)
        {
          foreach (string updatedParameterKey in updatedParameterKeys)
          {
            eqDic.Remove(updatedParameterKey);
          }
        }        
      }
      if (eqDic.Count > 0)
      {
        notFoundParameters.AddRange(eqDic.Keys);
        status = 3;
      }

      return rc;
    }

    /// <summary>
    /// Sets every model parameter named parameterName. notFoundParameter becomes true once one
    /// matches, and then user parameters are not searched. Otherwise status is set to 3 and is
    /// cleared back to 0 if a user parameter with that name is found and set.
    /// </summary>
    private static long UpdateParam(string parameterName, string parameterValue, Inventor.Parameters param, out int status)
    {
      status = 0;
      Int64 rc = 0;
      bool notFoundParameter = false;
      Inventor.UserParameter prmUser;
      Inventor.ModelParameter prmModel;

      foreach (Inventor.ModelParameter prmModeltmp in param.ModelParameters)
      {
        prmModel = (Inventor.ModelParameter)prmModeltmp;
        if (prmModel.Name == parameterName)
        {
          prmModel.Expression = parameterValue;
          notFoundParameter = true;
        }
      }
      if (notFoundParameter == false)
      {
        status = 3;
        foreach (Inventor.UserParameter prmUsertmp in param.UserParameters)
        {
          prmUser = (Inventor.UserParameter)prmUsertmp;
          if (prmUser.Name == parameterName)
          {
            prmUser.Expression = parameterValue;
            status = 0;
          }
        }
      }
      
      return rc;
    }

    /// <summary>
    /// Cuts from the last dot on, so "Bolt.ipt" gives "Bolt" and "a.b.iam" gives "a.b"; a name with
    /// no dot is returned unchanged.
    /// </summary>
    public string withoutSuffix(string docName)
    {
      int suffixIndex = docName.LastIndexOf(".");
      if (suffixIndex != -1)
      {
        return docName.Substring(0, suffixIndex);
      }
      return docName;
    }

    /// <summary>
    /// Replaces the static set that the body filters read; passing null brings back the normal
    /// visibility rules.
    /// </summary>
    public void SetHiddenBodiesToTransfer(HashSet<Inventor.SurfaceBody> surfaceBodies)
    {
      Trace.WriteLine("SetHiddenBodiesToTransfer(List<SurfaceBody> surfaceBodies)");
      HiddenBodiesToTransfer = surfaceBodies;
    }
        
    #region Selections

    /// <summary>
    /// Reads a static flag on SelectionUI; SelectionChangedReceived clears it once the client has
    /// handled the change.
    /// </summary>
    public bool IsSelectionsChanged()
    {
      return SelectionUI.m_IsSelectionsChanged;
    }

    public void SelectionChangedReceived()
    {
      SelectionUI.m_IsSelectionsChanged = false;
    }

    #endregion

    /// <summary>
    /// The client id is wrapped in braces and upper-cased to match Inventor's ClientId format. The
    /// first activated add-in that has that id and an automation object becomes
    /// OneWindowAutomation, and errors are swallowed.
    /// </summary>
    public void RequestReciprocalAutomationConnection(string clientId)
    {
      string solvoVexId = "{" + clientId.ToUpper() + "}";

      try
      {
        foreach (ApplicationAddIn inventorAddin in m_inventorApplication.ApplicationAddIns)
        {
          if (inventorAddin.ClientId.Equals(solvoVexId))
          {
            // Find an activated add-in with automation capability
            if ( inventorAddin.Activated && inventorAddin.Automation != null )
            {
              OneWindowAutomation = inventorAddin.Automation;
              break;
            }
          }
        }
      }
      catch (Exception)
      {
      }
    }
    
    /// <summary>
    /// Late-bound call, so any automation object that has a ModelIsBeingExportedByLiveLink(bool)
    /// method works; a missing method or any other error is ignored.
    /// </summary>
    private void ModelIsBeingExported(bool preExport)
    {
      if (OneWindowAutomation != null)
      {
        try
        {
          dynamic oneWindowAutomationMethods = OneWindowAutomation;
          oneWindowAutomationMethods.ModelIsBeingExportedByLiveLink(preExport);
        }
        catch (Exception)
        {
        }
      }
    }

    /// <summary>
    /// Returns the type's GUID in braces, or an empty string if the type has no GuidAttribute.
    /// </summary>
    private static string AddInGuid(System.Type t)
    {
      string inventorAddInGuid = "";
      try
      {
        object[] objs = t.GetCustomAttributes(typeof(GuidAttribute), false);
        GuidAttribute g = (GuidAttribute)objs[0];
        inventorAddInGuid = "{" + g.Value.ToString() + "}";
      }
      catch { }
      return inventorAddInGuid;
    }
    
    /// <summary>
    /// Passes the handler through to the BidirectionalHandler, so it needs Activate to have created
    /// one.
    /// </summary>
    public void SetActiveParameterListHandler(object activeParameterListHandler) {
      this.m_bidirectionalHandler.SetActiveParameterListHandler(activeParameterListHandler);
    }
    
    public object GetParameterListHandler()
    {
      return this.m_bidirectionalHandler.GetParameterListHandler();
    }
    
    /// <summary>
    /// Sets the parameter UI state for the given version flag; the second argument is always true
    /// here.
    /// </summary>
    public void InitializeParameterSelection(bool isHighestLiveLinkVerison)
    {
    	m_bidirectionalHandler.ParameterUi.SetState(isHighestLiveLinkVerison, true);
    }
    
    /// <summary>
    /// Static, so every instance in the process shares it; null (the default) means bodies are
    /// chosen by visibility.
    /// </summary>
    private static HashSet<Inventor.SurfaceBody> HiddenBodiesToTransfer = null;
  }


}
