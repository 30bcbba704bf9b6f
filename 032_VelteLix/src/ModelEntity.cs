/*
 * Base contract for model objects: an active flag, plus settable tag, label, comments, author,
 * version, model and name. Scope, creation and modification dates and the last modifier are
 * read-only. ModelEntityList adds lookup, copying, duplication and removal by tag, and enumeration
 * through IEnumerable.
 */
using System;
using System.Collections.Generic;

namespace VelteLix {
	public interface ModelEntity : PrimitiveModelEntity {
		ModelEntity        active(bool flag);
		bool        isActive();
		String      tag();
		ModelEntity    tag(String tag);
		String      label();
		ModelEntity    label(String label);
		String      comments();
		ModelEntity    comments(String comment);
		String      author();
		ModelEntity    author(String name);
		String      dateCreated();
		String      version();
		ModelEntity    version(String version);
		String      model();
		ModelEntity    model(String modelTag);
		String      scope();
		String      dateModified();
		String      lastModifiedBy();
		String      help();
		String		help(String name);
		ModelEntity resetAuthor(String name);
		String      name();
		ModelEntity name(String name);
	}

	/// <summary>
	/// A list is itself a ModelEntity and an IEnumerable&lt;T&gt;, so it has its own tag and can be
	/// iterated with foreach.
	/// </summary>
	public interface ModelEntityList<T> : ModelEntity, IEnumerable<T> {
		/// <summary>
		/// In every duplicate and copy overload the new tag comes first and the source tag second.
		/// Swapped arguments still compile, because both are String.
		/// </summary>
		T           duplicate(String newTag, String tag);
		T           duplicateTo(String newTag, String tag, String insertAfter);
		String[]    tags();
		int         size();
		void        remove(String tag);
		String      uniquetag(String tag);
		int         index(String tag);
		T           get(String tag);
		void        clear();
		T			copy(String newTag, String tag);
		T			copy(String newTag, String tag, String model);
		T			copyTo(String newTag, String tag, String insertAfter);
	}

}
