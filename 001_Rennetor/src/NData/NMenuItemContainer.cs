/*
 * Abstract menu item that holds child items. The constructor creates an empty Items list and sets
 * Context to "DEFAULT", which GetContextType parses back into NAction.ActionContextType.
 */
using System;
using System.Collections.Generic;

namespace Rennetor.NData
{
	public abstract class NMenuItemContainer : NMenuItem
	{
		#region Constructors and Destructors

		public NMenuItemContainer()
		{
			Items = new List<NMenuItem>();
			Context = NAction.ActionContextType.DEFAULT.ToString();
		}

		#endregion

		#region Public Properties

		public string Context
		{ get; set; }

		public string ContextTag
		{ get; set; }

		public string Manager
		{ get; set; }
		
		public string FullName
		{ get; set; }

		/// <summary>
		/// The setter is protected, so outside code changes the children by editing this list
		/// rather than replacing it.
		/// </summary>
		public List<NMenuItem> Items { get; protected set; }

		public bool WideIcons
		{ get; set; }

		#endregion

		/// <summary>
		/// Parsing ignores case, as in NAction; a null Context throws ArgumentNullException and an
		/// unknown name ArgumentException.
		/// </summary>
		public NAction.ActionContextType GetContextType()
		{
			return (NAction.ActionContextType) Enum.Parse(typeof(NAction.ActionContextType), Context,true);
		}

	}
}
