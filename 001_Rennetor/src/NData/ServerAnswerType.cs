/*
 * Three outcomes of a server answer: conflict, locked or success.
 */
namespace Rennetor.NData
{
	public enum ServerAnswerType
	{
		CONFLICT,
		LOCKED,
		SUCCESS
	}
}
