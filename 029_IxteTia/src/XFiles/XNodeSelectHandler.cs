
namespace IxteTia.XFiles {

  /// <summary>
  /// Handlers decide which nodes in the model tree to select for evaluations in the selectFront() method i.e. TreeModel_Traversor.SelectNodes().
  /// </summary>
  public abstract class XNodeSelectHandler{

    /// <param name="xfileTag"> An XFile tag, i.e. some model tree xpath. </param>
    /// 
    /// <returns>  True, if the model tree node with the selector's XFile xpath  itself should be selected; 
    ///            false otherwise.
    ///            Children of a node for which this method returns false will not be selected.
    ///            To skip over a node but not its children, return true here but false from selectChildren().
    /// </returns>
    public abstract bool doSelect(string xfileTag);

    /// <summary>
    /// Runs on those nodes for which doSelect returns true: TreeModel_Traversor.SelectNodes().
    /// </summary>
    /// <param name="xfileTag"> An XFileNodeTag, i.e. some model tree xpath. </param>
    /// <exception cref="AssertionFailedException">  From within TMT.SelectNodes(). </exception>
    public abstract void selectAction(string xfileTag);

    /// <summary>
    /// Dictates whether children of the selected node at the given tag should be selected:
    /// 
    /// </summary>
    /// <param name="xfileTag"> An XFile tag, i.e. some model tree xpath. </param>
    /// <returns>  True, to select children of one of the selected nodes; false to skip selecting the children. </returns>
    public virtual bool selectChildren(string xfileTag){
      return true;
    }
  }

  ///////////////////
  // Implementations.
  ///////////////////

  /// <summary>
  /// Selects all nodes in a model tree.
  /// </summary>
  public class XNodeSelectAllHandler : XNodeSelectHandler{
    public override bool doSelect(string xfileTag){
      return true;
    }
    public override void selectAction(string xfileTag){
      // No action.
    }
  }

  /// <summary>
  /// Selector for exporting images for each plot group. .
  /// </summary>
  public class XPlotGroupSelectAllHandler : XNodeSelectHandler {

    private bool exportImages;
    private string outputFile;
    private X x;

    /// <summary>
    /// Construct a selector for selecting all plot groups.
    /// </summary>
    public XPlotGroupSelectAllHandler() {
      exportImages = false;
    }
    /// <summary>
    /// Construct a selector for selecting all plot groups and exporting
    /// a image of each.
    /// </summary>
    /// <param name="x"> <see cref="X"/></param>
    /// <param name="outputImageFile">The output path to export image the image to 
    /// the images get the names: {outputImageFile}_{plotname}.png </param>
    public XPlotGroupSelectAllHandler(X x, string outputImageFile) {
      exportImages = true;
      outputFile = outputImageFile;
      this.x = x;
    }

    public override bool doSelect(string xfileTag) {
      return xfileTag.StartsWith("//@result/@feature/@features[key=");
    }

    public override void selectAction(string xfileTag) {
      if (exportImages) {
        // Extract plot group name
        int firstIndex = xfileTag.IndexOf('\'');
        int secondIndex = xfileTag.IndexOf('\'', firstIndex + 1);
        string plotName = xfileTag.Substring(firstIndex + 1, secondIndex - firstIndex - 1);

        // Prepare file path
        string file = outputFile + "_" + plotName;

        // Export the image
        x.action("imagesnapshot");

        // Open tmp dialog
        XDialog d = x.dialog("imagesnapshow");

        d.setCombo("target", "file");
        x.setFileChooserResponse("save", file);
        d.clickPushButton("pngfilename_browse");

        d = x.dialog("imagesnapshow");
        d.setCheckBorderPanel("options", true);
        d.setCheck("lockratio", true);
        d.setText("width", "400");
        d.clickPushButton("ok");
      }
    }

    public override bool selectChildren(string xfileTag) {
      return !xfileTag.StartsWith("//@result/@feature/@features[key=");
    }
  }
}
