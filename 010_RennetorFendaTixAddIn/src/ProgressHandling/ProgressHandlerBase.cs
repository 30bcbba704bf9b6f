/*
 * Routes text commands, given as a string array whose first element is a desktop tag and second an
 * action name, to static events that a progress UI can subscribe to, and answers each call with a
 * string. A stop request registered through AddStopCall is kept per tag in a shared dictionary. It
 * is reported back on each later ProgressChange call for that tag until a finished, cancel or
 * progressStopped action removes it. The events are static, so every subscriber receives calls for
 * all desktop tags.
 */
using System.Collections.Generic;
using Globalization = System.Globalization;
using Text = System.Text;

namespace Rennetor.FendaTix.AddIn.ProgressHandling
{
	public class ProgressHandlerBase
	{
		public delegate void JavaIsStartedHandler(string desktop);
		public static event JavaIsStartedHandler JavaIsStarted;

		public delegate void ProgressCancelButtonVisibilityUpdatedHandler(string desktopTag, bool visible);
		public static event ProgressCancelButtonVisibilityUpdatedHandler ProgressCancelButtonVisibilityUpdated;

		public delegate void ProgressCanceledHandler(string desktopTag);
		public static event ProgressCanceledHandler ProgressCanceled;

		public delegate void ProgressDescriptionUpdatedHandler(string desktopTag, string text);
		public static event ProgressDescriptionUpdatedHandler ProgressDescriptionUpdated;

		public delegate void ProgressFinishedHandler(string desktopTag);
		public static event ProgressFinishedHandler ProgressFinished;

		public delegate void ProgressLabelUpdatedHandler(string desktopTag, int row, int column, string label);
		public static event ProgressLabelUpdatedHandler ProgressLabelUpdated;

		public delegate void ProgressLogUpdatedHandler(string desktopTag, string text);
		public static event ProgressLogUpdatedHandler ProgressLogUpdated;

		public delegate void ProgressStartedHandler(string desktopTag, int start, int end, string title);
		public static event ProgressStartedHandler ProgressStarted;

		public delegate void ProgressStopButtonVisibilityUpdatedHandler(string desktopTag, int row, bool visible);
		public static event ProgressStopButtonVisibilityUpdatedHandler ProgressStopButtonVisibilityUpdated;

		public delegate void ProgressUpdatedHandler(string desktopTag, int progress);
		public static event ProgressUpdatedHandler ProgressUpdated;

		/// <summary>
		/// Maps a desktop tag to the row passed to AddStopCall; each tag holds one row, and a later
		/// AddStopCall for the same tag replaces it.
		/// </summary>
		private static Dictionary<string, int> _stopDictionary = new Dictionary<string, int>();

		/// <summary>
		/// Returns "stop;&lt;row&gt;" when a stop is pending for the tag. Otherwise it returns
		/// bool.ToString() of the flag: "True" after any recognized action, "False" when fewer than
		/// two arguments arrive or the action is unknown. Malformed arguments for a recognized
		/// action throw ArgumentException or a parse exception to the caller.
		/// </summary>
		public static string ProgressChange(string[] args)
		{
			var canceled = false;


			try
			{
				// Without an action there is no tag either, so the stop dictionary is not
				// consulted.
				if (args.Length <= 1)
				{
					return canceled.ToString();
				}

				var desktop = args[0];
				var progAction = args[1];
				// A fixed en-US culture makes a value such as "0.5" parse with a dot as decimal
				// separator whatever the machine culture is.
				var culture = new Globalization.CultureInfo("en-US");

				switch (progAction)
				{
					case "progressUpdated":
						if (args.Length != 3)
						{
							throw new System.ArgumentException("Wrong number of arguments provided with progressUpdated.");
						}
						double progress;

						if (!double.TryParse(args[2], Globalization.NumberStyles.Float, culture, out progress))
						{
							throw new System.ArgumentException("The progress value provided with progressUpdated can't be parsed to double. Value=" + args[2]);
						}

						if (ProgressUpdated != null)
						{
							// Scales a 0 to 1 fraction to a percent and truncates, so "0.456"
							// gives 45; this matches the 0 to 100 range announced on started.
							ProgressUpdated(desktop, (int)(progress * 100));
						}

						canceled = true;

						break;
					case "progressDescriptionUpdated":
						if (args.Length < 3)
						{
							throw new System.ArgumentException("Wrong number of arguments provided with progressDescriptionUpdated.");
						}
						// Arguments from index 2 on are rejoined with commas, so args [tag,
						// action, "a", "b"] yield the text "a,b".
						var newText = new Text.StringBuilder();
						newText.Append(args[2]);
						for (var ii = 3; ii < args.Length; ii++)
						{
							newText.Append(",");
							newText.Append(args[ii]);
						}
						if (ProgressDescriptionUpdated != null)
						{
							ProgressDescriptionUpdated(desktop, newText.ToString());
						}
						canceled = true;
						break;
					case "progressLogUpdated":
						if (args.Length < 3)
						{
							throw new System.ArgumentException("Wrong number of arguments provided with progressLogUpdated.");
						}
						var logText = new Text.StringBuilder();
						logText.Append(args[2]);
						for (var ii = 3; ii < args.Length; ii++)
						{
							logText.Append(",");
							logText.Append(args[ii]);
						}
						if (ProgressLogUpdated != null)
						{
							ProgressLogUpdated(desktop, logText.ToString());
						}
						canceled = true;
						break;
					case "started":
						if (ProgressStarted != null)
						{
							// Always announces a fixed 0 to 100 range with an empty title.
							ProgressStarted(desktop, 0, 100, "");
						}
						canceled = true;
						break;
					case "finished":
						// The stop entry is removed before the check at the end of the method, so
						// finished, cancel and progressStopped calls never answer with a stop
						// command.
						RemoveStopCall(desktop);
						if (ProgressFinished != null)
						{
							ProgressFinished(desktop);
						}
						canceled = true;
						break;
					case "progressLabelUpdated":
						if (args.Length < 5)
						{
							throw new System.ArgumentException("Wrong number of arguments provided with progressLabelUpdated.");
						}
						var varText = new Text.StringBuilder();
						// args[2] and args[3] are row and column, read with int.Parse, which
						// throws on non-numeric text; the label is args from index 4 on, rejoined
						// with commas.
						varText.Append(args[4]);
						for (var ii = 5; ii < args.Length; ii++)
						{
							varText.Append(",");
							varText.Append(args[ii]);
						}
						if (ProgressLabelUpdated != null)
						{
							ProgressLabelUpdated(desktop, int.Parse(args[2]), int.Parse(args[3]), varText.ToString());
						}
						canceled = true;
						break;
					case "stopButtonVisibilityUpdated":
						if (args.Length != 4)
						{
							throw new System.ArgumentException("Wrong number of arguments provided with stopButtonVisibilityUpdated.");
						}
						if (ProgressStopButtonVisibilityUpdated != null)
						{
							ProgressStopButtonVisibilityUpdated(desktop, int.Parse(args[2]), bool.Parse(args[3]));
						}
						canceled = true;
						break;
					case "cancelButtonVisibilityUpdated":
						if (args.Length != 3)
						{
							throw new System.ArgumentException("Wrong number of arguments provided with cancelButtonVisibilityUpdated.");
						}

						bool visible;
						// Throws unless the text parses as a boolean, so only forms of true or
						// false pass.
						if (!bool.TryParse(args[2].ToLower(culture), out visible))
						{
							throw new System.ArgumentException("Arguments provided with cancelButtonVisibilityUpdated could not be parsed as boolean.");
						}

						if (ProgressCancelButtonVisibilityUpdated != null)
						{
							ProgressCancelButtonVisibilityUpdated(desktop, visible);
						}
						canceled = true;
						break;
					case "cancel":
						RemoveStopCall(desktop);
						if (ProgressCanceled != null)
						{
							ProgressCanceled(desktop);
						}
						canceled = true;
						break;
					case "javaIsStarted":
						if (JavaIsStarted != null)
						{
							JavaIsStarted(desktop);
						}
						canceled = true;
						break;
					case "progressStopped":
						RemoveStopCall(desktop);
						canceled = true;
						break;
				}


				
				// Checked after every action, recognized or not, so a pending stop overrides the
				// True/False answer; after AddStopCall("d", 3), a progressUpdated call for "d"
				// returns "stop;3".
				if (_stopDictionary.ContainsKey(desktop))
				{
					return ("stop;" + _stopDictionary[desktop]);
				}
			}
			catch (System.Exception)
			{
				throw;
			}

			return canceled.ToString();
		}

		/// <summary>
		/// Registers or replaces the stop row for a tag; returns false only if the dictionary write
		/// throws, for example for a null tag.
		/// </summary>
		public static bool AddStopCall(string desktopTag, int row)
		{
			try
			{
				_stopDictionary[desktopTag] = row;
				return true;
			}
			catch (System.Exception)
			{
				return false;
			}
		}

		public static void RemoveStopCall(string desktopTag)
		{
			if (_stopDictionary.ContainsKey(desktopTag))
			{
				_stopDictionary.Remove(desktopTag);
			}
		}
	}
}
