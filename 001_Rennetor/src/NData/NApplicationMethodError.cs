namespace Rennetor.NData
{
	/// <summary>
	/// Represents an error in a application method.
	/// </summary>	
	public class NApplicationMethodError
    {
		/// <summary>
		/// Contructor.
		/// </summary>
		public NApplicationMethodError () {}
		
		/// <summary>
		/// Gets/Sets the title.
		/// </summary>
        public string Title
        {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets the entityPath.
		/// </summary>
        public string EntityPath
        {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets the node.
		/// </summary>
        public string Node
        {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets the tooltip.
		/// </summary>
        public string Tooltip
        {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets the className.
		/// </summary>
        public string ClassName
        {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets the method.
		/// </summary>
        public string Method
        {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets the line.
		/// </summary>
        public string Line
        {
			get;
			set;
		}
    }
}
