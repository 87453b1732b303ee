// Stands in for the maker's SDK JSON reader/writer (ZMiniJSON): text to Dictionary<string, object>,
// List<object>, string, long, double, bool and null, and back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Legacy.Wellezo.Zdk.ZMiniJSON
{
	public static class Json
	{
		// Null where json is null or not well formed.
		public static object Deserialize(string json)
		{
			if (json == null)
			{
				return null;
			}
			Parser parser = new Parser(json);
			try
			{
				object value = parser.ParseValue();
				parser.SkipWhite();
				return parser.AtEnd ? value : null;
			}
			catch (FormatException)
			{
				return null;
			}
		}

		public static string Serialize(object obj)
		{
			StringBuilder sb = new StringBuilder();
			Write(sb, obj, null, 0);
			return sb.ToString();
		}

		// As Serialize, with one entry a line and nested values indented by a tab.
		public static string SerializeHumanReadable(object obj)
		{
			StringBuilder sb = new StringBuilder();
			Write(sb, obj, "\t", 0);
			return sb.ToString();
		}

		static void NewLine(StringBuilder sb, string indent, int depth)
		{
			if (indent == null)
			{
				return;
			}
			sb.Append('\n');
			for (int i = 0; i < depth; i++)
			{
				sb.Append(indent);
			}
		}

		static void Write(StringBuilder sb, object value, string indent, int depth)
		{
			if (value == null)
			{
				sb.Append("null");
			}
			else if (value is string || value is char || value is Enum)
			{
				WriteString(sb, value.ToString());
			}
			else if (value is bool)
			{
				sb.Append((bool)value ? "true" : "false");
			}
			else if (value is IDictionary)
			{
				IDictionary dict = (IDictionary)value;
				sb.Append('{');
				bool first = true;
				foreach (DictionaryEntry entry in dict)
				{
					if (!first)
					{
						sb.Append(',');
					}
					NewLine(sb, indent, depth + 1);
					WriteString(sb, Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
					sb.Append(indent == null ? ":" : ": ");
					Write(sb, entry.Value, indent, depth + 1);
					first = false;
				}
				if (!first)
				{
					NewLine(sb, indent, depth);
				}
				sb.Append('}');
			}
			else if (value is IEnumerable)
			{
				sb.Append('[');
				bool first = true;
				foreach (object each in (IEnumerable)value)
				{
					if (!first)
					{
						sb.Append(',');
					}
					NewLine(sb, indent, depth + 1);
					Write(sb, each, indent, depth + 1);
					first = false;
				}
				if (!first)
				{
					NewLine(sb, indent, depth);
				}
				sb.Append(']');
			}
			else if (value is float)
			{
				sb.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (value is double)
			{
				sb.Append(((double)value).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (value is IConvertible && IsNumber(value))
			{
				sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
			}
			else
			{
				WriteString(sb, value.ToString());
			}
		}

		static bool IsNumber(object value)
		{
			return value is int || value is long || value is short || value is byte || value is sbyte
				|| value is uint || value is ulong || value is ushort || value is decimal;
		}

		static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					default:
						if (c < ' ')
						{
							sb.Append("\\u").Append(((int)c).ToString("x4"));
						}
						else
						{
							sb.Append(c);
						}
						break;
				}
			}
			sb.Append('"');
		}

		sealed class Parser
		{
			readonly string json;
			int pos;

			public Parser(string json)
			{
				this.json = json;
			}

			public bool AtEnd { get { return pos >= json.Length; } }

			public void SkipWhite()
			{
				while (pos < json.Length && char.IsWhiteSpace(json[pos]))
				{
					pos++;
				}
			}

			char Next()
			{
				if (pos >= json.Length)
				{
					throw new FormatException("unexpected end of JSON");
				}
				return json[pos++];
			}

			public object ParseValue()
			{
				SkipWhite();
				if (AtEnd)
				{
					throw new FormatException("unexpected end of JSON");
				}
				char c = json[pos];
				switch (c)
				{
					case '{': return ParseObject();
					case '[': return ParseArray();
					case '"': return ParseString();
				}
				if (c == '-' || char.IsDigit(c))
				{
					return ParseNumber();
				}
				if (Word("true")) return true;
				if (Word("false")) return false;
				if (Word("null")) return null;
				throw new FormatException("unexpected character in JSON");
			}

			bool Word(string word)
			{
				if (string.CompareOrdinal(json, pos, word, 0, word.Length) == 0)
				{
					pos += word.Length;
					return true;
				}
				return false;
			}

			Dictionary<string, object> ParseObject()
			{
				Dictionary<string, object> dict = new Dictionary<string, object>();
				pos++;
				SkipWhite();
				if (!AtEnd && json[pos] == '}')
				{
					pos++;
					return dict;
				}
				while (true)
				{
					SkipWhite();
					if (AtEnd || json[pos] != '"')
					{
						throw new FormatException("expected a key in JSON");
					}
					string key = ParseString();
					SkipWhite();
					if (Next() != ':')
					{
						throw new FormatException("expected ':' in JSON");
					}
					dict[key] = ParseValue();
					SkipWhite();
					char c = Next();
					if (c == '}')
					{
						return dict;
					}
					if (c != ',')
					{
						throw new FormatException("expected ',' in JSON");
					}
				}
			}

			List<object> ParseArray()
			{
				List<object> list = new List<object>();
				pos++;
				SkipWhite();
				if (!AtEnd && json[pos] == ']')
				{
					pos++;
					return list;
				}
				while (true)
				{
					list.Add(ParseValue());
					SkipWhite();
					char c = Next();
					if (c == ']')
					{
						return list;
					}
					if (c != ',')
					{
						throw new FormatException("expected ',' in JSON");
					}
				}
			}

			string ParseString()
			{
				StringBuilder sb = new StringBuilder();
				pos++;
				while (true)
				{
					char c = Next();
					if (c == '"')
					{
						return sb.ToString();
					}
					if (c != '\\')
					{
						sb.Append(c);
						continue;
					}
					c = Next();
					switch (c)
					{
						case 'b': sb.Append('\b'); break;
						case 'f': sb.Append('\f'); break;
						case 'n': sb.Append('\n'); break;
						case 'r': sb.Append('\r'); break;
						case 't': sb.Append('\t'); break;
						case 'u':
							if (pos + 4 > json.Length)
							{
								throw new FormatException("bad escape in JSON");
							}
							sb.Append((char)int.Parse(json.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
							pos += 4;
							break;
						default: sb.Append(c); break;
					}
				}
			}

			object ParseNumber()
			{
				int start = pos;
				while (pos < json.Length && "+-0123456789.eE".IndexOf(json[pos]) >= 0)
				{
					pos++;
				}
				string text = json.Substring(start, pos - start);
				long l;
				if (text.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
				{
					return l;
				}
				double d;
				if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
				{
					return d;
				}
				throw new FormatException("bad number in JSON");
			}
		}
	}
}
