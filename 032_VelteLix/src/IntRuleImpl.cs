/*
 * Provides a rule entity and a list of rules. The rule reaches its features as a whole list or one
 * by tag, reads or sets its frame, and creates features. The list creates rules from a tag and a
 * frame tag, and every call goes through APIEngine.RunMethod.
 */
using System;
using VelteLix.Engine;

namespace VelteLix
{
	public class IntRuleImpl : ModelEntityImpl, IntRule
	{
		internal IntRuleImpl(int ModelID, int ObjectID) :
			base (ModelID, ObjectID)
		{
		}

		public IntRuleFeatureList feature()
		{
			return (IntRuleFeatureList) APIEngine.RunMethod(this,"feature");
		}

		/// <summary>
		/// This call and the list overload above share the name "feature"; the single STRING-tagged
		/// tag argument is what separates them.
		/// </summary>
		public IntRuleFeature feature(String tag)
		{
			return (IntRuleFeature) APIEngine.RunMethod(this,"feature",PrimitiveDataTypeSerializer.STRING,tag);
		}

		public String frame()
		{
			return (String) APIEngine.RunMethod(this,"frame");
		}

		public IntRule frame(String frameTag)
		{
			return (IntRule) APIEngine.RunMethod(this,"frame",PrimitiveDataTypeSerializer.STRING,frameTag);
		}

		/// <summary>
		/// The new feature is whatever RunMethod returns, cast to IntRuleFeature; this class keeps
		/// no local record of it.
		/// </summary>
		public IntRuleFeature create(String tag)
		{
			return (IntRuleFeature) APIEngine.RunMethod(this,"create",PrimitiveDataTypeSerializer.STRING,tag);
		}
	}

	public class IntRuleListImpl : ModelEntityListImpl<IntRule>, IntRuleList
	{
		internal IntRuleListImpl(int ModelID, int ObjectID) :
			base (ModelID, ObjectID)
		{
		}

		/// <summary>
		/// The two strings are sent in order, tag first and frameTag second, each behind its own
		/// STRING tag, so swapping the arguments changes the call.
		/// </summary>
		public IntRule create(String tag, String frameTag)
		{
			return (IntRule) APIEngine.RunMethod(this,"create",PrimitiveDataTypeSerializer.STRING,tag,PrimitiveDataTypeSerializer.STRING,frameTag);
		}
	}
}
