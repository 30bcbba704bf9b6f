/*
 * Replays fixed sequences of calls on an X instance that build 1D, 2D or 3D models, chosen by the
 * Type passed to the constructor. A caller stores the X with SetX or setX and then calls RunX or
 * runX, which switches on the stored type. Each mesh sequence creates a model, adds shapes, builds
 * the geometry, zooms and builds the mesh. Each Poisson sequence first runs the matching mesh
 * sequence, then adds Poisson equation physics, a stationary study and a Dirichlet boundary
 * feature with an entity selection, and finally computes the study.
 */
using System;
using System.Linq;
using IxteTia.XFiles;

public class XDevAction : XRunnable {

  /// <summary>
  /// The six values pair three geometries (1D segment, 2D rectangle and circle, 3D block and cone)
  /// with either a mesh-only run or a full Poisson run; runX maps each value to one method.
  /// </summary>
  public enum Type { 
    MESH1DSEGMENT,
    MESHRECTCIRCLE,
    MESHBLOCKCONE,
    POISSON1DSEGMENT,
    POISSONRECTCIRCLE,
    POISSONBLOCKCONE
  }
  /// <summary>
  /// Set only by the constructor; the parameterless constructor leaves it at default(Type), which
  /// is MESH1DSEGMENT because that member comes first and has value 0.
  /// </summary>
  private Type type;
  /// <summary>
  /// Stays null until SetX or setX runs, so calling runX first throws NullReferenceException at the
  /// first call on x.
  /// </summary>
  private X x;

  public XDevAction() {}

  public XDevAction(Type type) { this.type = type;}

  /// <summary>
  /// Both spellings store into the same field, as RunX and runX below share one implementation, so
  /// either naming convention reaches the same code.
  /// </summary>
  public void SetX(X x) {
    setX(x);
  }

  public void setX(X x) {
    this.x = x;
  }

  public void RunX() {
    runX();
  }

  public void runX() {
    // Every enum member has a case; default is reached only by a value cast from an integer
    // outside the enum, and then nothing runs.
    switch (type) {
      case Type.MESH1DSEGMENT: {
          meshSegment();
          break;
      }
      case Type.MESHRECTCIRCLE: {
          meshCircleRectangle();
          break;
        }
      case Type.MESHBLOCKCONE: {
          meshBlockCone();
          break;
        }
      case Type.POISSON1DSEGMENT: {
          poissonSegment();
        break;
      }
      case Type.POISSONRECTCIRCLE: {
          poissonCircleRectangle();
          break;
      }
      case Type.POISSONBLOCKCONE: {
          poissonBlockCone();
          break;
        }
      default: break;
    }
  }

  /// <summary>
  /// Public, so it can be called directly as well as through runX; poissonSegment also calls it as
  /// its first step.
  /// </summary>
  public void meshSegment() {
    // Create a 1D model
    x.action("add_1d_model");
    // Selects the geometry node geom1 before the interval is added; the 2D and 3D sequences take
    // the same step right after creating their models.
    x.modelTree(new string[]{
      "//@geom/@geoms[key='geom1']/@value"
    });
    
    // Add an interval
    x.action("geom_Interval");
    x.modelTree(new string[]{
      "//@geom/@geoms[key='geom1']/@value/@feature/@features[key='i1']/@value"
    });

    // Make the interval span from -1 to 1, with intermediate points.
    XDialog dialog = x.dialog("geom_Interval_1");
    // The intervals combo is set to 'many' before the 'p' text, which here holds four
    // space-separated coordinates from -1 to 1.
    dialog.setCombo("intervals", "many");

    // Modify values.
    dialog.setText("p", "-1 -0.7 0.1 1");

    // Build interval
    x.action("geom_build_all_objects");

    // Display
    x.action("zoomextents");

    // Mesh
    x.modelTree(new string[]{
      "//@mesh/@meshes[key='mesh1']/@value"
    });
    // Runs after the mesh node mesh1 is selected; all three mesh sequences end with this same pair
    // of steps.
    x.action("mesh_build_all");
  }

  /// <summary>
  /// Private, reachable only through runX with POISSON1DSEGMENT; it calls meshSegment first so
  /// geometry and mesh exist before physics is added.
  /// </summary>
  private void poissonSegment() {
    meshSegment();

      
    // ADD PHYSICS
       
    x.modelTree(new string[]{
      "//@modelNode/@modelNodes[key='comp1']/@value"
    });
    x.action("add_physics_view");
    XDialog dialog = x.dialog("add_physics");
    // The tree name matches the model dimension; the 2D and 3D sequences use '2D_tree' and
    // '3D_tree' with the same path down to PoissonEquation.
    dialog.treeExpandPath("1D_tree", new string[]{
      "_root", 
      "mathematical", 
      "ClassicalPDEs"
    });
    dialog.treeSelect("1D_tree",new string[]{
      "PoissonEquation"
    });
    x.windowAction("add_physics","add_to_model");
    x.action("add_physics_view");
    
    // ADD STUDY
    
    x.action("add_study_view");
    dialog = x.dialog("add_study");
    dialog.treeExpandPath("analysis_tree", new string[]{
      "_root", 
      "supported_by_all"
    });
    dialog.treeSelect("analysis_tree",new string[]{
      "Stationary"
    });
    x.windowAction("add_study","add_study");
    x.action("add_study_view");

    // ADD PHYSICS PROPERTIES TO POISSON'S EQUATION
    
    x.modelTree(new string[]{
      "//@physics/@physints[key='poeq']/@value"
    });
    dialog = x.dialog("applprop_poeq__1");
    
    // ADD DIRICHLET BOUNDARY CONDITION
    x.action("applfeature_PoissonEquation_DirichletBoundary_0");
    x.modelTree(new string[]{
      "//@physics/@physints[key='poeq']/@value/@feature/@features[key='dir1']/@value"
    });
    dialog = x.dialog("applfeature_poeq_dir1_1_0_1");
    // The first argument is 0 here, 1 in the 2D sequence and 2 in the 3D sequence, one less than
    // the model dimension; {1, 4} are the entity numbers picked for dir1.
    x.select(0, new int[]{1, 4});
    
    // BUILD THE MODEL
    x.modelTree(new string[]{
      "//@study/@objects[key='std1']/@value"
    });

    dialog = x.dialog("study_view");
    // Computing comes last, after the study node std1 is selected and study_view is opened, so
    // physics, study and boundary feature are all in place by then.
    x.action("study_compute");
  }

  public void meshCircleRectangle(){
    // Create a 2D model
    x.action("add_2d_model");
    x.modelTree(new string[]{
      "//@geom/@geoms[key='geom1']/@value"
    });
    
    // Add a circle and a rectangle
    x.action("geom_Circle");
    // The geometry node is selected again between the two shape actions; meshBlockCone repeats
    // this step between its block and cone.
    x.modelTree(new string[]{
      "//@geom/@geoms[key='geom1']/@value"
    });
    x.action("geom_Rectangle");
    
    x.action("geom_build_all_objects");
    x.action("zoomextents");

    // Mesh the geometry
    x.modelTree(new string[]{
      "//@mesh/@meshes[key='mesh1']/@value"
    });
    x.action("mesh_build_all");
  }

  private void poissonCircleRectangle() {
    // Same structure as poissonSegment, with '2D_tree' and the _2 and _1 suffixes in place of the
    // 1D names.
    meshCircleRectangle();


    // ADD PHYSICS
       
    x.modelTree(new string[]{
      "//@modelNode/@modelNodes[key='comp1']/@value"
    });
    x.action("add_physics_view");
    XDialog dialog = x.dialog("add_physics");
    dialog.treeExpandPath("2D_tree", new string[]{
      "_root", 
      "mathematical", 
      "ClassicalPDEs"
    });
    dialog.treeSelect("2D_tree",new string[]{
      "PoissonEquation"
    });
    x.windowAction("add_physics","add_to_model");
    x.action("add_physics_view");
    
    // ADD STUDY
    
    x.action("add_study_view");
    dialog = x.dialog("add_study");
    dialog.treeExpandPath("analysis_tree", new string[]{
      "_root", 
      "supported_by_all"
    });
    dialog.treeSelect("analysis_tree",new string[]{
      "Stationary"
    });
    x.windowAction("add_study","add_study");
    x.action("add_study_view");

    // ADD PHYSICS PROPERTIES TO POISSON'S EQUATION
    
    x.modelTree(new string[]{
      "//@physics/@physints[key='poeq']/@value"
    });
    dialog = x.dialog("applprop_poeq__2");
    
    // ADD DIRICHLET BOUNDARY CONDITION
    x.action("applfeature_PoissonEquation_DirichletBoundary_1");
    x.modelTree(new string[]{
      "//@physics/@physints[key='poeq']/@value/@feature/@features[key='dir1']/@value"
    });
    dialog = x.dialog("applfeature_poeq_dir1_2_1_1");
    // Only the 2D sequence sets this combo to 'all' before selecting its entities.
    dialog.setCombo("appldomains_selectionset", "all");
    x.select(1, new int[]{3, 4, 5, 6, 7});
    
    // BUILD THE MODEL
    x.modelTree(new string[]{
      "//@study/@objects[key='std1']/@value"
    });

    dialog = x.dialog("study_view");
    x.action("study_compute");
  }

  public void meshBlockCone(){
    // Create a 3D model
    x.action("add_3d_model");
    x.modelTree(new string[]{
      "//@geom/@geoms[key='geom1']/@value"
    });
    
    // Add a block and a cone
    x.action("geom_Block");
    x.modelTree(new string[]{
      "//@geom/@geoms[key='geom1']/@value"
    });
    x.action("geom_Cone");

    x.action("geom_build_all_objects");
    x.action("zoomextents");

    // Mesh the geometry
    x.modelTree(new string[]{
      "//@mesh/@meshes[key='mesh1']/@value"
    });
    x.action("mesh_build_all");
  }

  private void poissonBlockCone() {
    meshBlockCone();


    // ADD PHYSICS
       
    x.modelTree(new string[]{
      "//@modelNode/@modelNodes[key='comp1']/@value"
    });
    x.action("add_physics_view");
    XDialog dialog = x.dialog("add_physics");
    dialog.treeExpandPath("3D_tree", new string[]{
      "_root", 
      "mathematical", 
      "ClassicalPDEs"
    });
    dialog.treeSelect("3D_tree",new string[]{
      "PoissonEquation"
    });
    x.windowAction("add_physics","add_to_model");
    x.action("add_physics_view");
    
    // ADD STUDY
    
    x.action("add_study_view");
    dialog = x.dialog("add_study");
    dialog.treeExpandPath("analysis_tree", new string[]{
      "_root", 
      "supported_by_all"
    });
    dialog.treeSelect("analysis_tree",new string[]{
      "Stationary"
    });
    x.windowAction("add_study","add_study");
    x.action("add_study_view");

    // ADD PHYSICS PROPERTIES TO POISSON'S EQUATION
    
    x.modelTree(new string[]{
      "//@physics/@physints[key='poeq']/@value"
    });
    dialog = x.dialog("applprop_poeq__3");
    
    // ADD DIRICHLET BOUNDARY CONDITION
    x.action("applfeature_PoissonEquation_DirichletBoundary_2");
    x.modelTree(new string[]{
      "//@physics/@physints[key='poeq']/@value/@feature/@features[key='dir1']/@value"
    });
    dialog = x.dialog("applfeature_poeq_dir1_3_2_1");
    // Thirteen entity numbers are selected with first argument 2, the largest selection of the
    // three sequences.
    x.select(2, new int[]{1, 2, 3, 4, 5, 8, 9, 10, 12, 13, 14, 15, 16});
    
    // BUILD THE MODEL
    x.modelTree(new string[]{
      "//@study/@objects[key='std1']/@value"
    });

    dialog = x.dialog("study_view");
    x.action("study_compute");
  }
}
