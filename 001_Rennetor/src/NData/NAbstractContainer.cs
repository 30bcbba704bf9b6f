using System;
using System.Collections.Generic;

namespace Rennetor.NData
{
	/// <summary>
	/// Base class for panels, radios, and others. Panels can contain both widgets and other panels.
	/// </summary>	
	public class NAbstractContainer : NWidget {

		/// <summary>
		/// Gets/Sets the background image.
		/// </summary>
		public string BgImage {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets the background image horizontal mode.
		/// </summary>
		public string BgImageHorMode {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets the background image vertical mode.
		/// </summary>
		public string BgImageVerMode {
			get;
			set;
		}

		/// <summary>
		/// Gets the list of child widgets.
		/// </summary>
		public List<NWidget> Children {
			get;
			protected set;
		}
				
		/// <summary>
		/// Gets/Sets whether it is a shared size scope or not. This only affects ModelUIs layouted with Miglayout, not grid layouts.
		/// </summary>
		public bool IsSharedSizeScope {
			get;
			set;
		}		

		/// <summary>
		/// Constructor.
		/// </summary>
		public NAbstractContainer()
		{
			Children = new List<NWidget>();
			BgImage = null;
			BgImageHorMode = BgImageHorizontalMode.CENTER.ToString();
			BgImageVerMode = BgImageVerticalMode.CENTER.ToString();
		}
		
		public BgImageHorizontalMode GetBgImgHorizontalMode() {
			return (BgImageHorizontalMode) Enum.Parse( typeof(BgImageHorizontalMode) , BgImageHorMode, true);
		}
	
		public BgImageVerticalMode GetBgImgVerticalMode() {
			return (BgImageVerticalMode) Enum.Parse( typeof(BgImageVerticalMode) , BgImageVerMode, true);
		}
	}
}
