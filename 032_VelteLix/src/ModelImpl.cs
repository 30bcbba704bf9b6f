/*
 * Gives access to a model's features and settings. Every method forwards to APIEngine.RunMethod,
 * passing this instance, a method-name string and, for each argument, a
 * PrimitiveDataTypeSerializer tag followed by the value. The returned object is then cast to the
 * declared type. Most feature kinds come as an overload pair under one name: with no argument the
 * call yields the list object, and with a string tag it yields a single member. The class declares
 * no fields and holds no state beyond what its base gets from the constructor. Nothing here
 * enforces an order of calls.
 */
using System;

using VelteLix;
using VelteLix.Engine;
using VelteLix.PhysicsPkg;
using VelteLix.Util;


namespace VelteLix
{
	/// <summary>
	/// Model.
	/// </summary>
	public class ModelImpl : ModelEntityImpl, Model {
	

		#region Constructors

		/// <summary>
		/// Internal, so only code in this assembly can create instances; both IDs go straight to
		/// ModelEntityImpl and nothing else is set here.
		/// </summary>
		internal ModelImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) {

		}

		#endregion

		#region Methods

		/// <summary>
		/// RunMethod receives the string literal, not the C# method name, so renaming this method
		/// leaves the call unchanged while editing the string changes what is requested; the
		/// (string) cast passes null through and throws InvalidCastException for any other result
		/// type.
		/// </summary>
		public string getRennetorVersion() {
			return (string) APIEngine.RunMethod(this, "getRennetorVersion");
		}



		/// <summary>
		/// Both appFeature overloads send the same name, "appFeature", so only the argument list
		/// tells them apart: here it is empty, and below it is one STRING-tagged tag.
		/// </summary>
		public VelteLix.ApplicationPkg.AppFeatureList appFeature() {
			return (VelteLix.ApplicationPkg.AppFeatureList) APIEngine.RunMethod(this, "appFeature");
		}

		public VelteLix.ApplicationPkg.AppFeature appFeature(string tag) {
			return (VelteLix.ApplicationPkg.AppFeature) APIEngine.RunMethod(this, "appFeature", PrimitiveDataTypeSerializer.STRING, tag);
		}



		/// <summary>
		/// Casts to the same AppFeature type that appFeature(tag) returns, but sends no tag at all.
		/// </summary>
		public VelteLix.ApplicationPkg.AppFeature modelData() {
			return (VelteLix.ApplicationPkg.AppFeature) APIEngine.RunMethod(this, "modelData");
		}



		/// <summary>
		/// The format string goes as one STRING-tagged argument, and the result is read back as a
		/// string.
		/// </summary>
		public string getLastComputationTime(string format) {
			return (string) APIEngine.RunMethod(this, "getLastComputationTime", PrimitiveDataTypeSerializer.STRING, format);
		}

		/// <summary>
		/// Each value follows the tag naming its type, so a 64-bit count such as 1500 travels as
		/// LONG, 1500; sending it under INT would mislabel the value.
		/// </summary>
		public void setLastComputationTime(Int64 timeInMs) {
			APIEngine.RunMethod(this, "setLastComputationTime", PrimitiveDataTypeSerializer.LONG, timeInMs);
		}



		public Study study(string tag) {
			return (Study) APIEngine.RunMethod(this, "study", PrimitiveDataTypeSerializer.STRING, tag);
		}

		public StudyList study() {
			return (StudyList) APIEngine.RunMethod(this, "study");
		}



		/// <summary>
		/// There are three save overloads (none, filename, filename and type), all sent as "save"
		/// and told apart only by how many STRING-tagged values follow.
		/// </summary>
		public void save(string filename) {
			APIEngine.RunMethod(this, "save", PrimitiveDataTypeSerializer.STRING, filename);
		}

		public void save() {
			APIEngine.RunMethod(this, "save");
		}

		/// <summary>
		/// The arguments go in the order STRING, filename, STRING, type, so swapping the two
		/// parameters would send the type in the filename's place.
		/// </summary>
		public void save(string filename, string type) {
			APIEngine.RunMethod(this, "save", PrimitiveDataTypeSerializer.STRING, filename, PrimitiveDataTypeSerializer.STRING, type);
		}



		public IntRuleList intRule() {
			return (IntRuleList) APIEngine.RunMethod(this, "intRule");
		}

		public IntRule intRule(string tag) {
			return (IntRule) APIEngine.RunMethod(this, "intRule", PrimitiveDataTypeSerializer.STRING, tag);
		}



		public Frame frame(string tag) {
			return (Frame) APIEngine.RunMethod(this, "frame", PrimitiveDataTypeSerializer.STRING, tag);
		}

		public FrameList frame() {
			return (FrameList) APIEngine.RunMethod(this, "frame");
		}



		/// <summary>
		/// The tag overload is cast to GeomSequence, while the no-argument overload is cast to
		/// GeomList, so the two geom calls return unrelated types.
		/// </summary>
		public GeomSequence geom(string tag) {
			return (GeomSequence) APIEngine.RunMethod(this, "geom", PrimitiveDataTypeSerializer.STRING, tag);
		}

		public GeomList geom() {
			return (GeomList) APIEngine.RunMethod(this, "geom");
		}



		public Shape shape(string tag) {
			return (Shape) APIEngine.RunMethod(this, "shape", PrimitiveDataTypeSerializer.STRING, tag);
		}

		public ShapeList shape() {
			return (ShapeList) APIEngine.RunMethod(this, "shape");
		}



		public Weak weak(string tag) {
			return (Weak) APIEngine.RunMethod(this, "weak", PrimitiveDataTypeSerializer.STRING, tag);
		}

		public WeakList weak() {
			return (WeakList) APIEngine.RunMethod(this, "weak");
		}



		public PhysicsList physics() {
			return (PhysicsList) APIEngine.RunMethod(this, "physics");
		}

		public VelteLix.PhysicsPkg.Physics physics(string tag) {
			return (VelteLix.PhysicsPkg.Physics) APIEngine.RunMethod(this, "physics", PrimitiveDataTypeSerializer.STRING, tag);
		}



		public BatchFeature batch(string tag) {
			return (BatchFeature) APIEngine.RunMethod(this, "batch", PrimitiveDataTypeSerializer.STRING, tag);
		}

		public BatchList batch() {
			return (BatchList) APIEngine.RunMethod(this, "batch");
		}



		public Field field(string tag) {
			return (Field) APIEngine.RunMethod(this, "field", PrimitiveDataTypeSerializer.STRING, tag);
		}

		public FieldList field() {
			return (FieldList) APIEngine.RunMethod(this, "field");
		}



		public OdeList ode() {
			return (OdeList) APIEngine.RunMethod(this, "ode");
		}

		public Ode ode(string tag) {
			return (Ode) APIEngine.RunMethod(this, "ode", PrimitiveDataTypeSerializer.STRING, tag);
		}

		public Constr constr(string tag) {
			return (Constr) APIEngine.RunMethod(this, "constr", PrimitiveDataTypeSerializer.STRING, tag);
		}

		public ConstrList constr() {
			return (ConstrList) APIEngine.RunMethod(this, "constr");
		}

		public Coeff coeff(string tag) {
			return (Coeff) APIEngine.RunMethod(this, "coeff", PrimitiveDataTypeSerializer.STRING, tag);
		}

		public CoeffList coeff() {
			return (CoeffList) APIEngine.RunMethod(this, "coeff");
		}

		public CplList cpl() {
			return (CplList) APIEngine.RunMethod(this, "cpl");
		}

		public Cpl cpl(string tag) {
			return (Cpl) APIEngine.RunMethod(this, "cpl", PrimitiveDataTypeSerializer.STRING, tag);
		}

		public InitList init() {
			return (InitList) APIEngine.RunMethod(this, "init");
		}

		public Init init(string tag) {
			return (Init) APIEngine.RunMethod(this, "init", PrimitiveDataTypeSerializer.STRING, tag);
		}



		public ExprList variable() {
			return (ExprList) APIEngine.RunMethod(this, "variable");
		}

		public Expr variable(string tag) {
			return (Expr) APIEngine.RunMethod(this, "variable", PrimitiveDataTypeSerializer.STRING, tag);
		}



		public MaterialList material() {
			return (MaterialList) APIEngine.RunMethod(this, "material");
		}

		public Material material(string tag) {
			return (Material) APIEngine.RunMethod(this, "material", PrimitiveDataTypeSerializer.STRING, tag);
		}



		public SelectionList selection() {
			return (SelectionList) APIEngine.RunMethod(this, "selection");
		}

		public SelectionFeature selection(string tag) {
			return (SelectionFeature) APIEngine.RunMethod(this, "selection", PrimitiveDataTypeSerializer.STRING, tag);
		}



		public ViewList view() {
			return (ViewList) APIEngine.RunMethod(this, "view");
		}

		public View view(string tag) {
			return (View) APIEngine.RunMethod(this, "view", PrimitiveDataTypeSerializer.STRING, tag);
		}



		/// <summary>
		/// Like geom, a tagged mesh is a MeshSequence and the untagged call gives a MeshList.
		/// </summary>
		public MeshSequence mesh(string tag) {
			return (MeshSequence) APIEngine.RunMethod(this, "mesh", PrimitiveDataTypeSerializer.STRING, tag);
		}

		public MeshList mesh() {
			return (MeshList) APIEngine.RunMethod(this, "mesh");
		}



		public ModelNode modelNode(string tag) {
			return (ModelNode) APIEngine.RunMethod(this, "modelNode", PrimitiveDataTypeSerializer.STRING, tag);
		}

		public ModelNodeList modelNode() {
			return (ModelNodeList) APIEngine.RunMethod(this, "modelNode");
		}



		/// <summary>
		/// opt and param have no tag overload; each sends only its name and returns one object.
		/// </summary>
		public OptSequence opt() {
			return (OptSequence) APIEngine.RunMethod(this, "opt");
		}



		public ModelParam param() {
			return (ModelParam) APIEngine.RunMethod(this, "param");
		}



		public ResultFeature result(string tag) {
			return (ResultFeature) APIEngine.RunMethod(this, "result", PrimitiveDataTypeSerializer.STRING, tag);
		}

		/// <summary>
		/// The untagged call is cast to Results, not a type named like the other lists.
		/// </summary>
		public Results result() {
			return (Results) APIEngine.RunMethod(this, "result");
		}

		public ElemList elem() {
			return (ElemList) APIEngine.RunMethod(this, "elem");
		}

		public Element elem(string tag) {
			return (Element) APIEngine.RunMethod(this, "elem", PrimitiveDataTypeSerializer.STRING, tag);
		}

		public SolverSequence sol(string tag) {
			return (SolverSequence) APIEngine.RunMethod(this, "sol", PrimitiveDataTypeSerializer.STRING, tag);
		}

		public SolverSequenceList sol() {
			return (SolverSequenceList) APIEngine.RunMethod(this, "sol");
		}

		public History hist() {
			return (History) APIEngine.RunMethod(this, "hist");
		}



		public UnitSystemList unitSystem() {
			return (UnitSystemList) APIEngine.RunMethod(this, "unitSystem");
		}

		public UnitSystem unitSystem(string tag) {
			return (UnitSystem) APIEngine.RunMethod(this, "unitSystem", PrimitiveDataTypeSerializer.STRING, tag);
		}



		public ElementSetList elementSet() {
			return (ElementSetList) APIEngine.RunMethod(this, "elementSet");
		}

		public ElementSet elementSet(string tag) {
			return (ElementSet) APIEngine.RunMethod(this, "elementSet", PrimitiveDataTypeSerializer.STRING, tag);
		}



		public Coordsys coordSystem(string tag) {
			return (Coordsys) APIEngine.RunMethod(this, "coordSystem", PrimitiveDataTypeSerializer.STRING, tag);
		}

		public CoordsysList coordSystem() {
			return (CoordsysList) APIEngine.RunMethod(this, "coordSystem");
		}



		public FunctionFeatureList func() {
			return (FunctionFeatureList) APIEngine.RunMethod(this, "func");
		}

		public FunctionFeature func(string tag) {
			return (FunctionFeature) APIEngine.RunMethod(this, "func", PrimitiveDataTypeSerializer.STRING, tag);
		}

		/// <summary>
		/// The tagged savePoint overload sits further down, but it uses the same "savePoint" name
		/// and sends one STRING value.
		/// </summary>
		public SavePointDataList savePoint() {
			return (SavePointDataList) APIEngine.RunMethod(this, "savePoint");
		}

		/// <summary>
		/// Sends no arguments, and as a void method it discards whatever RunMethod returns.
		/// </summary>
		public void resetHist() {
			APIEngine.RunMethod(this, "resetHist");
		}

		public PairList pair() {
			return (PairList) APIEngine.RunMethod(this, "pair");
		}

		public Pair pair(string tag) {
			return (Pair) APIEngine.RunMethod(this, "pair", PrimitiveDataTypeSerializer.STRING, tag);
		}

		public CapeOpen capeopen() {
			return (CapeOpen) APIEngine.RunMethod(this, "capeopen");
		}



		public ProbeFeatureList probe() {
			return (ProbeFeatureList) APIEngine.RunMethod(this, "probe");
		}

		public ProbeFeature probe(string tag) {
			return (ProbeFeature) APIEngine.RunMethod(this, "probe", PrimitiveDataTypeSerializer.STRING, tag);
		}



		public FileResourceList file() {
			return (FileResourceList) APIEngine.RunMethod(this, "file");
		}

		/// <summary>
		/// Takes a name rather than a tag, but it is still sent as a single STRING value.
		/// </summary>
		public FileResource file(string name) {
			return (FileResource) APIEngine.RunMethod(this, "file", PrimitiveDataTypeSerializer.STRING, name);
		}



		/// <summary>
		/// The no-argument overload casts to UnitSystem, while the named overload casts to Model,
		/// so the two differ in return type as well as in arguments.
		/// </summary>
		public UnitSystem baseSystem() {
			return (UnitSystem) APIEngine.RunMethod(this, "baseSystem");
		}

		public Model baseSystem(string name) {
			return (Model) APIEngine.RunMethod(this, "baseSystem", PrimitiveDataTypeSerializer.STRING, name);
		}



		public SavePointData savePoint(string tag) {
			return (SavePointData) APIEngine.RunMethod(this, "savePoint", PrimitiveDataTypeSerializer.STRING, tag);
		}



		/// <summary>
		/// The getter and setter share the name "modelPath": zero arguments read the path, and one
		/// STRING argument writes it while the setter drops the result.
		/// </summary>
		public string modelPath() {
			return (string) APIEngine.RunMethod(this, "modelPath");
		}

		public void modelPath(string path) {
			APIEngine.RunMethod(this, "modelPath", PrimitiveDataTypeSerializer.STRING, path);
		}



		public string getFilePath() {
			return (string) APIEngine.RunMethod(this, "getFilePath");
		}



		public string fontFamily() {
			return (string) APIEngine.RunMethod(this, "fontFamily");
		}

		public void fontFamily(string family) {
			APIEngine.RunMethod(this, "fontFamily", PrimitiveDataTypeSerializer.STRING, family);
		}



		/// <summary>
		/// (int) is an unboxing cast, so a null result throws NullReferenceException, and a boxed
		/// value of another numeric type, such as a long, throws InvalidCastException.
		/// </summary>
		public int fontSize() {
			return (int) APIEngine.RunMethod(this, "fontSize");
		}

		/// <summary>
		/// The size is sent under the INT tag, which matches the 32-bit int parameter.
		/// </summary>
		public void fontSize(int size) {
			APIEngine.RunMethod(this, "fontSize", PrimitiveDataTypeSerializer.INT, size);
		}



		/// <summary>
		/// Both overloads unbox the result to Boolean, so a null return throws rather than yielding
		/// false.
		/// </summary>
		public Boolean disableUpdates(Boolean state) {
			return (Boolean) APIEngine.RunMethod(this, "disableUpdates", PrimitiveDataTypeSerializer.BOOLEAN, state );
		}

		public Boolean disableUpdates() {
			return (Boolean) APIEngine.RunMethod(this, "disableUpdates");
		}



		/// <summary>
		/// A reference cast, so null passes through and any non-string[] array throws
		/// InvalidCastException.
		/// </summary>
		public string[] getUsedProducts() {
			return (string[]) APIEngine.RunMethod(this, "getUsedProducts");
		}



		public Event solverEvent(string tag) {
			return (Event) APIEngine.RunMethod(this, "solverEvent", PrimitiveDataTypeSerializer.STRING, tag);
		}

		public EventList solverEvent() {
			return (EventList) APIEngine.RunMethod(this, "solverEvent");
		}

		public Group group(string tag) {
			return (Group) APIEngine.RunMethod(this, "group", PrimitiveDataTypeSerializer.STRING, tag);
		}

		public GroupList group() {
			return (GroupList) APIEngine.RunMethod(this, "group");
		}

		public ExtraDimList extraDim() {
			return (ExtraDimList) APIEngine.RunMethod(this, "extraDim");
		}

		public ExtraDimFeature extraDim(string tag) {
			return (ExtraDimFeature) APIEngine.RunMethod(this, "extraDim", PrimitiveDataTypeSerializer.STRING, tag);
		}

		public MultiphysicsCouplingList multiphysics() {
			return (MultiphysicsCouplingList) APIEngine.RunMethod(this, "multiphysics");
		}

		public BEMFeatureList bem() {
			return (BEMFeatureList) APIEngine.RunMethod(this, "bem");
		}

		public BEMFeature bem(string tag) {
			return (BEMFeature) APIEngine.RunMethod(this, "bem", PrimitiveDataTypeSerializer.STRING, tag);
		}

		public MultiphysicsCoupling multiphysics(string tag) {
			return (MultiphysicsCoupling) APIEngine.RunMethod(this, "multiphysics", PrimitiveDataTypeSerializer.STRING, tag);
		}

		/// <summary>
		/// Returns the same ProbeFeatureList and ProbeFeature types as probe(), but sends the name
		/// "massProp".
		/// </summary>
		public ProbeFeatureList massProp() {
			return (ProbeFeatureList) APIEngine.RunMethod(this, "massProp");
		}

		public ProbeFeature massProp(string tag) {
			return (ProbeFeature) APIEngine.RunMethod(this, "massProp", PrimitiveDataTypeSerializer.STRING, tag);
		}

		#endregion
	}
}
