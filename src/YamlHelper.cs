/*
 * Returns a whole file's text, read with a reader that is disposed afterwards.
 */
using System.IO;
using UnityEngine;

public static class YamlHelper
{
	public static string Read(string path)
	{
		using (var reader = new StreamReader(path))
		{
			return reader.ReadToEnd();
		}
	}
}
