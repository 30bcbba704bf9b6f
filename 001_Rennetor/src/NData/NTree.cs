/*
 * Holds a tree widget's settings and top-level items, with SelectionMode kept as a string and
 * turned into TreeSelectionMode by GetSelectionMode.
 */
using System;
using System.Collections.Generic;

namespace Rennetor.NData
{
	public class NTree : NWidget
	{
		public enum TreeSelectionMode
		{
			Single,
			Multiple
		}

		/// <summary>
		/// Only MinHeight gets -1 here; Height and Width stay 0, and SelectionMode stays null.
		/// </summary>
		public NTree()
		{
			Children = new List<NTreeItem>();
			Selection = new List<string>();
			MinHeight = -1;
		}

		public string SelectionMode
		{ get; set; }

		public int Height
		{ get; set; }

		public int Width
		{ get; set; }

		public int MinHeight
		{ get; set; }

		public bool ExtendedTreeItem
		{ get; set; }

		public bool UseToolTips
		{ get; set; }

		public List<NTreeItem> Children { get; protected set; }

		public List<string> Selection { get; protected set; }

		public TreeSelectionMode GetSelectionMode()
		{
			// Matches exact upper-case names only; "single" or a null mode falls past both cases
			// to the ArgumentException.
			switch( SelectionMode)
			{
				case "SINGLE":
				{
					return TreeSelectionMode.Single;
				}

				case "MULTIPLE":
				{
					return TreeSelectionMode.Multiple;
				}
			}
			
			throw new ArgumentException("Unknown selection mode.");
			
		}
	}
}
