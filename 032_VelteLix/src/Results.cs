/*
 * Declares the results container. It has typed sublists for datasets, exports, numericals, reports
 * and tables, each with a lookup by tag. It also has tag-level create, duplicate, remove, get and
 * uniquetag operations on result features, and list moves through IListMove.
 */
namespace VelteLix
{

	public interface Results : ModelEntity, PrimitiveModelEntity, IListMove
	{

	  /// <summary>
	  /// One create overload takes an int dimension; the overload further down takes a type string
	  /// instead.
	  /// </summary>
	  ResultFeature create(string tag, int dimension);

	  DatasetFeatureList dataset();
	  DatasetFeature dataset(string tag);

	  ExportFeatureList export();
	  ExportFeature export(string tag);

	  NumericalFeatureList numerical();
	  NumericalFeature numerical(string tag);

	  ReportFeatureList report();
	  ReportFeature report(string tag);

	  TableFeatureList table();
	  TableFeature table(string tag);

	  void remove(string tag);
	  string uniquetag(string tag);

	  int size();

	  ResultFeature create(string tag, string type);
	  /// <summary>
	  /// The new tag comes first and the source tag second.
	  /// </summary>
	  ResultFeature duplicate(string newTag, string tag);
	  string[] tags();
	  ResultFeature get(string tag);
	}
}
