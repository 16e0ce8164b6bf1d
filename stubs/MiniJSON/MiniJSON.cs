// Stand-in for the MiniJSON library: jsonDecode/jsonEncode over Hashtable, ArrayList, double, string, bool and null,
// parsed with System.Text.Json. The game uses it as Telreto.MiniJSON; two of its global-namespace files
// (BackupManager.cs, PlayStoreMarketBinding.cs) and the toJson() call in StatisticsBindings.cs use the copy that
// a store plug-in kept in the global namespace, so that copy and its extension are here as well.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace Telreto
{
	/// <summary>
	/// JSON objects decode to Hashtable, arrays to ArrayList and every number to double.
	/// </summary>
	public static class MiniJSON
	{
		/// <summary>
		/// Returns null when json is null or is not valid JSON.
		/// </summary>
		public static object jsonDecode(string json)
		{
			if (string.IsNullOrEmpty(json))
				return null;

			try
			{
				JsonDocumentOptions options = new JsonDocumentOptions();
				options.MaxDepth = 512;
				using (JsonDocument document = JsonDocument.Parse(json, options))
				{
					return ToObject(document.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
			catch (ArgumentException)
			{
				return null;
			}
			catch (InvalidOperationException)
			{
				// A string holding an unpaired surrogate escape cannot be read back as text.
				return null;
			}
		}

		/// <summary>
		/// Dictionaries become objects (keys through ToString), other enumerables arrays, numbers and enums are
		/// written invariant-culture, and any other object is written as its ToString() text.
		/// </summary>
		public static string jsonEncode(object json)
		{
			StringBuilder builder = new StringBuilder(256);
			SerializeValue(json, builder);
			return builder.ToString();
		}

		static object ToObject(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					Hashtable table = new Hashtable();
					foreach (JsonProperty property in element.EnumerateObject())
					{
						// A repeated key keeps the last value.
						table[property.Name] = ToObject(property.Value);
					}
					return table;
				case JsonValueKind.Array:
					ArrayList list = new ArrayList();
					foreach (JsonElement item in element.EnumerateArray())
					{
						list.Add(ToObject(item));
					}
					return list;
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					double number;
					if (element.TryGetDouble(out number))
						return number;
					// Out of double range: parsed as infinity.
					return double.Parse(element.GetRawText(), NumberStyles.Float, CultureInfo.InvariantCulture);
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		static void SerializeValue(object value, StringBuilder builder)
		{
			if (value == null)
			{
				builder.Append("null");
			}
			else if (value is string)
			{
				SerializeString((string)value, builder);
			}
			else if (value is char)
			{
				SerializeString(value.ToString(), builder);
			}
			else if (value is bool)
			{
				builder.Append((bool)value ? "true" : "false");
			}
			else if (value is Enum)
			{
				object number = Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()), CultureInfo.InvariantCulture);
				builder.Append(Convert.ToString(number, CultureInfo.InvariantCulture));
			}
			else if (value is double)
			{
				SerializeDouble((double)value, builder);
			}
			else if (value is float)
			{
				float f = (float)value;
				if (float.IsNaN(f) || float.IsInfinity(f))
					builder.Append("null");
				else
					builder.Append(f.ToString("R", CultureInfo.InvariantCulture));
			}
			else if (value is decimal)
			{
				builder.Append(((decimal)value).ToString(CultureInfo.InvariantCulture));
			}
			else if (value is int || value is long || value is short || value is byte
				|| value is sbyte || value is uint || value is ulong || value is ushort)
			{
				builder.Append(((IFormattable)value).ToString(null, CultureInfo.InvariantCulture));
			}
			else if (value is IDictionary)
			{
				SerializeObject((IDictionary)value, builder);
			}
			else if (value is IEnumerable)
			{
				SerializeArray((IEnumerable)value, builder);
			}
			else
			{
				SerializeString(value.ToString(), builder);
			}
		}

		static void SerializeDouble(double number, StringBuilder builder)
		{
			// JSON has no NaN or infinity.
			if (double.IsNaN(number) || double.IsInfinity(number))
				builder.Append("null");
			else
				builder.Append(number.ToString("R", CultureInfo.InvariantCulture));
		}

		static void SerializeObject(IDictionary dictionary, StringBuilder builder)
		{
			builder.Append('{');
			bool first = true;
			foreach (DictionaryEntry entry in dictionary)
			{
				if (!first)
					builder.Append(',');
				SerializeString(entry.Key.ToString(), builder);
				builder.Append(':');
				SerializeValue(entry.Value, builder);
				first = false;
			}
			builder.Append('}');
		}

		static void SerializeArray(IEnumerable array, StringBuilder builder)
		{
			builder.Append('[');
			bool first = true;
			foreach (object item in array)
			{
				if (!first)
					builder.Append(',');
				SerializeValue(item, builder);
				first = false;
			}
			builder.Append(']');
		}

		/// <summary>
		/// Like the original library, everything outside printable ASCII is written as a \u escape.
		/// </summary>
		static void SerializeString(string text, StringBuilder builder)
		{
			builder.Append('"');
			foreach (char c in text)
			{
				switch (c)
				{
					case '"':
						builder.Append("\\\"");
						break;
					case '\\':
						builder.Append("\\\\");
						break;
					case '\b':
						builder.Append("\\b");
						break;
					case '\f':
						builder.Append("\\f");
						break;
					case '\n':
						builder.Append("\\n");
						break;
					case '\r':
						builder.Append("\\r");
						break;
					case '\t':
						builder.Append("\\t");
						break;
					default:
						if (c >= 32 && c <= 126)
						{
							builder.Append(c);
						}
						else
						{
							builder.Append("\\u");
							builder.Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
						}
						break;
				}
			}
			builder.Append('"');
		}
	}
}

/// <summary>
/// The global-namespace copy of the library (shipped with a store plug-in); it forwards to Telreto.MiniJSON.
/// Files in the global namespace that also say "using Telreto;" bind to this one, with the same results.
/// </summary>
public static class MiniJSON
{
	public static object jsonDecode(string json)
	{
		return Telreto.MiniJSON.jsonDecode(json);
	}

	public static string jsonEncode(object json)
	{
		return Telreto.MiniJSON.jsonEncode(json);
	}
}

/// <summary>
/// The store plug-in's extension used by StatisticsBindings.cs.
/// </summary>
public static class MiniJsonExtensions
{
	public static string toJson(this Dictionary<string, string> obj)
	{
		return Telreto.MiniJSON.jsonEncode(obj);
	}
}
