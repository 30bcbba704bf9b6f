/*
 * A typed list of Ode entities, with all behaviour inherited from GenericModelEntityListImpl.
 */
using VelteLix.Engine;


namespace VelteLix
{
public class OdeListImpl : VelteLix.GenericModelEntityListImpl<VelteLix.Ode>,OdeList {

internal OdeListImpl(int ModelID, int ObjectID):base(ModelID, ObjectID)
{ 
}

}

}
