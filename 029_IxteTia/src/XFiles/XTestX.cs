/*
 * Scripted UI session that takes a model from empty to a computed result through the X instance
 * given by SetX. It adds a block and a cone to geom1, builds the geometry and zooms to extents,
 * builds mesh1, adds a Poisson equation interface with a stationary study through the model
 * wizard, adds a Dirichlet boundary feature, makes a selection and runs the study. Model tree
 * nodes are addressed by path strings keyed by tag. SetX must be called before RunX, as
 * XPlayer.RunXFile does.
 */
using System.Xml.Linq;
namespace IxteTia.XFiles
{
    public class XTestX : XRunnable
    {
        /// <summary>
        /// Null until SetX is called; RunX dereferences it on its first line.
        /// </summary>
        private X x;

        public void RunX()
        {
            XDialog dlg = x.dialog("selector");
            dlg.widgetAction("selector", "finish");

            x.modelTree(new string[]{"//@geom/@geoms[key=\'geom1\']/@value"});

            dlg = x.dialog("settings");

            x.action("geom_Block");
            x.modelTree(new string[]{"//@geom/@geoms[key=\'geom1\']/@value/@feature/@features[key=\'blk1\']/@value"});

            dlg = x.dialog("settings");

            x.modelTree(new string[]{"//@geom/@geoms[key=\'geom1\']/@value"});

            dlg = x.dialog("settings");

            x.action("geom_Cone");

            x.modelTree(new string[]{"//@geom/@geoms[key=\'geom1\']/@value/@feature/@features[key=\'cone1\']/@value"});

            dlg = x.dialog("settings");

            x.action("geom_build_all_objects");

            x.action("zoomextents");

            x.modelTree(new string[]{"//@mesh/@meshes[key=\'mesh1\']/@value"});

            dlg = x.dialog("settings");

            x.action("mesh_build_all");

            x.modelTree(new string[]{"//@modelNode/@modelNodes[key=\'comp1\']/@value"});

            dlg = x.dialog("settings");

            x.action("modnav_physics");

            dlg = x.dialog("modelwizard");

            dlg.treeExpandPath("3D_tree", new string[]{"_root", "mathematical", "ClassicalPDEs"});

            dlg.treeSelect("3D_tree", new string[]{"PoissonEquation"});

            dlg.widgetAction("selector", "next");

            dlg.treeExpandPath("analysis_tree", new string[]{"_root", "supported_by_all"});

            dlg.treeSelect("analysis_tree", new string[]{"Stationary"});

            dlg.widgetAction("selector", "finish");

            x.modelTree(new string[]{"//@physics/@physints[key=\'poeq\']/@value"});

            dlg = x.dialog("settings");

            x.action("applfeature_PoissonEquation_DirichletBoundary_2");

            x.modelTree(new string[]{"//@physics/@physints[key=\'poeq\']/@value/@feature/@features[key=\'dir1\']/@value"});

            dlg = x.dialog("settings");

            // Passes 2 and thirteen numbers to x.select while the dir1 node is the one last opened
            // in the model tree.
            x.select(2, new int[]{1, 2, 3, 4, 5, 8, 9, 10, 12, 13, 14, 15, 16});

            x.modelTree(new string[]{"//@study/@objects[key=\'std1\']/@value"});

            dlg = x.dialog("settings");

            x.action("study_compute");
        }

        public void SetX(X x)
        {
            this.x = x;
        }
    }
}
