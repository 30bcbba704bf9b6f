/*
 * Queries and edits a frame entity through APIEngine.RunMethod, passing this object as the target
 * and the method's own name as the engine command. The settable values geom, coord and sorder pair
 * an empty-argument reader with a writer that returns Frame, and the rest are read-only. Related
 * frames come back from geometryFrame, materialFrame, meshFrame and spatialFrame, with matching
 * bool checks for each. sshape gives one FrameFeature by tag or the whole FrameFeatureList.
 */
using System;
using VelteLix.Engine;
using VelteLix.Util;

namespace VelteLix
{
    public class FrameImpl : ModelEntityImpl, Frame
    {
        internal FrameImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) { }
        public FrameFeature sshape(String tag)
        {
            return (FrameFeature)APIEngine.RunMethod(this, "sshape", new object[] { CommandFlags.NONE, tag });
        }
        public FrameFeatureList sshape()
        {
            return (FrameFeatureList)APIEngine.RunMethod(this, "sshape", new object[] {  });
        }
        public Frame geom(String gtag)
        {
            return (Frame)APIEngine.RunMethod(this, "geom", new object[] { CommandFlags.NONE, gtag });
        }
        public String geom()
        {
            return (String)APIEngine.RunMethod(this, "geom", new object[] {  });
        }
        public String[] coord()
        {
            return (String[])APIEngine.RunMethod(this, "coord", new object[] {  });
        }
        public Frame coord(String[] coordlist)
        {
            return (Frame)APIEngine.RunMethod(this, "coord", new object[] { CommandFlags.ARRAY, coordlist });
        }
        public Frame coord(int pos, String coord)
        {
            // Changes one coordinate name at an int position flagged MULTIPLE, whereas
            // coord(String[]) replaces the whole list in one ARRAY-flagged value.
            return (Frame)APIEngine.RunMethod(this, "coord", new object[] { CommandFlags.MULTIPLE, pos, CommandFlags.NONE, coord });
        }
        public bool isGeometryFrame()
        {
            // Because this unboxes to bool, a null engine result throws NullReferenceException
            // instead of giving false.
            return (bool)APIEngine.RunMethod(this, "isGeometryFrame", new object[] {  });
        }
        public int sorder()
        {
            return (int)APIEngine.RunMethod(this, "sorder", new object[] {  });
        }
        public Frame sorder(int order)
        {
            return (Frame)APIEngine.RunMethod(this, "sorder", new object[] { CommandFlags.MULTIPLE, order });
        }
        public Frame geometryFrame()
        {
            // Casting null to Frame gives null, so callers receive null if the engine returns no
            // object, and a non-Frame object throws InvalidCastException.
            return (Frame)APIEngine.RunMethod(this, "geometryFrame", new object[] {  });
        }
        public String identifier()
        {
            return (String)APIEngine.RunMethod(this, "identifier", new object[] {  });
        }
        public String varNameSuffix()
        {
            return (String)APIEngine.RunMethod(this, "varNameSuffix", new object[] {  });
        }
        public bool isMaterialFrame()
        {
            return (bool)APIEngine.RunMethod(this, "isMaterialFrame", new object[] {  });
        }
        public bool isMeshFrame()
        {
            return (bool)APIEngine.RunMethod(this, "isMeshFrame", new object[] {  });
        }
        public Frame materialFrame()
        {
            return (Frame)APIEngine.RunMethod(this, "materialFrame", new object[] {  });
        }
        public Frame meshFrame()
        {
            return (Frame)APIEngine.RunMethod(this, "meshFrame", new object[] {  });
        }
        public bool isSpatialFrame()
        {
            return (bool)APIEngine.RunMethod(this, "isSpatialFrame", new object[] {  });
        }
        public Frame spatialFrame()
        {
            return (Frame)APIEngine.RunMethod(this, "spatialFrame", new object[] {  });
        }
        public String[] inPlaneCoord()
        {
            // Unlike coord, inPlaneCoord has no writer here.
            return (String[])APIEngine.RunMethod(this, "inPlaneCoord", new object[] {  });
        }
    }
}
