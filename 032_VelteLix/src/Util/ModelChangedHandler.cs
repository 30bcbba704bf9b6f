/*
 * Declares a handler that receives a ModelChangeInfo through HandleModelChangeOnServer; the
 * reaction is up to each implementation.
 */
namespace VelteLix.Util
{

	public interface ModelChangedHandler
	{

	  void HandleModelChangeOnServer(ModelChangeInfo modelChangeInfo);
	}

}
