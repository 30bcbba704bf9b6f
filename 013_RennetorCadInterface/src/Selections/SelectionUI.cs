/*
 * Keeps an editable copy of one document's named selections and keeps it in step with a static
 * committed store and the Inventor file. ShowSelectionDialog must run first: it fixes the document
 * key, builds m_WorkingDictionary from documentDictionary or from the file's stored selections,
 * creates the dialog and highlight set, and starts an interaction whose OnSelect adds picked
 * entities. The dialog then calls the edit and filter methods, and each of them changes only the
 * working copy and redraws the lists through PopulateSelectionWindow.
 * CommitChangesToDocumentDictionary copies the working copy into documentDictionary, raises
 * m_IsSelectionsChanged and writes or clears the file's storage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Inventor;
using Rennetor.CadInterface.UserControls;

namespace Rennetor.CadInterface.Selections
{
    /// <summary>
    /// Does the work of the selections dialog: keeps a working copy of the active document's named selections,
    /// adds the entities the user picks in Inventor to the selection chosen in the dialog, and on Done commits the
    /// copy to the selections used by the geometry export and, when asked, to the Inventor file.
    /// </summary>
    public class SelectionUI
    {
        // Set when selections were committed; the one window add-in polls and clears it
        public static bool m_IsSelectionsChanged = false;

        // Committed selections per document name; the geometry export reads them
        public static DocumentDictionary documentDictionary = new DocumentDictionary();

        /// <summary>
        /// Static, so at most one live dialog exists across SelectionUI instances;
        /// ShowSelectionDialog brings an undisposed one forward instead of building a second.
        /// </summary>
        public static SelectionDialog m_SelectionDialog = null;
        /// <summary>
        /// Static but replaced by every constructor call, so the handler of the most recently built
        /// SelectionUI is the one in use.
        /// </summary>
        public static SelectionHandler m_SelectionHandler = null;

        private Inventor.Application m_InventorApplication;
        /// <summary>
        /// Null until ShowSelectionDialog; edits land here and reach documentDictionary only
        /// through CommitChangesToDocumentDictionary.
        /// </summary>
        private DocumentDictionary m_WorkingDictionary;
        /// <summary>
        /// Captured when the dialog opens; every later read and edit of the working copy uses this
        /// key.
        /// </summary>
        private string m_DocumentName;
        private InteractionEvents m_InteractionEvents;
        /// <summary>
        /// Created on the active document when the dialog opens, so it is null before that, which
        /// is why ClearHighlightSet checks it.
        /// </summary>
        private HighlightSet m_HighlightSet;

        public SelectionUI(Inventor.Application inventorApplication)
        {
            m_InventorApplication = inventorApplication;
            m_SelectionHandler = new SelectionHandler(inventorApplication);
        }

        public static DocumentDictionary DeserializeSelections(Stream stream)
        {
            return SerializeDeserializeSelections.GetDocumentDictionary(stream);
        }

        /// <summary>
        /// Opens the dialog on the active document's selections: the committed ones, else those saved in the
        /// Inventor file. The dialog stays open while the user picks entities.
        /// </summary>
        public void ShowSelectionDialog()
        {
            Document document = m_InventorApplication.ActiveDocument;
            if (document == null)
            {
                // Without an active document there is nothing to key selections on, so no dialog
                // opens.
                return;
            }
            if (m_SelectionDialog != null && !m_SelectionDialog.IsDisposed)
            {
                m_SelectionDialog.Activate();
                return;
            }

            m_DocumentName = Utils.GetDocumentName(m_InventorApplication);
            // A fresh working copy on every new dialog, so edits made in a dialog that was closed
            // without committing are dropped here.
            m_WorkingDictionary = new DocumentDictionary();
            if (documentDictionary.ContainsKey(m_DocumentName))
            {
                // Committed selections take precedence over those stored in the file.
                m_SelectionHandler.CopyDocumentDictionary(documentDictionary, m_WorkingDictionary, m_DocumentName);
            }
            else
            {
                // Null means the file gave no selections; the working copy then starts empty.
                DocumentDictionary loadedDictionary = Utils.RetrieveDocumentDictionaryFromFile(document);
                if (loadedDictionary != null)
                {
                    // Every document entry from the file is passed to the lookup with the active
                    // document's reference key manager, not only the entry of the active document.
                    foreach (string documentName in loadedDictionary.Keys)
                    {
                        Utils.GetSelectionObjectFromReferenceKey(loadedDictionary[documentName], document.ReferenceKeyManager);
                    }
                    m_SelectionHandler.AddLoadedSelectionsToActiveDocumentDictionary(m_WorkingDictionary, loadedDictionary, m_DocumentName);
                    // If the active document's loaded selections fail the integrity test, its
                    // whole entry is dropped, so the dialog opens empty rather than with part of
                    // the list.
                    if (m_WorkingDictionary.ContainsKey(m_DocumentName) && !m_SelectionHandler.TestIntegrityOfActiveDocumentSelections(m_WorkingDictionary, m_DocumentName))
                    {
                        m_WorkingDictionary.Remove(m_DocumentName);
                    }
                }
            }

            m_SelectionDialog = new SelectionDialog(this);
            if (m_WorkingDictionary.ContainsKey(m_DocumentName))
            {
                // Without an entry for the document the check boxes keep whatever the dialog set.
                m_SelectionDialog.GenerateMaterialSelectionsCheckBox.Checked = m_WorkingDictionary[m_DocumentName].GenerateMaterialSelections;
                m_SelectionDialog.SaveSelectionListCheckBox.Checked = m_WorkingDictionary[m_DocumentName].SaveSelectionListInInvFile;
            }
            // Null selects nothing, so the entity list starts empty.
            PopulateSelectionWindow(null);

            m_HighlightSet = document.CreateHighlightSet();
            m_InteractionEvents = m_InventorApplication.CommandManager.CreateInteractionEvents();
            m_InteractionEvents.SelectEvents.OnSelect += SelectEvents_OnSelect;
            // Must follow CreateInteractionEvents, since SetFilter does nothing while
            // m_InteractionEvents is null; the first picks then accept all six filter kinds.
            AllFilterSelections();
            m_InteractionEvents.Start();

            // Show rather than ShowDialog, so Inventor stays usable for picking while the dialog
            // is open.
            m_SelectionDialog.Show();
        }

        /// <summary>
        /// Reading this adds an empty entry for the document when none exists, so even a delete or
        /// a flag change on a new document creates one.
        /// </summary>
        private SelectionsDictionary CurrentSelections
        {
            get
            {
                if (!m_WorkingDictionary.ContainsKey(m_DocumentName))
                {
                    m_WorkingDictionary.Add(m_DocumentName, new SelectionsDictionary() { DocumentName = m_DocumentName });
                }
                return m_WorkingDictionary[m_DocumentName];
            }
        }

        /// <summary>
        /// Picked entities go to the selection chosen in the dialog, or to a new selection named as CreateNewSelectionName does.
        /// </summary>
        private void SelectEvents_OnSelect(ObjectsEnumerator justSelectedEntities, SelectionDeviceEnum selectionDevice, Inventor.Point modelPosition, Point2d viewPosition, Inventor.View view)
        {
            if (justSelectedEntities.Count == 0)
            {
                return;
            }
            string selectionName = (string)m_SelectionDialog.SelectionWindow.SelectedItem;
            if (selectionName == null)
            {
                // No selection chosen: a new one is made and selected by PopulateSelectionWindow,
                // so SelectedItem is read again. For example, with Selection1 and Selection3
                // present the picks go to Selection2.
                CreateNewSelectionName(CurrentSelections.Keys.ToList());
                selectionName = (string)m_SelectionDialog.SelectionWindow.SelectedItem;
            }
            Document document = m_InventorApplication.ActiveDocument;
            foreach (object entity in justSelectedEntities)
            {
                byte[] contextData;
                string documentGuid;
                // Reference key, context data and document guid are computed for each entity
                // before the duplicate check.
                byte[] entityId = Utils.GetSelectionObjectReferenceKey(entity, document.ReferenceKeyManager, out contextData, out documentGuid);
                // Entities arrive as plain objects of varied COM types, so Type is read by late
                // binding.
                ObjectTypeEnum entityType = (ObjectTypeEnum)entity.GetType().InvokeMember("Type", BindingFlags.GetProperty, null, entity, null);
                // == on object compares references, so an entity object already in the selection
                // is skipped and the rest of the batch is still added.
                if (CurrentSelections.ContainsKey(selectionName) && CurrentSelections[selectionName].Any(s => s.entity == entity))
                {
                    continue;
                }
                m_WorkingDictionary.Add(m_DocumentName, selectionName, new SelectionEntityObject(entityId, contextData)
                {
                    entity = entity,
                    DocumentGuid = documentGuid,
                    SelectionEntityType = Utils.GetEntityType(entityType, entity)
                });
            }
            // Redraws with the target selection chosen, so its new entities are listed and
            // highlighted.
            PopulateSelectionWindow(selectionName);
        }

        private void PopulateSelectionWindow(string selectedName)
        {
            ListBox selectionWindow = m_SelectionDialog.SelectionWindow;
            // The list is rebuilt from the working copy's keys each time instead of being edited
            // in place.
            selectionWindow.Items.Clear();
            if (m_WorkingDictionary.ContainsKey(m_DocumentName))
            {
                foreach (string selectionName in m_WorkingDictionary[m_DocumentName].Keys)
                {
                    selectionWindow.Items.Add(selectionName);
                }
            }
            if (selectedName != null && selectionWindow.Items.Contains(selectedName))
            {
                selectionWindow.SelectedItem = selectedName;
                // The selection list is passed as sender so PopulateEntityWindow reads the item
                // that was just set.
                PopulateEntityWindow(selectionWindow, "", null);
            }
            else
            {
                m_SelectionDialog.EntityWindow.Items.Clear();
            }
        }

        /// <summary>
        /// Lists the entities of the first selection chosen in the list box passed as sender and highlights them.
        /// </summary>
        public void PopulateEntityWindow(object sender, string entityName, object entity)
        {
            ListBox entityWindow = m_SelectionDialog.EntityWindow;
            entityWindow.Items.Clear();
            // List and highlight are cleared before the checks, so an unknown selection leaves
            // both empty.
            ClearHighlightSet();
            string selectionName = (string)((ListBox)sender).SelectedItem;
            if (selectionName == null || !CurrentSelections.ContainsKey(selectionName))
            {
                return;
            }
            foreach (SelectionEntityObject selectionEntityObject in CurrentSelections[selectionName])
            {
                entityWindow.Items.Add(EntityName(selectionEntityObject));
                // Entries without a live entity are still listed, under an empty name from
                // EntityName, but cannot be highlighted.
                if (selectionEntityObject.entity != null)
                {
                    m_HighlightSet.AddItem(selectionEntityObject.entity);
                }
            }
        }

        // Face 12, Edge 30, Vertex 7 by transient key; bodies, occurrences and features by name
        private static string EntityName(SelectionEntityObject selectionEntityObject)
        {
            object entity = selectionEntityObject.entity;
            if (entity == null)
            {
                return "";
            }
            BindingFlags bindingFlags = BindingFlags.GetProperty;
            // Codes 0, 1 and 2 give a kind word plus TransientKey; a PartFeature under code 2
            // breaks out to Name; code 5 gives the DisplayName of the entity's Document; any other
            // code uses Name.
            switch (selectionEntityObject.SelectionEntityType)
            {
                case 0:
                    return "Vertex " + entity.GetType().InvokeMember("TransientKey", bindingFlags, null, entity, null);
                case 1:
                    return "Edge " + entity.GetType().InvokeMember("TransientKey", bindingFlags, null, entity, null);
                case 2:
                    if (!(entity is PartFeature))
                    {
                        return "Face " + entity.GetType().InvokeMember("TransientKey", bindingFlags, null, entity, null);
                    }
                    break;
                case 5:
                    return ((Document)entity.GetType().InvokeMember("Document", bindingFlags, null, entity, null)).DisplayName;
            }
            return (string)entity.GetType().InvokeMember("Name", bindingFlags, null, entity, null);
        }

        /// <summary>
        /// Matches by display name and returns the first hit, so among entities sharing a name only
        /// the first is found; null when the selection is unknown.
        /// </summary>
        private SelectionEntityObject FindEntity(string selectionName, string entityName)
        {
            if (selectionName == null || !CurrentSelections.ContainsKey(selectionName))
            {
                return null;
            }
            return CurrentSelections[selectionName].FirstOrDefault(s => EntityName(s) == entityName);
        }

        public void HighLightEntity(string entityName)
        {
            ClearHighlightSet();
            SelectionEntityObject selectionEntityObject = FindEntity((string)m_SelectionDialog.SelectionWindow.SelectedItem, entityName);
            if (selectionEntityObject != null && selectionEntityObject.entity != null)
            {
                m_HighlightSet.AddItem(selectionEntityObject.entity);
            }
        }

        public void ClearHighlightSet()
        {
            if (m_HighlightSet != null)
            {
                m_HighlightSet.Clear();
            }
        }

        /// <summary>
        /// Handlers are detached before Stop; nulling the field makes later filter calls and a
        /// second terminate do nothing.
        /// </summary>
        public void TerminateInteraction()
        {
            if (m_InteractionEvents != null)
            {
                m_InteractionEvents.SelectEvents.OnSelect -= SelectEvents_OnSelect;
                m_InteractionEvents.Stop();
                m_InteractionEvents = null;
            }
        }

        public void CreateSelection(string selectionName)
        {
            m_WorkingDictionary.Add(m_DocumentName, selectionName);
            PopulateSelectionWindow(selectionName);
        }

        public void CreateNewSelectionName(List<string> names)
        {
            // Picks the lowest free number: with Selection1 and Selection2 taken the new name is
            // Selection3.
            int counter = 1;
            while (names.Contains("Selection" + counter))
            {
                counter++;
            }
            CreateSelection("Selection" + counter);
        }

        public void DeleteSelection(List<string> selectionNames)
        {
            foreach (string selectionName in selectionNames)
            {
                // Only the working copy changes; the committed selections stay until commit.
                CurrentSelections.Remove(selectionName);
            }
            PopulateSelectionWindow(null);
        }

        public void ClearSelectionsList()
        {
            CurrentSelections.Clear();
            PopulateSelectionWindow(null);
        }

        /// <summary>
        /// The merged selection holds the entities of all given selections once; an empty name gets a new one.
        /// </summary>
        public void MergeSelections(List<string> selectionNames, string mergedName)
        {
            if (mergedName == "")
            {
                // Same lowest-free numbering as CreateNewSelectionName, checked directly against
                // the keys.
                int counter = 1;
                while (CurrentSelections.ContainsKey("Selection" + counter))
                {
                    counter++;
                }
                mergedName = "Selection" + counter;
            }
            // Names missing from the document are skipped; ToList takes the entities before the
            // merged selection is added.
            List<SelectionEntityObject> entities = selectionNames.Where(n => CurrentSelections.ContainsKey(n)).SelectMany(n => CurrentSelections[n]).ToList();
            m_WorkingDictionary.Add(m_DocumentName, mergedName);
            foreach (SelectionEntityObject selectionEntityObject in entities)
            {
                // Entities found in more than one source appear once: Selection1 {A, B} and
                // Selection2 {B, C} give {A, B, C}. The source selections remain.
                if (!CurrentSelections[mergedName].Any(s => s.entity == selectionEntityObject.entity))
                {
                    CurrentSelections[mergedName].Add(selectionEntityObject);
                }
            }
            PopulateSelectionWindow(mergedName);
        }

        public void UpdateSelectionName(string newName, string oldName)
        {
            // Empty, unchanged, already taken or unknown names are ignored without notice.
            if (newName == "" || newName == oldName || CurrentSelections.ContainsKey(newName) || !CurrentSelections.ContainsKey(oldName))
            {
                return;
            }
            // The same entity list moves to the new key, so its entities and their order are kept.
            List<SelectionEntityObject> entities = CurrentSelections[oldName];
            CurrentSelections.Remove(oldName);
            CurrentSelections.Add(newName, entities);
            PopulateSelectionWindow(newName);
        }

        public void DeleteEntity(List<string> entityNames, string selectionName)
        {
            foreach (string entityName in entityNames)
            {
                // Each name is looked up separately, so when names repeat, one matching entry is
                // removed for each time the name is given.
                SelectionEntityObject selectionEntityObject = FindEntity(selectionName, entityName);
                if (selectionEntityObject != null)
                {
                    CurrentSelections.Remove(selectionName, selectionEntityObject);
                }
            }
            PopulateSelectionWindow(selectionName);
        }

        public void ClearEntityList(string selectionName)
        {
            if (selectionName != null && CurrentSelections.ContainsKey(selectionName))
            {
                // The selection stays in the list with no entities.
                CurrentSelections[selectionName].Clear();
            }
            PopulateSelectionWindow(selectionName);
        }

        private void SetFilter(params SelectionFilterEnum[] filters)
        {
            if (m_InteractionEvents == null)
            {
                return;
            }
            // The filter set is replaced, not extended, so each filter method below sets the whole
            // pickable set.
            m_InteractionEvents.SelectEvents.ClearSelectionFilter();
            foreach (SelectionFilterEnum filter in filters)
            {
                m_InteractionEvents.SelectEvents.AddSelectionFilter(filter);
            }
        }

        public void AllFilterSelections()
        {
            SetFilter(SelectionFilterEnum.kPartFaceFilter, SelectionFilterEnum.kPartEdgeFilter, SelectionFilterEnum.kPartVertexFilter,
                SelectionFilterEnum.kPartBodyFilter, SelectionFilterEnum.kPartFeatureFilter, SelectionFilterEnum.kAssemblyOccurrenceFilter);
        }

        public void ObjectFilterSelections()
        {
            SetFilter(SelectionFilterEnum.kAssemblyOccurrenceFilter, SelectionFilterEnum.kPartFeatureFilter);
        }

        public void DomainFilterSelections()
        {
            SetFilter(SelectionFilterEnum.kPartBodyFilter);
        }

        public void FaceFilterSelections()
        {
            SetFilter(SelectionFilterEnum.kPartFaceFilter);
        }

        public void EdgeFilterSelections()
        {
            SetFilter(SelectionFilterEnum.kPartEdgeFilter);
        }

        public void VertexFilterSelections()
        {
            SetFilter(SelectionFilterEnum.kPartVertexFilter);
        }

        public void SetDocumentDirty()
        {
            if (m_InventorApplication.ActiveDocument != null)
            {
                m_InventorApplication.ActiveDocument.Dirty = true;
            }
        }

        public void SetGenerateMaterialSelectionsFlag(bool flag)
        {
            // Flags go to the working copy; they reach the committed selections only on commit.
            CurrentSelections.GenerateMaterialSelections = flag;
        }

        public void SetSaveSelectionListInInvFileFlag(bool flag)
        {
            CurrentSelections.SaveSelectionListInInvFile = flag;
        }

        /// <summary>
        /// The working copy replaces the document's committed selections; with the save option they are also
        /// written to the Inventor file, else the file's selections are cleared.
        /// </summary>
        public void CommitChangesToDocumentDictionary()
        {
            // Going through CurrentSelections guarantees an entry, so committing an empty working
            // copy commits empty selections.
            SelectionsDictionary selections = CurrentSelections;
            // The old committed entry is removed and rebuilt with the flags before the copy, so
            // selections deleted in the dialog do not survive the commit.
            documentDictionary.Remove(m_DocumentName);
            documentDictionary.Add(m_DocumentName, new SelectionsDictionary()
            {
                DocumentName = m_DocumentName,
                GenerateMaterialSelections = selections.GenerateMaterialSelections,
                SaveSelectionListInInvFile = selections.SaveSelectionListInInvFile
            });
            m_SelectionHandler.CopyDocumentDictionary(m_WorkingDictionary, documentDictionary, m_DocumentName);
            // Raised on every commit, whether or not anything changed.
            m_IsSelectionsChanged = true;

            // The file written or cleared is the document that is active at commit time.
            Document document = m_InventorApplication.ActiveDocument;
            if (selections.SaveSelectionListInInvFile)
            {
                MemoryStream stream = new MemoryStream();
                // Serializes from the committed dictionary just filled, not from the working copy.
                SerializeDeserializeSelections.SaveDocumentDictionary(stream, documentDictionary, m_DocumentName, document);
                m_SelectionHandler.SaveSelectionsToInventorFile(document, stream);
            }
            else if (document.HasPrivateStorage("InvSel"))
            {
                // Reached only when saving is off and the document holds that storage, so a file
                // that never stored selections is not touched.
                m_SelectionHandler.ClearSelectionsInInventorFile(document);
            }
        }
    }
}
