/*
 * Describes one model-library entry whose details are read lazily from its .mph file, treated as a
 * zip archive. These are a preview image, a description, a parent product name, and the name and
 * location of a PDF document. The first read of any of these properties runs ResolveResources
 * once, so ModelName and MphFileInfo must be set before then. Values assigned through the setters
 * beforehand are kept for the description and product name, but may be replaced for the others.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml;

using LLutil;

namespace Rennetor.FendaTix.AddIn.UserControls {

  public class ModelLibraryModel {

    private bool _isResourcesResolved = false;
    private Image _modelImagePng = null;

    private string _description = null;
    private string _modelsParentProductName = null;
    private string _modelPdfName = null;
    private FileInfo _modelPdfPluginFileInfo = null;

    private readonly DirectoryInfo _modelLibraryRoot;
    private readonly DirectoryInfo _modelsDocRoot;

    public string ModelName { get; set; }
    public FileInfo MphFileInfo { get; set; }

    public ModelLibraryModel(DirectoryInfo modelLibraryRoot,
                             DirectoryInfo modelsDocRoot) {
      this._modelLibraryRoot = modelLibraryRoot;
      this._modelsDocRoot = modelsDocRoot;
    }

    public Image ModelImagePng {
      get {
        if (!_isResourcesResolved) {
          ResolveResources();
        }
        return this._modelImagePng;
      } set {
        this._modelImagePng = value;
      }
    }

    public string ModelPdfName {
      get {
        if (!_isResourcesResolved) {
          ResolveResources();
        }
        return _modelPdfName;
      } set {
        this._modelPdfName = value;
      }
    }

    public FileInfo ModelPdfFileInfo {
      get {
        if (!_isResourcesResolved) {
          ResolveResources();
        }
        return _modelPdfPluginFileInfo;
      } set {
        this._modelPdfPluginFileInfo = value;
      }
    }

    public string ModelDescription {
      get {
        if (!_isResourcesResolved) {
          ResolveResources();
        }
        return _description;
      } set {
        this._description = value;
      }
    }

    public string ModelsParentProductName {
      get {
        if (!_isResourcesResolved) {
          ResolveResources();
        }
        return _modelsParentProductName;
      } set {
        this._modelsParentProductName = value;
      }
    }


    private void ResolveResources() {
      try {
        // Set before any work so the property getters used below do not re-enter this method, and
        // so a failed read is not retried. Any exception is swallowed, leaving unresolved fields
        // as they were.
        _isResourcesResolved = true;
        List<ZipFile.CompressedFileEntry> entries = ZipFile.ReadZipCompressedFile(MphFileInfo);

        foreach (ZipFile.CompressedFileEntry entry in entries) {

          //Read XML block
          if (entry.FileName.CompareTo("model.xml") == 0) {
            using (MemoryStream memStream = new MemoryStream
( ZipFile.GetZipFileEntry(entry))){
              XmlDocument doc = new XmlDocument();
              doc.XmlResolver = null;

              doc.Load(memStream);
              XmlNode root = doc.DocumentElement;

              if (root != null) {
                // A missing entityComments attribute throws here, which ends resolution for the
                // remaining entries.
                string pdfParentString = root.Attributes["entityComments"].InnerText;

                if (_modelsParentProductName == null) {
                  // The product name is the second piece after splitting on '_' and '/':
                  // "models_abc/foo" gives "abc". A ModelName whose second '_'-separated part is
                  // llsw, such as "demo_llsw_x", forces "llsw".
                  string[] splitted = pdfParentString.Split(new[] {'_', '/'});
                  if (splitted.Length >= 2) {
                    this.ModelsParentProductName = splitted[1];
                  }
                  string[] splittedMphName = ModelName.Split(new[] {'_'});
                  if (splittedMphName.Length >= 2 && splittedMphName[1].CompareTo("llsw") == 0) {
                    this.ModelsParentProductName = "llsw";
                  }
                }

                if (_description == null) {
                  this.ModelDescription = pdfParentString;
                }

                string mphName = root.Attributes["entityName"].InnerText;

              }
            }
          } //Read image block
          if (entry.FileName.CompareTo("modelimage.png") == 0) {
            using (MemoryStream memStream = new MemoryStream(ZipFile.GetZipFileEntry(entry))) {
              using (Image modelImage = Image.FromStream(memStream)) {
                // Copied into a new Bitmap because an image read from a stream needs that stream
                // kept open, and memStream is disposed after this block.
                this.ModelImagePng = new Bitmap(modelImage);
              }
            }
          }
        }

        // For product abc and model MyModel, the PDF name is models.abc.MyModel.pdf, placed under
        // the docs root in help\wtpwebapps\ROOT\doc\com.rennetor.help.models.abc.MyModel. Without
        // a docs root only the name is set.
        if (this.ModelsParentProductName != null) {
          this.ModelPdfName = "models." + this.ModelsParentProductName + "." + this.ModelName + ".pdf";
          if (_modelsDocRoot != null) {
            this.ModelPdfFileInfo = new FileInfo(Path.Combine(_modelsDocRoot.FullName, "help\\wtpwebapps\\ROOT\\doc\\com.rennetor.help.models." + this.ModelsParentProductName + "." + this.ModelName + "\\" + this.ModelPdfName));
          }
        }
      } catch (Exception) {
      }
    }
  }
}
