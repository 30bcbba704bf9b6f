using System;

namespace Rennetor.InventorOneWindowAddIn.FileHandling {
    /// <summary>
    /// Flags denoting the result of invoking the SaveModel method
    /// EmbeddedFileStreamHandling.SaveModel(string fileName, bool FileOperation)
    /// </summary>
    enum SaveModelResult { Ok, Cancel, Error }

    /// <summary>
    /// Denotes the type of schema files being handled
    /// </summary>
    enum SchemaType { LinkedModels, MphSaveData }
}
