using UnityEngine;
using System;
using System.Text.RegularExpressions;

public static class StringUtil
{
	public static string ToUpperStart(this string target) 
	{
		if (target == string.Empty)
			return target;
		// Only the first character changes case; null is returned as null.
		return (target != null) ? target[0].ToString().ToUpper() + target.Substring(1, target.Length - 1) : null;
	}
	
	public static string Zerofill(int target, int length)
    {
		return target.ToString().PadLeft(length, '0');
    }
	
	public static bool Contains(string[] array, string target)
	{
		for (int i=0; i<array.Length; i++)
		{
			if (target == array[i])
				return true;
		}		
		return false;
	}
	
	/// <summary>
	/// GIven String with continuous speical character and Integer numbers, Extract Integer value from that string. 
	/// </summary>
	/// <returns>The integer.</returns>
	/// <param name="text">Text.</param>
	public static int GetInt(string text)
	{
		// Strips every non-digit, so a sign is lost and all digit runs join: "a1b2" gives 12.
		Regex reg = new Regex("[^\\d]");
		string intVal = reg.Replace(text, string.Empty);
		// Throws if no digits remain.
		return int.Parse(intVal);
	}
	
	/// <summary>
	/// GIven String with continuous speical character and Float numbers, Extract Float value from that string. 
	/// </summary>
	/// <returns>The float.</returns>
	/// <param name="text">Text.</param>
	public static float GetFloat(string text)
	{
		// Every dot is kept, so text with two dots fails to parse.
		Regex reg = new Regex("[^\\d.]");
		string floatVal = reg.Replace(text, string.Empty);
		return float.Parse(floatVal, System.Globalization.CultureInfo.InvariantCulture);
	}
	
	
	/// <summary>
	/// Supply string with specific color tag. ex) [RGB0]String[RGB0] returned tagged with the color.
	/// </summary>
	/// <param name='text'>
	/// Text.
	/// </param>
	/// <param name='colors'>
	/// Color values.
	/// </param>
	public static string Coloring (string text, Color[] colors)
	{
		if (text.Contains ("[RGB") ) {
			for (var i = 0; i < colors.Length; i++) {
				// Placeholders go from [RGB0] up to one less than the number of colors; other
				// indexes stay in the text.
				text = text.Replace ("[RGB" + i + "]", "[" + ColorToRGB (colors [i]) + "]");
			}
		}
		return text;
	}
	
	/// <summary>
	/// Supply string with specific color tag. ex) [RGB]String[RGB] returned tagged with the color.
	/// </summary>
	/// <param name='text'>
	/// Text.
	/// </param>
	/// <param name='color'>
	/// Color value.
	/// </param>
	public static string Coloring (string text, Color color)
	{
		if (text.Contains ("[RGB") ) {
				text = text.Replace ("[RGB]", "[" + ColorToRGB (color) + "]");
		}
		return text;
	}
	
	/// <summary>
	/// Igonres the coloring tag from string.
	/// </summary>
	/// <returns>
	/// The coloring.
	/// </returns>
	/// <param name='text'>
	/// Text.
	/// </param>
	public static string IngnoreColoring (string text)
	{
		// Removes single-digit placeholders only, not the plain [RGB] form.
		Regex reg = new Regex("\\[RGB\\d\\]");	// target pattern = [RGB(0-9)]
		string colorignored = reg.Replace (text, string.Empty);
		colorignored = colorignored.Replace ("[-]", string.Empty);	// meanwhile also ignore [-] pattern. ([-] ends with coloring in NGUI)
		return colorignored;
	}
	
	/// <summary>
	/// Colors to RGB.
	/// </summary>
	/// <returns>
	/// The to RGB.
	/// </returns>
	/// <param name='color'>
	/// Color.
	/// </param>
	private static string ColorToRGB (Color color)
	{
		// Channels are truncated to 0 to 255 and written as two-digit hex, e.g. 1,0.5,0 gives
		// FF7F00.
		int r = (int)(color.r * 255.0f);
		int g = (int)(color.g * 255.0f);
		int b = (int)(color.b * 255.0f);
		
		string hexRed = r.ToString ("X2");
		string hexGreen = g.ToString ("X2");
		string hexBlue = b.ToString ("X2");
		return hexRed + hexGreen + hexBlue;
	}
}
