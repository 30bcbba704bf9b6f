/*
 * Exposes a model entity's properties as getter and setter pairs, each forwarding to
 * APIEngine.RunMethod with this entity, a method name and, for setters, a value tagged with its
 * PrimitiveDataTypeSerializer type. Getters cast the returned object to string or bool, and
 * setters cast it to ModelEntity so calls can be chained on the result. The entity holds no state
 * beyond the two IDs kept by its base class, which identify it in every call.
 */
using VelteLix.Engine;

namespace VelteLix
{
	public class ModelEntityImpl : PrimitiveModelEntityImpl, ModelEntity
	{
		/// <summary>
		/// Internal, so instances are created only inside this assembly; both IDs pass unchanged to
		/// the base class.
		/// </summary>
		internal ModelEntityImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) { }

		public ModelEntity active(bool flag)
		{
			// If RunMethod returns an object of another type, this cast throws
			// InvalidCastException.
			return (ModelEntity)APIEngine.RunMethod(this, "active", PrimitiveDataTypeSerializer.BOOLEAN, flag);
		}

		public bool isActive()
		{
			return (bool)APIEngine.RunMethod(this, "isActive");
		}

		public string tag()
		{
			return (string)APIEngine.RunMethod(this, "tag");
		}

		public ModelEntity tag(string tag)
		{
			return (ModelEntity)APIEngine.RunMethod(this, "tag", PrimitiveDataTypeSerializer.STRING, tag);
		}

		public string label()
		{
			return (string)APIEngine.RunMethod(this, "label");
		}

		public ModelEntity label(string label)
		{
			return (ModelEntity)APIEngine.RunMethod(this, "label", PrimitiveDataTypeSerializer.STRING, label);
		}

		public string comments()
		{
			return (string)APIEngine.RunMethod(this, "comments");
		}

		public ModelEntity comments(string comment)
		{
			return (ModelEntity)APIEngine.RunMethod(this, "comments", PrimitiveDataTypeSerializer.STRING, comment);
		}

		public string author()
		{
			return (string)APIEngine.RunMethod(this, "author");
		}

		public ModelEntity author(string name)
		{
			return (ModelEntity)APIEngine.RunMethod(this, "author", PrimitiveDataTypeSerializer.STRING, name);
		}

		/// <summary>
		/// Has no setter overload; scope, dateModified and lastModifiedBy below are read-only as
		/// well.
		/// </summary>
		public string dateCreated()
		{
			return (string)APIEngine.RunMethod(this, "dateCreated");
		}

		public string version()
		{
			return (string)APIEngine.RunMethod(this, "version");
		}

		public ModelEntity version(string version)
		{
			return (ModelEntity)APIEngine.RunMethod(this, "version", PrimitiveDataTypeSerializer.STRING, version);
		}

		public string model()
		{
			return (string)APIEngine.RunMethod(this, "model");
		}

		public ModelEntity model(string modelTag)
		{
			return (ModelEntity)APIEngine.RunMethod(this, "model", PrimitiveDataTypeSerializer.STRING, modelTag);
		}

		public string scope()
		{
			return (string)APIEngine.RunMethod(this, "scope");
		}

		public string dateModified()
		{
			return (string)APIEngine.RunMethod(this, "dateModified");
		}

		public string lastModifiedBy()
		{
			return (string)APIEngine.RunMethod(this, "lastModifiedBy");
		}

		public string help()
		{
			return (string)APIEngine.RunMethod(this, "help");
		}

		/// <summary>
		/// Unlike the other one-argument overloads, this returns a string rather than a
		/// ModelEntity, so it cannot be chained.
		/// </summary>
		public string help(string name)
		{
			return (string)APIEngine.RunMethod(this, "help", PrimitiveDataTypeSerializer.STRING, name);
		}

		public ModelEntity resetAuthor(string name)
		{
			return (ModelEntity)APIEngine.RunMethod(this, "resetAuthor", PrimitiveDataTypeSerializer.STRING, name);
		}

		public string name()
		{
			return (string)APIEngine.RunMethod(this, "name");
		}

		public ModelEntity name(string name)
		{
			return (ModelEntity)APIEngine.RunMethod(this, "name", PrimitiveDataTypeSerializer.STRING, name);
		}
	}
}
