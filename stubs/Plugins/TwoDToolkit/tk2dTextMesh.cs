// Stand-in for 2D Toolkit's text mesh (tk2dTextMesh) and font asset (tk2dFontData, tk2dFontChar):
// holds the text, colour, scale and line limit the game sets and draws nothing. With no font art,
// a font has a blank glyph for each ASCII code. ChildrenToChangeText is the game's
// own addition to tk2d: a second text mesh (e.g. a shadow) that is given the same text.
using System.Collections.Generic;
using UnityEngine;

/// <summary>A glyph; its geometry is art and is not kept.</summary>
[System.Serializable]
public class tk2dFontChar
{
}

public class tk2dFontData : MonoBehaviour
{
	// Glyphs by character code: in charDict when useDictionary is set, else in chars.
	public bool useDictionary;
	public Dictionary<int, tk2dFontChar> charDict;
	public tk2dFontChar[] chars = AsciiGlyphs();

	static tk2dFontChar[] AsciiGlyphs()
	{
		tk2dFontChar[] glyphs = new tk2dFontChar[128];
		for (int i = 0; i < glyphs.Length; i++)
		{
			glyphs[i] = new tk2dFontChar();
		}
		return glyphs;
	}
}

public class tk2dTextMesh : MonoBehaviour
{
	// Estimated glyph box in world units at scale 1.
	const float CharacterWidth = 0.5f;
	const float LineHeight = 1f;

	public tk2dTextMesh ChildrenToChangeText;

	[SerializeField] string _text = "";
	[SerializeField] Color _color = Color.white;
	[SerializeField] Vector3 _scale = Vector3.one;
	[SerializeField] int _maxLines;

	protected void Awake()
	{
		if (GetComponent<Renderer>() == null)
		{
			gameObject.AddComponent<MeshRenderer>();
		}
	}

	public string text
	{
		get { return _text; }
		set
		{
			_text = value ?? "";
			if (ChildrenToChangeText != null && ChildrenToChangeText != this)
			{
				ChildrenToChangeText.text = _text;
			}
		}
	}

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	public Vector3 scale
	{
		get { return _scale; }
		set { _scale = value; }
	}

	/// <summary>Lines shown at most; 0 shows all.</summary>
	public int maxLines
	{
		get { return _maxLines; }
		set { _maxLines = value; }
	}

	public Bounds GetEstimatedMeshBoundsForString(string str)
	{
		string[] lines = (str ?? "").Split('\n');
		int count = _maxLines > 0 ? Mathf.Min(lines.Length, _maxLines) : lines.Length;
		int longest = 0;
		for (int i = 0; i < count; i++)
		{
			longest = Mathf.Max(longest, lines[i].Length);
		}
		return new Bounds(Vector3.zero, new Vector3(longest * CharacterWidth * Mathf.Abs(_scale.x), count * LineHeight * Mathf.Abs(_scale.y), 0f));
	}
}
