/*
 * Pairs an NCardPanel with the ViewTag and ViewContainer strings that accompany it.
 */
namespace Rennetor.NData
{
	public class NWidgetAdded
	{
		public NCardPanel Card
		{ get; set; }

		public string ViewTag
		{ get; set; }

		public string ViewContainer
		{ get; set; }
	}
}
