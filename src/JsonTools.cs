using System.Text;

public static class JsonTools
{
	const string INDENT_STRING = "    ";

	/// <summary>
	/// Pretty-prints JSON text: one member or element per line, four spaces per level, a space
	/// after each ':'. Text inside strings, escapes included, is copied unchanged, and the
	/// whitespace between tokens is replaced. Null gives null.
	/// </summary>
	public static string FormatJson(string json)
	{
		if (json == null)
			return null;

		StringBuilder builder = new StringBuilder(json.Length * 2);
		int indent = 0;
		bool inString = false;

		for (int i = 0; i < json.Length; i++)
		{
			char c = json[i];

			if (inString)
			{
				builder.Append(c);
				if (c == '\\' && i + 1 < json.Length)
				{
					i++;
					builder.Append(json[i]);
				}
				else if (c == '"')
				{
					inString = false;
				}
				continue;
			}

			switch (c)
			{
				case '"':
					inString = true;
					builder.Append(c);
					break;
				case '{':
				case '[':
					builder.Append(c);
					if (NextToken(json, i + 1) == (c == '{' ? '}' : ']'))
					{
						// An empty object or array stays on one line: {} or [].
						i = SkipWhitespace(json, i + 1);
						builder.Append(json[i]);
					}
					else
					{
						indent++;
						NewLine(builder, indent);
					}
					break;
				case '}':
				case ']':
					indent--;
					NewLine(builder, indent);
					builder.Append(c);
					break;
				case ',':
					builder.Append(c);
					NewLine(builder, indent);
					break;
				case ':':
					builder.Append(": ");
					break;
				case ' ':
				case '\t':
				case '\r':
				case '\n':
					break;
				default:
					builder.Append(c);
					break;
			}
		}

		return builder.ToString();
	}

	static void NewLine(StringBuilder builder, int indent)
	{
		builder.Append('\n');
		for (int i = 0; i < indent; i++)
		{
			builder.Append(INDENT_STRING);
		}
	}

	static int SkipWhitespace(string json, int index)
	{
		while (index < json.Length && char.IsWhiteSpace(json[index]))
		{
			index++;
		}
		return index;
	}

	static char NextToken(string json, int index)
	{
		index = SkipWhitespace(json, index);
		return index < json.Length ? json[index] : '\0';
	}
}
