/*
 * Contracts for building meshes and reading their results. A MeshList holds MeshSequence entries,
 * each created with a tag and a gtag. A sequence owns a MeshFeatureList of MeshFeature steps that
 * can nest further features and problem entries. A sequence is run as a whole, up to a named
 * feature, or only at its current point. Measurements can be read either directly from the
 * sequence or through a MeshStatistics object returned by stat, and mesh arrays through MeshData.
 * MeshProblemFeature entries are walked by depth index, and their list separates error names from
 * warning names.
 */
using System;

namespace VelteLix {
	public interface MeshFeature : GeomMeshFeature {
		void expand();
		MeshFeature	create(String tag, String oper);
		MeshFeatureList		feature();
		MeshFeature			feature(String tag);
		/// <summary>
		/// selection(String) returns a LocalSelection. The parameterless form returns
		/// MeshSelection, which extends LocalSelection with remaining and isRemaining.
		/// </summary>
		LocalSelection    selection(String name);
		MeshSelection       selection();
		MeshProblemFeatureList	problem();
		MeshProblemFeature	problem(String tag);
	}

	public interface MeshFeatureList : PropFeatureList, IListMove  {
		MeshFeature		create(String tag, String oper);
		String[]		problemNames();		
	}

	public interface MeshList : ModelEntityList<MeshSequence> {
		void clearMeshes();
		MeshSequence create(String tag, String gtag);
		void run();
	}

	/// <summary>
	/// depth pairs with get(int depthIndex) to step through nested problem entries by index; the
	/// signature sets no bounds on the index.
	/// </summary>
	public interface MeshProblemFeature : MeshFeature {
		int depth();
		MeshProblemFeature  get(int depthIndex);
	}

	/// <summary>
	/// Inherits create and problemNames from MeshFeatureList and adds separate name arrays for
	/// errors and warnings.
	/// </summary>
	public interface MeshProblemFeatureList : MeshFeatureList {
		String[]		errorNames();
		String[]		warningNames();
	}

	public interface MeshSelection : LocalSelection {
		void remaining();
		bool	isRemaining();
	}

	/// <summary>
	/// Most quality, volume and element-count queries come in two forms: an overall one and one
	/// that takes an element type String.
	/// </summary>
	public interface MeshSequence : ModelEntity {
		double  getMinQuality();
		double	getMinQuality(String type);
		double  getMeanQuality();
		double	getMeanQuality(String type);
		int[]   getQualityDistr(int size);
		int[]	getQualityDistr(String type, int size);
		double  getMaxGrowthRate();
		double  getMeanGrowthRate();
		double  getMinVolume();
		double	getMinVolume(String type);
		double	getMaxVolume();
		double	getMaxVolume(String type);
		double	getVolume();
		double	getVolume(String type);
		MeshStatistics  stat();
		int     getSDim();
		int     getNumElem();
		int     getNumElem(String type);
		String[]    getTypes();
		bool        isComplete();
		bool		isEmpty();
		MeshExport    export();
		MeshFeature	create(String tag, String oper);
		bool			isAutomatic();
		/// <summary>
		/// automatic is a void setter paired with isAutomatic, whereas autoMeshSize(double) returns
		/// MeshSequence and can be chained.
		/// </summary>
		void			automatic(bool automatic);
		double			autoMeshSize();
		MeshSequence	autoMeshSize(double size);
		void	clearMesh();
		int[]	getGeomEntities(String type);
		int		getNumVertex();
		MeshData    data();
		double[][]  getVertex();
		double[][]  getVertex(int position, int number);
		int[][]     getElem(String type);
		int[][]     getElem(String type, int position, int number);
		int[]       getElemEntity(String type);
		int[]       getElemEntity(String type, int position, int number);
		/// <summary>
		/// Unlike export(), which returns a MeshExport object, this overload takes a filename and
		/// returns nothing.
		/// </summary>
		void        export(String filename);
		bool        hasProblems();
		MeshFeatureList   feature();
		MeshFeature       feature(String fname);
		String	geom();
		void	runCurrent();
		void	run();
		void	run(String fname);
		/// <summary>
		/// current() returns a feature name as a String, and current(String) sets it and returns
		/// the sequence.
		/// </summary>
		String		current();
		MeshSequence current(String fname);
		GeomInfo	info();
		GeomInfo	infoCurrent();
	}

	/// <summary>
	/// Repeats many MeshSequence queries and adds getTypeDescriptions and getMaxDimension. It is
	/// also a SelectionEntity and SelectionContainer, which MeshSequence is not.
	/// </summary>
	public interface MeshStatistics : SelectionEntity, SelectionContainer {
		int         getNumElem();
		int         getNumElem(String type);
		String[]    getTypes();
		String[]	getTypeDescriptions();
		double      getMinQuality();
		double		getMinQuality(String type);
		double      getMeanQuality();
		double		getMeanQuality(String type);
		int[]       getQualityDistr(int size);
		int[]		getQualityDistr(String type, int size);
		int			getMaxDimension(String type);
		double      getMinVolume();
		double		getMinVolume(String type);
		double      getMaxVolume();
		double		getMaxVolume(String type);
		double      getVolume();
		double		getVolume(String type);
		double      getMaxGrowthRate();
		double      getMeanGrowthRate();
		bool        isComplete();
		bool		isEmpty();
	}
}
