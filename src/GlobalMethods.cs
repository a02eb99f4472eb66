/*
 * Small helpers shared by the scripts: cleaning server text and image URLs, cutting URLs into
 * folder and file name, formatting a countdown, and writing a texture to disk as PNG.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using StbImageWriteSharp;
using UnityEngine;

public class GlobalMethods
{
	// Seconds the application spent paused, added once to the account timer after a resume.
	public static float g_fSleepTime = 0f;

	// Undoes what the server leaves encoded: HTML entities (&amp; &#039; &eacute;…) everywhere, and
	// in text backslash escapes (\n, \", \'…). With a_bOneLine (URLs, paths and names shown on one
	// line) escapes are not read and line breaks, tabs and surrounding spaces are dropped instead.
	public static void FixCharacters(ref string a_str, bool a_bOneLine = false)
	{
		if (string.IsNullOrEmpty(a_str))
		{
			return;
		}
		if (a_bOneLine)
		{
			a_str = Regex.Replace(System.Net.WebUtility.HtmlDecode(a_str), "[\r\n\t]", string.Empty).Trim();
		}
		else
		{
			a_str = System.Net.WebUtility.HtmlDecode(Regex.Replace(a_str, @"\\([nrt""'\\/])", m => EscapedChar(m.Groups[1].Value[0])));
		}
	}

	private static string EscapedChar(char a_c)
	{
		switch (a_c)
		{
			case 'n': return "\n";
			case 'r': return "\r";
			case 't': return "\t";
			default: return a_c.ToString();
		}
	}

	// Countdown as hours:minutes:seconds, e.g. 3725 -> "01:02:05".
	public static string FormatTime(int a_iSeconds)
	{
		int iSeconds = Math.Max(a_iSeconds, 0);
		return string.Format("{0:00}:{1:00}:{2:00}", iSeconds / 3600, iSeconds / 60 % 60, iSeconds % 60);
	}

	// The first a_iMaxLength characters.
	public static string Truncate(ref string a_str, int a_iMaxLength)
	{
		if (a_str == null || a_str.Length <= a_iMaxLength)
		{
			return a_str;
		}
		return a_str.Substring(0, a_iMaxLength);
	}

	public static void ReplaceOnString(ref string a_str, string a_strOld, string a_strNew)
	{
		if (a_str != null)
		{
			a_str = a_str.Replace(a_strOld, a_strNew);
		}
	}

	// "500 ranchs" -> "500".
	public static string FindSubstringBeforeFirstSpace(ref string a_str)
	{
		int iSpace = a_str.IndexOf(' ');
		return (iSpace < 0) ? a_str : a_str.Substring(0, iSpace);
	}

	// File name: "http://host/img/selle/a.png" -> "a.png"; no URL (null, an accessory never set) -> "".
	public static string FindSubstringBeforeLastSlash(ref string a_str)
	{
		return (a_str == null) ? string.Empty : a_str.Substring(a_str.LastIndexOf('/') + 1);
	}

	// Folder holding the file: "http://host/img/selle/a.png" -> "selle"; no URL (null) -> "".
	public static string FindSubstringBeforeLastTwoSlashes(ref string a_str)
	{
		int iLast = (a_str == null) ? -1 : a_str.LastIndexOf('/');
		if (iLast <= 0)
		{
			return string.Empty;
		}
		int iPrevious = a_str.LastIndexOf('/', iLast - 1);
		return a_str.Substring(iPrevious + 1, iLast - iPrevious - 1);
	}

	// Keeps the folder with its slash: "http://host/img/b/ferme.png" -> "http://host/img/b/".
	public static void RemoveSubstringAfterLastSlash(ref string a_str)
	{
		a_str = a_str.Substring(0, a_str.LastIndexOf('/') + 1);
	}

	public static void SaveTextureToDisk(ref Texture2D a_rTexture, ref string a_strPath)
	{
		int iWidth = a_rTexture.width;
		int iHeight = a_rTexture.height;
		using (FileStream stream = File.Create(a_strPath))
		{
			new ImageWriter().WritePng(ToRGBA(a_rTexture.GetPixels(), iWidth, iHeight), iWidth, iHeight, ColorComponents.RedGreenBlueAlpha, stream);
		}
	}

	// Engine pixels (rows bottom-up, channels 0..1) as RGBA bytes with rows top-down, for the image writers.
	public static byte[] ToRGBA(Color[] a_pixels, int a_iWidth, int a_iHeight)
	{
		byte[] data = new byte[a_iWidth * a_iHeight * 4];
		for (int y = 0; y < a_iHeight; ++y)
		{
			for (int x = 0; x < a_iWidth; ++x)
			{
				Color c = a_pixels[(a_iHeight - 1 - y) * a_iWidth + x];
				int i = (y * a_iWidth + x) * 4;
				data[i] = ToByte(c.r);
				data[i + 1] = ToByte(c.g);
				data[i + 2] = ToByte(c.b);
				data[i + 3] = ToByte(c.a);
			}
		}
		return data;
	}

	private static byte ToByte(float a_f)
	{
		return (byte)Math.Round(Math.Clamp(a_f, 0f, 1f) * 255f);
	}
}
