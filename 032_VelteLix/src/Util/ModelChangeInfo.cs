namespace VelteLix.Util
{
	/// <summary>
	///   Contains information about changed models.</summary>
	public class ModelChangeInfo
	{
		/// <summary>
		///   Model tags for models that has changed.</summary>
		public string[] ModelTags
		{
			get;
			private set;
		}

		/// <summary>
		///   Constructor.</summary>
		///
		/// <param name="modelTags">
		///   The model tags of the model that has changed.</param>
		public ModelChangeInfo(string[] modelTags)
		{
			ModelTags = modelTags;
		}
	}
}
