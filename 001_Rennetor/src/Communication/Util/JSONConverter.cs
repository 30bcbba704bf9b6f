/*
 * Parses JSON object text by recursive descent over one string, with a single read position that
 * each reader moves past whatever it consumed. fromJSON creates a converter, reads one value and
 * requires that value to be an object that runs to the end of the text. readValue calls itself for
 * nested objects and arrays, and readString reads both keys and string values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Rennetor.Communication.Util
{
	/// <summary>
	/// Converts the JSON text of service answers. Objects become dictionaries whose keys are
	/// looked up ignoring case, arrays become lists, and strings, numbers and booleans are kept
	/// as their text.
	/// </summary>
	public class JSONConverter
	{
		private readonly string json;
		/// <summary>
		/// Index of the next unread character; each reader leaves it just after the text it read.
		/// </summary>
		private int pos;

		private JSONConverter(string json) {
			this.json = json;
		}

		/// <summary>
		/// Parses a JSON object. Returns null for null or empty text.
		/// </summary>
		public static Dictionary<string, object> fromJSON(string json) {
			if (json == null || json.Trim().Length == 0) {
				return null;
			}
			JSONConverter converter = new JSONConverter(json);
			Dictionary<string, object> map = converter.readValue() as Dictionary<string, object>;
			converter.skipWhitespace();
			// Text left over after the object, as in "{}x", leaves pos short of the length and is
			// rejected; so is a top-level array or literal, because the cast gives null.
			if (map == null || converter.pos < json.Length) {
				throw new FormatException("Not a JSON object: " + json);
			}
			return map;
		}

		private object readValue() {
			skipWhitespace();
			if (pos >= json.Length) {
				throw new FormatException("Unexpected end of JSON text");
			}
			char c = json[pos];
			if (c == '{') {
				Dictionary<string, object> map = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
				pos++;
				skipWhitespace();
				if (peek() == '}') {
					pos++;
					return map;
				}
				while (true) {
					skipWhitespace();
					string key = readString();
					skipWhitespace();
					expect(':');
					// Indexer assignment, so a repeated key keeps its last value instead of
					// throwing.
					map[key] = readValue();
					skipWhitespace();
					if (peek() == ',') {
						pos++;
					} else {
						expect('}');
						return map;
					}
				}
			}
			if (c == '[') {
				List<object> list = new List<object>();
				pos++;
				skipWhitespace();
				if (peek() == ']') {
					pos++;
					return list;
				}
				while (true) {
					list.Add(readValue());
					skipWhitespace();
					if (peek() == ',') {
						pos++;
					} else {
						expect(']');
						return list;
					}
				}
			}
			if (c == '"') {
				return readString();
			}
			// Anything else is taken as raw text up to the next comma, closing bracket or
			// whitespace, so 12.5, true and false all come back as strings without being checked.
			int start = pos;
			while (pos < json.Length && ",}] \t\r\n".IndexOf(json[pos]) < 0) {
				pos++;
			}
			string literal = json.Substring(start, pos - start);
			if (literal.Length == 0) {
				throw new FormatException("Unexpected character '" + c + "' in JSON text");
			}
			// Only the exact literal null becomes a null value.
			return literal == "null" ? null : literal;
		}

		private string readString() {
			expect('"');
			StringBuilder buf = new StringBuilder();
			while (pos < json.Length && json[pos] != '"') {
				char c = json[pos++];
				// Escapes such as \" and \\ fall to the default case and keep the escaped
				// character itself.
				if (c == '\\' && pos < json.Length) {
					c = json[pos++];
					switch (c) {
						case 'b': buf.Append('\b'); break;
						case 'f': buf.Append('\f'); break;
						case 'n': buf.Append('\n'); break;
						case 'r': buf.Append('\r'); break;
						case 't': buf.Append('\t'); break;
						case 'u':
							buf.Append((char)int.Parse(json.Substring(pos, 4), NumberStyles.HexNumber));
							pos += 4;
							break;
						default: buf.Append(c); break;
					}
				} else {
					buf.Append(c);
				}
			}
			expect('"');
			return buf.ToString();
		}

		private char peek() {
			// '\0' marks the end of the text, and no bracket check or expect call matches it.
			return pos < json.Length ? json[pos] : '\0';
		}

		private void expect(char c) {
			if (peek() != c) {
				throw new FormatException("Expected '" + c + "' at position " + pos + " in JSON text");
			}
			pos++;
		}

		private void skipWhitespace() {
			while (pos < json.Length && char.IsWhiteSpace(json[pos])) {
				pos++;
			}
		}
	}
}
