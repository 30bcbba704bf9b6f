using VelteLix.Engine;

namespace VelteLix
{
	public class ModelEntityImpl : PrimitiveModelEntityImpl, ModelEntity
	{
		internal ModelEntityImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) { }

		public ModelEntity active(bool flag)
		{
			ModelEntity result = (ModelEntity)APIEngine.RunMethod(this, "active", 3, flag);
			return result;
		}

		public bool isActive()
		{
			bool result = (bool)APIEngine.RunMethod(this, "isActive");
			return result;
		}

		public string tag()
		{
			string result = (string)APIEngine.RunMethod(this, "tag");
			return result;
		}

		public ModelEntity tag(string tag)
		{
			ModelEntity result = (ModelEntity)APIEngine.RunMethod(this, "tag", 0, tag);
			return result;
		}

		public string label()
		{
			string result = (string)APIEngine.RunMethod(this, "label");
			return result;
		}

		public ModelEntity label(string label)
		{
			ModelEntity result = (ModelEntity)APIEngine.RunMethod(this, "label", 0, label);
			return result;
		}

		public string comments()
		{
			string result = (string)APIEngine.RunMethod(this, "comments");
			return result;
		}

		public ModelEntity comments(string comment)
		{
			ModelEntity result = (ModelEntity)APIEngine.RunMethod(this, "comments", 0, comment);
			return result;
		}

		public string author()
		{
			string result = (string)APIEngine.RunMethod(this, "author");
			return result;
		}

		public ModelEntity author(string name)
		{
			ModelEntity result = (ModelEntity)APIEngine.RunMethod(this, "author", 0, name);
			return result;
		}

		public string dateCreated()
		{
			string result = (string)APIEngine.RunMethod(this, "dateCreated");
			return result;
		}

		public string version()
		{
			string result = (string)APIEngine.RunMethod(this, "version");
			return result;
		}

		public ModelEntity version(string version)
		{
			ModelEntity result = (ModelEntity)APIEngine.RunMethod(this, "version", 0, version);
			return result;
		}

		public string model()
		{
			string result = (string)APIEngine.RunMethod(this, "model");
			return result;
		}

		public ModelEntity model(string modelTag)
		{
			ModelEntity result = (ModelEntity)APIEngine.RunMethod(this, "model", 0, modelTag);
			return result;
		}

		public string scope()
		{
			string result = (string)APIEngine.RunMethod(this, "scope");
			return result;
		}

		public string dateModified()
		{
			string result = (string)APIEngine.RunMethod(this, "dateModified");
			return result;
		}

		public string lastModifiedBy()
		{
			string result = (string)APIEngine.RunMethod(this, "lastModifiedBy");
			return result;
		}

		public string help()
		{
			string result = (string)APIEngine.RunMethod(this, "help");
			return result;
		}

		public string help(string name)
		{
			string result = (string)APIEngine.RunMethod(this, "help", 0, name);
			return result;
		}

		public ModelEntity resetAuthor(string name)
		{
			ModelEntity result = (ModelEntity)APIEngine.RunMethod(this, "resetAuthor", 0, name);
			return result;
		}

		public string name()
		{
			string result = (string)APIEngine.RunMethod(this, "name");
			return result;
		}

		public ModelEntity name(string name)
		{
			ModelEntity result = (ModelEntity)APIEngine.RunMethod(this, "name", 0, name);
			return result;
		}
	}
}
