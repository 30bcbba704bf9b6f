/*
 * Acts as the root of the scripting model, where most kinds of node come as a pair of overloads:
 * the call with no argument returns the list for that kind, and the call with a tag returns one
 * member. Geometry sequences, parameters and pairs come back as the GeomSequence, ModelParam and
 * Pair interfaces, so work on them goes on through those types. Some entries, such as opt, param
 * and hist, have only the untagged form. Saving, paths, fonts, update suspension and the recorded
 * computation time belong to the model itself.
 */
namespace VelteLix
{
	public interface Model : ModelEntity, PrimitiveModelEntity
	{
		string getRennetorVersion();

		ApplicationPkg.AppFeatureList appFeature();
		ApplicationPkg.AppFeature appFeature(string tag);
		ApplicationPkg.AppFeature modelData();

		/// <summary>
		/// The time is written as whole milliseconds in a long, for example 90000, and read back as
		/// a string shaped by the format argument. The getter and setter therefore do not exchange
		/// the same type.
		/// </summary>
		string getLastComputationTime(string format);

		void setLastComputationTime(
			long timeInMs
		);

		Study study(string tag);

		StudyList study();

		/// <summary>
		/// Three overloads take no argument, a filename, or a filename plus a type string. All
		/// return nothing, so no result is reported through a return value.
		/// </summary>
		void save(string filename);
		void save();
		void save(string filename, string type);

		IntRuleList intRule();

		IntRule intRule(string tag);

		Frame frame(string tag);

		FrameList frame();

		GeomSequence geom(string tag);

		GeomList geom();

		Shape shape(string tag);

		ShapeList shape();

		Weak weak(string tag);

		WeakList weak();

		PhysicsList physics();

		PhysicsPkg.Physics physics(string tag);

		BatchFeature batch(string tag);

		BatchList batch();

		Field field(string tag);

		FieldList field();

		OdeList ode();

		Ode ode(string tag);

		Constr constr(string tag);

		ConstrList constr();

		Coeff coeff(string tag);

		CoeffList coeff();

		CplList cpl();

		Cpl cpl(string tag);

		InitList init();

		Init init(string tag);

		ExprList variable();

		Expr variable(string tag);

		MaterialList material();

		Material material(string tag);

		SelectionList selection();

		SelectionFeature selection(string tag);

		ViewList view();

		View view(string tag);

		MeshSequence mesh(string tag);

		MeshList mesh();

		ModelNode modelNode(string tag);

		ModelNodeList modelNode();

		OptSequence opt();

		ModelParam param();

		ResultFeature result(string tag);

		Results result();

		ElemList elem();

		Element elem(string tag);

		SolverSequence sol(string tag);

		SolverSequenceList sol();

		History hist();

		UnitSystemList unitSystem();

		UnitSystem unitSystem(string tag);

		ElementSetList elementSet();

		ElementSet elementSet(string tag);

		Coordsys coordSystem(string tag);

		CoordsysList coordSystem();

		FunctionFeatureList func();

		FunctionFeature func(string tag);

		SavePointDataList savePoint();

		void resetHist();

		PairList pair();

		Pair pair(string tag);

		/// <summary>
		/// Obtains the CapeOpen interface for the model.
		/// </summary>
		CapeOpen capeopen();

		/// <summary>
		/// Obtains all probe features for a Model.
		/// </summary>
		ProbeFeatureList probe();

		ProbeFeature probe(string tag);

		/// <summary>
		/// Gets all file resources for a Model.
		/// </summary>
		FileResourceList file();

		/// <summary>
		/// The file resource with the name name.
		/// </summary>
		FileResource file(string name);

		UnitSystem baseSystem();

		/// <summary>
		/// The reader returns a UnitSystem, but this writer returns the Model, so a base system can
		/// be set inside a chain of model calls.
		/// </summary>
		Model baseSystem(string name);

		SavePointData savePoint(string tag);

		string modelPath();

		void modelPath(string path);

		string getFilePath();

		string fontFamily();

		void fontFamily(string family);

		int fontSize();

		void fontSize(int size);

		/// <summary>
		/// The setter takes the new state and returns a bool. The overload below reads the state
		/// without changing it.
		/// </summary>
		bool disableUpdates(
			bool state
		);

		bool disableUpdates();

		string[] getUsedProducts();

		/// <summary>
		/// Obtains a event interface for a solver with the tag
		/// EventTag referring to the event node solverEvent. The Event interface
		/// implements the CDomain interface.
		/// </summary>
		Event solverEvent(string tag);

		/// <summary>
		/// Obtains all solver-level events for a Model.
		/// </summary>
		EventList solverEvent();

		Group group(string tag);
		GroupList group();

		ExtraDimList extraDim();
		ExtraDimFeature extraDim(string tag);

		PhysicsPkg.MultiphysicsCouplingList multiphysics();

		/// <summary>
		/// Obtains all boundary element method (BEM) features for a model.
		/// </summary>
		BEMFeatureList bem();

		/// <summary>
		/// Obtains the boundary element method (BEM) feature BEMTag.
		/// </summary>
		BEMFeature bem(string tag);

		/// <summary>
		/// Obtains the physics interface for the multiphysics coupling node named nodename.
		/// </summary>
		PhysicsPkg.MultiphysicsCoupling multiphysics(
			string tag
		);

		/// <summary>
		/// Obtains all probe_massprop nodes for a Model.
		/// </summary>
		ProbeFeatureList massProp();

		/// <summary>
		/// Mass-property nodes use the same ProbeFeatureList and ProbeFeature types as probe(), so
		/// code written for probe features also accepts them.
		/// </summary>
		ProbeFeature massProp(string tag);
	}
}
