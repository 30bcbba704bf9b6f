/*
 * Provides information entities that have a title and a body, plus a list type over them; every
 * accessor forwards to APIEngine.RunMethod under the same method name and casts the result.
 */
using System;
using VelteLix.Engine;

namespace VelteLix
{
	public class InformationImpl : ModelEntityImpl, Information
	{
		internal InformationImpl(int ModelID, int ObjectID) :
			base (ModelID, ObjectID)
		{
		}

		public String title()
		{
			return (String) APIEngine.RunMethod(this,"title");
		}

		public String body()
		{
			return (String) APIEngine.RunMethod(this,"body");
		}

		/// <summary>
		/// The getter and setter both send "title" and differ only in the STRING-tagged argument; a
		/// result that is not an Information throws InvalidCastException at the cast.
		/// </summary>
		public Information title(String title)
		{
			return (Information) APIEngine.RunMethod(this,"title",PrimitiveDataTypeSerializer.STRING,title);
		}

		public Information body(String text)
		{
			return (Information) APIEngine.RunMethod(this,"body",PrimitiveDataTypeSerializer.STRING,text);
		}
	}

	public class InformationListImpl : GenericModelEntityListImpl<Information>, InformationList
	{
		internal InformationListImpl(int ModelID, int ObjectID) :
			base (ModelID, ObjectID)
		{
		}
	}
}
