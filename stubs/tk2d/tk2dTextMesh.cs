// Stand-in for 2D Toolkit's text mesh: draws nothing; holds text, colour and scale, and wraps text at its line
// length, counted in characters as there is no font.
using System.Text;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class tk2dTextMesh : MonoBehaviour
{
	[SerializeField] private string _text = "";
	[SerializeField] private Color _color = Color.white;
	[SerializeField] private Vector3 _scale = Vector3.one;
	// Characters a line holds; 0 wraps nothing.
	[SerializeField] private int _wordWrapWidth;

	public string text { get { return _text; } set { _text = value; } }
	public Color color { get { return _color; } set { _color = value; } }
	public Vector3 scale { get { return _scale; } set { _scale = value; } }

	// Breaks lines between words so that none is longer than _wordWrapWidth (a longer word keeps a line to itself).
	public string FormatText(string unformattedString)
	{
		if (_wordWrapWidth <= 0)
			return unformattedString;
		var result = new StringBuilder();
		string[] lines = unformattedString.Split('\n');
		for (int i = 0; i < lines.Length; i++)
		{
			if (i > 0)
				result.Append('\n');
			int lineLength = 0;
			string[] words = lines[i].Split(' ');
			for (int j = 0; j < words.Length; j++)
			{
				if (j > 0 && lineLength > 0 && lineLength + 1 + words[j].Length > _wordWrapWidth)
				{
					result.Append('\n');
					lineLength = 0;
				}
				else if (j > 0)
				{
					result.Append(' ');
					lineLength++;
				}
				result.Append(words[j]);
				lineLength += words[j].Length;
			}
		}
		return result.ToString();
	}
}
