/*
 * Declares an enumerable list of geometry sequences that also creates sequences, either by tag and
 * sdim or from a file.
 */
using System.Collections;
using System.Collections.Generic;
namespace VelteLix
{
    public interface GeomList : ModelEntityList<GeomSequence>, ModelEntity, PrimitiveModelEntity, IEnumerable<GeomSequence>, IEnumerable, IListMove
    {
        GeomSequence create(string tag, int sdim);
        GeomSequence create(string geomTag, string meshTag, string fileName);
        void run();
        GeomSequence create(string tag, string type, int sdim);
        /// <summary>
        /// load and link take the same parameters: tags, a file name and part tags within that
        /// file.
        /// </summary>
        void load(string[] tags, string filename, string[] partTagsInFile);
        void link(string[] tags, string filename, string[] partTagsInFile);
    }
}
