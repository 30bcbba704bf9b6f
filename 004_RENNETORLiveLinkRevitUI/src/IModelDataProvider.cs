using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Xml.Linq;
using RENNETOR.LiveLink.Revit.Interfaces;
using LiveLinkForRevitUtils.AssocHandling;
using View = Autodesk.Revit.DB.View;

namespace RENNETOR.LiveLink.Revit.UI
{
	public interface IModelDataProvider
	{
		/// <summary>
		/// Automatically generate the view to be showed in the synchronization preview
		/// based on the current synchronization parameters. 
		/// Don't need to delete it.
		/// </summary>
		/// <param name="configurationSettings"></param>
		/// <returns></returns>
		UserControl GetPreviewContent(IConfigurationSettings configurationSettings);

		/// <summary>
		/// Call this when closing the synchronization options dialog. 
		/// </summary>
		void DeletePreview();

		/// <summary>
		/// Gets the Xml node with the serialized synchronization configurations.
		/// </summary>
		/// <returns>
		/// Empty XElement if it fails to get the configurations.
		/// </returns>
		XElement GetConfigurationNodes();

		/// <summary>
		/// Gets a dictionary mapping every Configuration Id to every Configuration
		/// </summary>
		/// <returns></returns>
		Dictionary<string, IConfiguration> GetConfigurations();

		/// <summary>
		/// Gets the node corresponding to the default configuration.
		/// </summary>
		/// <returns></returns>
		XElement GetDefaultConfigurationNode();

		/// <summary>
		/// Gets the id of the default configuration.
		/// </summary>
		/// <returns></returns>
		string GetDefaultConfigurationId();

		/// <summary>
		/// Deserializes the synchronization configurations and stores them in the extensible storage.
		/// </summary>
		/// <param name="configurationsXml">
		/// The XML document with the serialized synchronization configurations.
		/// </param>
		void SetConfigurationNodes(XDocument configurationsXml);

		/// <summary>
		/// Gets the view category settings.
		/// </summary>
		/// <returns></returns>
		IViewContents GetViewSettings(string viewId);

		/// <summary>
		/// Gets the names, identifiers and levels of all the Revit spatial elements in the project (e.g. rooms, spaces).
		/// </summary>
		/// <returns>
		/// An empty list if no elements are found.
		/// </returns>
		List<SpatialElementItem> GetRooms();

		/// <summary>
		/// Gets the models elements along with the information if each model element (or every segment in the element if it contains 
		/// more than one) is either 'SolidVolume', 'Surface' or 'Edge'. 
		/// </summary>
		/// <param name="roomIds"></param>
		/// <returns>
		/// An empty dictionary if no elements are found. The dictionary's key elements are 'SolidVolume', 'Surface' or 'Edge'. The
		/// values for each key are a list of element information e.g. element name, unique identifier and element identifier.
		/// </returns>
		Dictionary<string, List<IElementInfo>> GetElements(List<string> roomIds, IProgressPresenter progressPresenter, ILocalization localization);

		/// <summary>
		/// Gets a list containing the names and identifiers of the 3D views in the model document.
		/// </summary>
		/// <returns></returns>
		List<Tuple<string, string>> GetThreeDimensionalViews();

		/// <summary>
		/// Gets a list containing the names and identifiers of the 2D views in the model document.
		/// </summary>
		/// <returns></returns>
		List<Tuple<string, string>> GetLevelViews();
	}
}
