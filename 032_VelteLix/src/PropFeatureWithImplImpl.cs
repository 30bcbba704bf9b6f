/*
 * Adds no members and inherits all behaviour from PropFeatureImpl.
 */
using VelteLix.Engine;


namespace VelteLix
{
public class PropFeatureWithImplImpl : VelteLix.PropFeatureImpl,PropFeatureWithImpl {

internal PropFeatureWithImplImpl(int ModelID, int ObjectID):base(ModelID, ObjectID)
{ 
}

}

}
