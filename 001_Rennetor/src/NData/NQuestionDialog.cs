/*
 * Describes a question dialog whose settings are held as strings and converted to the nested enums
 * on demand. GetButton maps QuestionType and GetIcon maps Icon. GetDefaultAnswer and
 * GetEscapeAnswer map the answer names. For custom dialogs, GetCustomResult turns a Yes, No or
 * Cancel result into the matching entry of ButtonNames.
 */
using System;

namespace Rennetor.NData
{
	public class NQuestionDialog : NDialog
	{
		public enum Button
		{
			YES_NO,
			YES_NO_CANCEL,
			OK_CANCEL,
			Custom
		}

		public enum DlgImage
		{
			ERROR,
			INFORMATION,
			QUESTION,
			WARNING
		}

		public enum Result
		{
			YES,
			NO,
			OK,
			CANCEL,
			CUSTOM1,
			CUSTOM2,
			CUSTOM3
		}

		public string Title
		{ get; set; }

		public string Question
		{ get; set; }

		public string QuestionType
		{ get; set; }

		public string EscapeAnswer
		{ get; set; }

		public string DefaultAnswer
		{ get; set; }

		public string[] ButtonNames
		{ get; set; }

		public string[] ButtonDescriptions
		{ get; set; }

		public string Icon
		{ get; set; }

		public DlgImage GetIcon()
		{
			// A null Icon falls back to QUESTION; otherwise the parse is case-sensitive, so
			// "warning" throws ArgumentException where "WARNING" works.
			if (Icon == null)
			{
				return DlgImage.QUESTION;
			}

			return (DlgImage) Enum.Parse(typeof (DlgImage), Icon);
		}

		public Button GetButton()
		{
			if ("YES_NO".Equals(QuestionType))
			{
				return Button.YES_NO;
			}
			// "NO_YES" is accepted too and gives the same YES_NO value, so callers of this method
			// see no difference between the two.
			if ("NO_YES".Equals(QuestionType))
			{
				return Button.YES_NO;
			}
			if ("YES_NO_CANCEL".Equals(QuestionType))
			{
				return Button.YES_NO_CANCEL;
			}
			if ("OK_CANCEL".Equals(QuestionType))
			{
				return Button.OK_CANCEL;
			}
			if ("CUSTOM".Equals(QuestionType))
			{
				return Button.Custom;
			}
			// All checks above are exact and case-sensitive; the message tells a null type apart
			// from an unknown one.
			var error = QuestionType != null ? "Unknown question type: '" + QuestionType + "'." : "Question type is null.";
			throw new ArgumentException(error);
		}

		public Result GetDefaultAnswer()
		{
			// Case-sensitive parse of the stored name, e.g. "CANCEL" gives CANCEL; a null
			// DefaultAnswer throws ArgumentNullException.
			return (Result) Enum.Parse(typeof (Result), DefaultAnswer);
		}

		public Result GetEscapeAnswer()
		{
			return (Result) Enum.Parse(typeof (Result), EscapeAnswer);
		}

		public bool IsCustomDialog()
		{
			// Same test as the CUSTOM branch of GetButton, but returns false instead of throwing
			// for other types.
			return "CUSTOM".Equals(QuestionType);
		}

		/// <summary>
		/// Maps result names by position: "Yes" to ButtonNames[0], "No" to [1], "Cancel" to [2];
		/// with {"Retry","Skip","Abort"}, "No" gives "Skip". ButtonNames needs three entries for
		/// Cancel, and any other result throws.
		/// </summary>
		public string GetCustomResult(string dialogResult)
		{
			if (dialogResult.Equals("Yes"))
			{
				return ButtonNames[0];
			}
			if (dialogResult.Equals("No"))
			{
				return ButtonNames[1];
			}
			if (dialogResult.Equals("Cancel"))
			{
				return ButtonNames[2];
			}
			var error = "Unknown dialog result type: '" + dialogResult + "'.";
			throw new ArgumentException(error);
		}
	}
}
