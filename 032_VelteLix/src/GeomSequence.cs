/*
 * Exposes one geometry sequence as pairs of accessors: the call with no argument reads a setting,
 * and the same name with an argument writes it. Most writers return the sequence itself so
 * settings chain, while filename, repairTol and the file-insertion calls return nothing and end a
 * chain. Features are created from a tag and a type, then reached one at a time or as a list, and
 * the run family acts on them. Objects are looked up by name, and objectNames lists the names that
 * lookup accepts.
 */
namespace VelteLix
{
	public interface GeomSequence : GeomContainer, GeomInfo, ModelEntity, PrimitiveModelEntity
	{
		string angularUnit();

		/// <summary>
		/// Returns the same sequence, so an expression such as angularUnit(...).lengthUnit(...)
		/// sets both units in one statement.
		/// </summary>
		VelteLix.GeomSequence angularUnit(string angularUnit);

		ModelParam inputParam();

		VelteLix.GeomSequence axisymmetric(bool isaxi);

		string current();

		VelteLix.GeomDefeature defeaturing(string tag);

		void delete(string[] obj);

		bool loaded();

		bool linked();

		VelteLix.GeomFeature create(string tag, string type);

		string filename();

		void filename(string filename);

		string tagInFile();

		VelteLix.GeomSequence tagInFile(string tag);

		string labelInFile();

		string versionInFile();

		string dateModifiedInFile();

		string commentsInFile();

		void reload();

		void relink();

		VelteLix.GeomExport export();

		void export(string filename);

		void exportFinal(string filename);

		/// <summary>
		/// Obtains all features for a GeomSequence.
		/// </summary>
		GeomFeatureList feature();

		VelteLix.GeomFeature feature(string fTag);

		string geomRep();

		VelteLix.GeomSequence geomRep(string geomrep);

		string autoRebuild();

		VelteLix.GeomSequence autoRebuild(string auto);

		/// <summary>
		/// Obtains the conversion factor if the geometry sequence geom is defined
		/// in a different length unit than the model. If the geometry was created
		/// using the same length unit as the model, 1 is obtained.
		/// </summary>
		double geomScaleFactor();

		void insertFile(string filename, string sequencename);

		void insertSequence(
			string modeltag,
			string sequencename
		);

		bool isAxisymmetric();

		string lengthUnit();

		VelteLix.GeomSequence lengthUnit(string lengthUnit);

		VelteLix.GeomObject obj(string name);

		string[] objectNames();

		ModelParam localParam();

		double repairTol();

		void repairTol(double repairtol);

		void run();

		/// <summary>
		/// run() returns nothing, but this tagged form, runCurrent, runPre and runAll return the
		/// sequence, so they can continue a chain.
		/// </summary>
		VelteLix.GeomSequence run(string fTag);

		VelteLix.GeomSequence runCurrent();

		VelteLix.GeomSequence runPre(string fTag);

		/// <summary>
		/// The two overloads differ only in the factor, an array here and a single double below.
		/// Both take the center as an array and return nothing.
		/// </summary>
		void scale(string[] obj, double[] factor, double[] center);

		void scale(string[] obj, double factor, double[] center);

		bool scaleUnitValue();

		VelteLix.GeomSequence scaleUnitValue(bool scale);

		VelteLix.GeomObjectSelectionFeatureList selection();

		VelteLix.GeomObjectSelectionFeature selection(string selTag);

		void setGeom(string fileName);

		/// <summary>
		/// Imports a GeomSequence of a part instance.
		/// </summary>
		/// <param name="partInstanceTag">
		/// The tag of the part node to import.
		/// </param>
		VelteLix.GeomSequence stepInto(string partInstanceTag);

		GeomMeasure measure();
		GeomMeasureFinal measureFinal();

		void move(string[] obj, double[] dist);

		GeomSequence runAll();
	}
}
