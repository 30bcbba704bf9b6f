/*
 * Looks up stored geometry for a body by walking three nested dictionary levels, keyed in turn by
 * context data, component id and body id.
 */
namespace Rennetor.CadInterface.Associativity
{
    class CADAssocHandler
    {
        /// <summary>
        /// From geomContextToComponentMap work out if we already have the geometry entry we require.
        /// </summary>
        /// <returns>A populated GeomEntityDictionary if we have already have that body stored else it is empty.</returns>
        public static GeomEntityDictionary RetrieveGeomEntityDictionary(GeomContextDataDictionary geomContextDataDictionary,
                                                         byte[] contextData,
                                                         byte[] componentId,
                                                         byte[] bodyId)
        {
            // Null is also the result for a null or empty top-level dictionary.
            GeomEntityDictionary oGeomBodies = null;

            if ((geomContextDataDictionary != null) 
                && (geomContextDataDictionary.Count > 0))
            {
                if (geomContextDataDictionary.ContainsKey(contextData))
                {
                    // Every component dictionary and body dictionary is visited without breaking
                    // out, so when several hold the same body id the last one found wins. If no
                    // level matches, the result stays null.
                    foreach (GeomComponentDictionary geomCompDict in geomContextDataDictionary[contextData])
                    {
                        if (geomCompDict.ContainsKey(componentId))
                        {
                            foreach (GeomBodyDictionary geomBodyDict in geomCompDict[componentId])
                            {
                                if (geomBodyDict.ContainsKey(bodyId))
                                {
                                    oGeomBodies = geomBodyDict[bodyId];
                                }
                            }
                        }
                    }
                }
            }

            return oGeomBodies;
        }
    }
}
