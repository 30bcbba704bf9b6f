/*
 * Three outcomes of a service answer: unauthorized, failure or success.
 */
namespace Rennetor.NData
{
	public enum ServiceAnswerType
	{
		UNAUTHORIZED,
		FAILURE,
		SUCCESS
	}
}
