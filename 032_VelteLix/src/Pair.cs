/*
 * Sets up a pairing whose two sides come from source() and destination(). Every writer returns the
 * Pair so settings chain, and each has a reader with no argument beside it. The name calls take a
 * direction flag, and swap takes no arguments and returns the Pair.
 */

namespace VelteLix
{
	public interface Pair : ModelEntity, PrimitiveModelEntity, SelectionContainer
	{
		/// <summary>
		/// Sets the type of the Pair node.
		/// </summary>
		Pair type(
			string type
		);

		/// <summary>
		/// Obtains the type of the Pair node.
		/// </summary>
		string type();

		Pair pairName(
			string name
		);

		/// <summary>
		/// Obtains the Pair name of a Pair interface, which is a string that is
		/// used to identify the operator and nonlocal coupling variable in the
		/// equations.
		/// </summary>
		string pairName();

		/// <summary>
		/// Sets the source frame for the pair.
		/// </summary>
		Pair srcFrame(
			string frame
		);

		/// <summary>
		/// Obtains the source frame for the pair.
		/// </summary>
		string srcFrame();

		/// <summary>
		/// Sets the destination frame for the pair.
		/// </summary>
		Pair dstFrame(
			string frame
		);

		/// <summary>
		/// Obtains the destination frame for the pair.
		/// </summary>
		string dstFrame();

		/// <summary>
		/// Sets the search method for the pair.
		/// </summary>
		Pair searchMethod(
			string method
		);

		/// <summary>
		/// Obtains the search method for the pair.
		/// </summary>
		string searchMethod();

		Pair manualDist(
			bool manual
		);

		bool manualDist();

		/// <summary>
		/// Distance and tolerance are passed and returned as strings, not doubles, so a value such
		/// as "0.1" is written as text.
		/// </summary>
		Pair searchDist(
			string dist
		);

		/// <summary>
		/// Obtains the search distance for the pair.
		/// </summary>
		string searchDist();

		Pair searchTol(
			string tol
		);

		/// <summary>
		/// Obtains the search tolerance for the pair.
		/// </summary>
		string searchTol();

		Pair swap();

		/// <summary>
		/// Obtains the name of the operator or nonlocal coupling variable that
		/// will result from the mapping from src to
		/// dst if src2dest is set to true,
		/// or the name of the operator or nonlocal coupling variable that will
		/// result from the mapping from the dst to
		/// src if src2dest is set to
		/// false.
		/// </summary>
		string opName(bool src2dst);

		/// <summary>
		/// Obtains the name, in the *.mph file, of the operator or nonlocal
		/// coupling variable that will result from the mapping from src to
		/// dst if
		/// src2dest is set to true, or the name of the
		/// operator or nonlocal coupling variable that will result from the
		/// mapping from dst to
		/// src if src2dest is set to false.
		/// </summary>
		string mphOpName(bool src2dst);

		/// <summary>
		/// Like opName and mphOpName, gapName takes a bool that picks the mapping direction: true
		/// for source to destination, false for the reverse.
		/// </summary>
		string gapName(bool src2dst);

		bool hasAutoSelection();

		/// <summary>
		/// manualSelection writes a flag and returns the Pair, while hasAutoSelection only reports.
		/// Reading the manual flag back is a separate call.
		/// </summary>
		Pair manualSelection(bool manualSelection);

		bool manualSelection();

		string inContactName();

		LocalSelection source();

		LocalSelection destination();
	}
}
