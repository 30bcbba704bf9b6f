using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Acgi = Autodesk.AutoCAD.GraphicsInterface;
using Rennetor.LiveLink.AutoCAD.Common;
using Interop = Rennetor.LiveLink.AutoCAD.Interfaces;

namespace Rennetor.LiveLink.AutoCAD.Dwg
{
    public static class ExtensionMethods
    {
        private static Rennetor.LiveLink.AutoCAD.Interfaces.IOperationsLog _OperationsLog = Rennetor.LiveLink.AutoCAD.Common.OperationsLog.Instance; 

        /// <summary>
        /// Open a transaction, which calls the action. Commits on success, aborts and logs in the case of AutoCAD runtime errors. 
        /// </summary> 
        public static void UsingLockedDocumentTransaction(this Database database, Action<Transaction> action)
        {
            OperationReturn operation = new OperationReturn();

            //The DocumentLock object needs to be disposed by the main thread
            SynchronizationContext synchronizationContext = Active.SyncContext;
            synchronizationContext.Send(delegate
            {
                using (DocumentLock documentLock = Active.ActiveDocument.LockDocument())
                {
                    Transaction transaction = null;
                    try
                    {
                        try
                        {
                            transaction = database.TransactionManager.StartTransaction();
                            action(transaction);
                            transaction.Commit();
                        }
                        catch (Autodesk.AutoCAD.Runtime.Exception e)
                        {
                            transaction.Abort();

                            e.Data.Add("actionmethod", action.Method.Name.ToString());
                            e.Data.Add("actionmethodparams", action.Method.GetParameters());
                            e.Data.Add("actionmethodreturn", action.Method.ReturnType.ToString());
                            e.Data.Add("target", Convert.ToString(action.Target));

                            operation.Exception = e;
                            operation.ErrorDescription = e.ToString();
                            operation.LastError = e.Message;
                            _OperationsLog.AddToLog(string.Format("UsingLockedDocumentTransaction() AutoCAD runtime exception thrown {0}", e.ToString()));
                            _OperationsLog.AddToOperationsLog(operation);
                        }
                    }
                    finally
                    {
                        if (transaction != null)
                            transaction.Dispose();
                    }
                }
            }, null);
        }


        /// <summary>
        /// Open a transaction, which calls the action. Commits on success, aborts and logs in the case of AutoCAD runtime errors. 
        /// </summary> 
        public static void UsingTransaction(this Database database, Action<Transaction> action)
        {
            OperationReturn operation = new OperationReturn();

            Transaction transaction = null;
            try
            {
                try
                {
                    transaction = database.TransactionManager.StartTransaction();
                    action(transaction);
                    transaction.Commit();
                }
                catch (Autodesk.AutoCAD.Runtime.Exception e)
                {
                    transaction.Abort();

                    e.Data.Add("actionmethod", action.Method.Name.ToString());
                    e.Data.Add("actionmethodparams", action.Method.GetParameters());
                    e.Data.Add("actionmethodreturn", action.Method.ReturnType.ToString());
                    e.Data.Add("target", Convert.ToString(action.Target));

                    operation.Exception = e;
                    operation.ErrorDescription = e.ToString();
                    operation.LastError = e.Message;
                    _OperationsLog.AddToLog(string.Format("UsingTransaction() AutoCAD runtime exception thrown {0}", e.ToString()));
                    _OperationsLog.AddToOperationsLog(operation);
                }
            }
            finally
            {
                if (transaction != null)
                    transaction.Dispose();
            }
        }

        /// <summary>
        /// Find the named block table record and apply the action. 
        /// </summary>
        public static void UsingBlockTable(this Database database, string tableName, Action<Transaction, IEnumerable<ObjectId>> action)
        {
            database.UsingLockedDocumentTransaction(transaction =>
            {
                _OperationsLog.AddToLog("UsingBlockTable");
                var blockTable = transaction.GetObject(database.BlockTableId, OpenMode.ForRead) as BlockTable;
                var blockTableRecord = transaction.GetObject(blockTable[tableName], OpenMode.ForRead) as BlockTableRecord;

                action(transaction, blockTableRecord.Cast<ObjectId>());
            });
        }

        /// <summary>
        /// Find the named block table record and apply the action for write operation. 
        /// </summary>
        public static void UsingBlockTableWrite(this Database database, string tableName, Action<Transaction, BlockTableRecord> action)
        {
            database.UsingLockedDocumentTransaction(transaction =>
            {
                var blockTable = transaction.GetObject(database.BlockTableId, OpenMode.ForRead) as BlockTable;
                var blockTableRecord = transaction.GetObject(blockTable[tableName], OpenMode.ForWrite) as BlockTableRecord;

                action(transaction, blockTableRecord);
            });
        }

        /// <summary>
        /// Find the model space and apply the action for write operation. 
        /// </summary>
        public static void UsingModelSpaceWrite(this Database database, Action<Transaction, BlockTableRecord> action) 
        {
            database.UsingBlockTableWrite(BlockTableRecord.ModelSpace, action);
        }

        /// <summary>
        /// Find the associative network and apply the action. 
        /// </summary>
        public static void UsingAssociativeNetwork(this Database database, Action<Transaction, IEnumerable<ObjectId>> action)
        {
            database.UsingLockedDocumentTransaction(transaction =>
            {
                var assocNetworkId = database.GetAssocNetworkId();
                AssocNetwork assocNetwork = null;
                try
                {
                    assocNetwork = transaction.GetObject(assocNetworkId, OpenMode.ForRead, false) as AssocNetwork;
                    action(transaction, assocNetwork.GetActions.Cast<ObjectId>());
                }
                finally
                {
                    if (assocNetwork != null)
                        assocNetwork.Dispose();
                }
            });
        }

        /// <summary>
        /// Get ObjectId of AssocNetwork for the model space.
        /// </summary>
        public static ObjectId GetAssocNetworkId(this Database database)
        {
            return AssocNetwork.GetInstanceFromObject(database.CurrentSpaceId, false, true, "ACAD_ASSOCNETWORK");            
        }

        /// <summary>
        /// Find the model space and apply the action. 
        /// </summary>
        public static void UsingModelSpace(this Database database, Action<Transaction, IEnumerable<ObjectId>> action)
        {
            _OperationsLog.AddToLog("UsingModelSpace");
            database.UsingBlockTable(BlockTableRecord.ModelSpace, action);
        }

        /// <summary>
        /// Returns if the database has an associative network for the modelspace. 
        /// </summary>
        public static bool HasAssociativeNetwork(this Database database)
        {
            return database.GetAssocNetworkId() != ObjectId.Null;
        }

        /// <summary>
        /// For each
        /// </summary>
        public static void ForEach<T>(this Database database, Action<T> action) where T : DBObject
        {
            database.UsingModelSpace((transaction, objectIds) => 
            {
                var linq = (from objectId in objectIds
                            let entity = transaction.GetObject(objectId, OpenMode.ForRead) as T
                            where entity != null
                            select entity);

                linq.ToList().ForEach(action);
            });
        }


        /// <summary>
        /// Returns all the ObjectId's that derive from type T.
        /// </summary>
        public static IEnumerable<ObjectId> GetAll<T>(this IEnumerable<T> enumerable, Transaction transaction, OpenMode openMode = OpenMode.ForRead) where T : DBObject
        {
            var rxClass = RXClass.GetClass(typeof(T));
            return from T entity in enumerable
                   where entity.ObjectId.ObjectClass.IsDerivedFrom(rxClass)
                   select entity.ObjectId;
        }

        /// <summary>
        /// Get a database object for write operation.
        /// </summary>
        public static T ForWrite<T>(this T entity) where T : DBObject
        {
            if (!entity.IsWriteEnabled)
                entity.UpgradeOpen();
            return entity;
        }

        /// <summary>
        /// Returns true if this database object has an extension dictionary.
        /// </summary>
        public static bool HasExtensionDictionary<T>(this T entity) where T : DBObject
        {
            return entity.ExtensionDictionary != ObjectId.Null;
        }

        /// <summary>
        /// Opens or creates an extension dictionary with write permission
        /// </summary>
        public static ObjectId GetExtensionDictionaryId<T>(this T entity) where T : DBObject
        {
            if (!entity.HasExtensionDictionary())
            {
                entity.ForWrite();
                entity.CreateExtensionDictionary();
            }

            return entity.ExtensionDictionary;
        }

        /// <summary>
        /// Converts a collection of ObjectId's of the type T.
        /// </summary>
        public static IEnumerable<T> OfType<T>(this IEnumerable<ObjectId> enumerable, Transaction transaction, OpenMode openMode) where T : DBObject
        {
            var rxClass = RXClass.GetClass(typeof(T));
            return (from ObjectId objectId in enumerable
                    where objectId.ObjectClass.IsDerivedFrom(rxClass)
                    select (T)transaction.GetObject(objectId, openMode));
        }
    }
}
