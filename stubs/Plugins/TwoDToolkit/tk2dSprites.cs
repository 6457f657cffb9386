// Stand-in for 2D Toolkit's sprites and sprite collections (tk2dBaseSprite, tk2dSprite,
// tk2dSlicedSprite, tk2dSpriteDefinition, tk2dSpriteCollectionData, tk2dSpriteCollectionSize,
// tk2dSpriteFromTexture): they hold the sprite, colour and scale the game sets and draw nothing.
// Missing art is a blank placeholder: a sprite with no collection uses a shared open collection
// that makes a blank 1 x 1 unit definition for any name it is asked for; a collection built from
// data (a TexturePacker plist, a texture) knows only its own sprites.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// Sprites resolve everything through their collection: a sprite with no collection takes the
/// shared placeholder on first access, resetting its id to 0 when that id has no definition there,
/// and its bounds are the current definition's size times the absolute scale. Collections find ids
/// by name through a dictionary keyed with any ".png" ending dropped, rebuilt lazily after each
/// added definition, and an open collection appends a 1 x 1 definition for a name it lacks. Build
/// divides each pixel size by pixels per meter, so a 64 x 32 frame at 100 gives 0.64 x 0.32 units.
/// A plist size is the last two numbers of "sourceSize", else of the first "frame" or "textureRect"
/// entry. tk2dSpriteFromTexture destroys its previous one-sprite collection before building another
/// and pointing its object's sprite at id 0.
/// </summary>
[System.Serializable]
public class tk2dSpriteDefinition
{
	public string name;
	public Vector2 size;	// untrimmed size in world units

	public Bounds GetUntrimmedBounds()
	{
		return new Bounds(Vector3.zero, new Vector3(size.x, size.y, 0f));
	}
}

[System.Serializable]
public struct tk2dSpriteCollectionSize
{
	public float pixelsPerMeter;

	public static tk2dSpriteCollectionSize Default()
	{
		tk2dSpriteCollectionSize size;
		size.pixelsPerMeter = tk2dCameraSettings.DefaultPixelsPerMeter;
		return size;
	}

	public static tk2dSpriteCollectionSize ForTk2dCamera(tk2dCamera camera)
	{
		tk2dSpriteCollectionSize size;
		size.pixelsPerMeter = camera.CameraSettings.orthographicPixelsPerMeter;
		return size;
	}
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public List<tk2dSpriteDefinition> spriteDefinitions = new List<tk2dSpriteDefinition>();
	public float pixelsPerMeter = tk2dCameraSettings.DefaultPixelsPerMeter;
	public Texture texture;
	// An open collection has no sprite list of its own: any name asked for becomes a blank sprite.
	public bool open = true;

	Dictionary<string, int> lookup;
	static tk2dSpriteCollectionData placeholder;

	internal static tk2dSpriteCollectionData Placeholder
	{
		get
		{
			if (placeholder == null)
			{
				GameObject go = new GameObject("tk2dSpriteCollectionData (placeholder)");
				DontDestroyOnLoad(go);
				placeholder = go.AddComponent<tk2dSpriteCollectionData>();
				placeholder.AddDefinition("", Vector2.one);
			}
			return placeholder;
		}
	}

	static string Key(string name)
	{
		return name.EndsWith(".png", System.StringComparison.OrdinalIgnoreCase) ? name.Substring(0, name.Length - 4) : name;
	}

	int AddDefinition(string name, Vector2 size)
	{
		tk2dSpriteDefinition def = new tk2dSpriteDefinition();
		def.name = name;
		def.size = size;
		spriteDefinitions.Add(def);
		lookup = null;
		return spriteDefinitions.Count - 1;
	}

	public int GetSpriteIdByName(string name)
	{
		if (lookup == null)
		{
			lookup = new Dictionary<string, int>();
			for (int i = 0; i < spriteDefinitions.Count; i++)
			{
				lookup[Key(spriteDefinitions[i].name)] = i;
			}
		}
		int id;
		if (lookup.TryGetValue(Key(name), out id))
		{
			return id;
		}
		return open ? AddDefinition(name, Vector2.one) : -1;
	}

	internal tk2dSpriteDefinition GetDefinition(int id)
	{
		return id >= 0 && id < spriteDefinitions.Count ? spriteDefinitions[id] : null;
	}

	public void UnloadTextures()
	{
		texture = null;
	}

	public void ResetPlatformData()
	{
		lookup = null;
	}

	internal static tk2dSpriteCollectionData Build(string collectionName, List<string> names, List<Vector2> pixelSizes, float pixelsPerMeter, Texture texture)
	{
		GameObject go = new GameObject(collectionName);
		tk2dSpriteCollectionData data = go.AddComponent<tk2dSpriteCollectionData>();
		data.open = false;
		data.pixelsPerMeter = pixelsPerMeter;
		data.texture = texture;
		for (int i = 0; i < names.Count; i++)
		{
			data.AddDefinition(names[i], pixelSizes[i] / pixelsPerMeter);
		}
		return data;
	}

	/// <summary>Reads the sprite names and sizes of a TexturePacker plist (the "frames" dictionary);
	/// text that is not a plist (a blank placeholder asset) gives an open collection.</summary>
	public static tk2dSpriteCollectionData CreateFromTexturePacker(tk2dSpriteCollectionSize size, string texturePackerData, Texture texture)
	{
		List<string> names = new List<string>();
		List<Vector2> sizes = new List<Vector2>();
		XElement frames = null;
		try
		{
			XElement dict = XDocument.Parse(texturePackerData).Root.Element("dict");
			foreach (XElement key in dict.Elements("key"))
			{
				if (key.Value == "frames")
				{
					frames = key.ElementsAfterSelf().FirstOrDefault();
				}
			}
		}
		catch (System.Xml.XmlException)
		{
		}
		if (frames == null)
		{
			tk2dSpriteCollectionData openData = Build("SpriteCollection", names, sizes, size.pixelsPerMeter, texture);
			openData.open = true;
			return openData;
		}
		foreach (XElement key in frames.Elements("key"))
		{
			XElement info = key.ElementsAfterSelf().FirstOrDefault();
			names.Add(key.Value);
			sizes.Add(PlistSize(info));
		}
		return Build("SpriteCollection", names, sizes, size.pixelsPerMeter, texture);
	}

	// The untrimmed size: "sourceSize" {w,h}, else the last pair of "frame"/"textureRect" {{x,y},{w,h}}.
	static Vector2 PlistSize(XElement info)
	{
		string text = null;
		if (info != null)
		{
			foreach (XElement key in info.Elements("key"))
			{
				XElement value = key.ElementsAfterSelf().FirstOrDefault();
				if (key.Value == "sourceSize" || (text == null && (key.Value == "frame" || key.Value == "textureRect")))
				{
					text = value.Value;
				}
			}
		}
		if (text == null)
		{
			return Vector2.zero;
		}
		MatchCollection numbers = Regex.Matches(text, @"-?\d+(\.\d+)?");
		if (numbers.Count < 2)
		{
			return Vector2.zero;
		}
		return new Vector2(float.Parse(numbers[numbers.Count - 2].Value, CultureInfo.InvariantCulture), float.Parse(numbers[numbers.Count - 1].Value, CultureInfo.InvariantCulture));
	}
}

public class tk2dBaseSprite : MonoBehaviour
{
	public enum Anchor
	{
		LowerLeft, LowerCenter, LowerRight,
		MiddleLeft, MiddleCenter, MiddleRight,
		UpperLeft, UpperCenter, UpperRight
	}

	// Left unserialized: an empty reference means the shared placeholder collection.
	tk2dSpriteCollectionData collection;
	[SerializeField] int _spriteId;
	[SerializeField] Color _color = Color.white;
	[SerializeField] Vector3 _scale = Vector3.one;

	protected void Awake()
	{
		if (GetComponent<Renderer>() == null)
		{
			gameObject.AddComponent<MeshRenderer>();
		}
	}

	public tk2dSpriteCollectionData Collection
	{
		get
		{
			if (collection == null)
			{
				collection = tk2dSpriteCollectionData.Placeholder;
				if (collection.GetDefinition(_spriteId) == null)
				{
					_spriteId = 0;
				}
			}
			return collection;
		}
	}

	public int spriteId
	{
		get { return Collection.GetDefinition(_spriteId) == null ? -1 : _spriteId; }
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

	public bool FlipX
	{
		get { return _scale.x < 0f; }
		set { _scale.x = value ? -Mathf.Abs(_scale.x) : Mathf.Abs(_scale.x); }
	}

	public tk2dSpriteDefinition CurrentSprite
	{
		get { return Collection.GetDefinition(_spriteId); }
	}

	public tk2dSpriteDefinition GetCurrentSpriteDef()
	{
		return CurrentSprite;
	}

	public virtual Bounds GetUntrimmedBounds()
	{
		tk2dSpriteDefinition def = CurrentSprite;
		Vector2 size = def == null ? Vector2.zero : def.size;
		return new Bounds(Vector3.zero, new Vector3(size.x * Mathf.Abs(_scale.x), size.y * Mathf.Abs(_scale.y), 0f));
	}

	public void SetSprite(int newSpriteId)
	{
		if (Collection.GetDefinition(newSpriteId) == null)
		{
			Debug.LogError("SetSprite: no sprite " + newSpriteId + " in collection " + Collection.name);
			return;
		}
		_spriteId = newSpriteId;
	}

	public bool SetSprite(string spriteName)
	{
		int id = Collection.GetSpriteIdByName(spriteName);
		if (id == -1)
		{
			Debug.LogError("SetSprite: no sprite \"" + spriteName + "\" in collection " + Collection.name);
			return false;
		}
		_spriteId = id;
		return true;
	}

	public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
	{
		collection = newCollection;
		SetSprite(newSpriteId);
	}

	public bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
	{
		collection = newCollection;
		return SetSprite(spriteName);
	}
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
	// Size in pixels of the collection; world size is dimensions / pixels per meter * scale.
	public Vector2 dimensions = new Vector2(32f, 32f);

	public override Bounds GetUntrimmedBounds()
	{
		float ppm = Collection.pixelsPerMeter;
		return new Bounds(Vector3.zero, new Vector3(dimensions.x / ppm * Mathf.Abs(scale.x), dimensions.y / ppm * Mathf.Abs(scale.y), 0f));
	}
}

public class tk2dSpriteFromTexture : MonoBehaviour
{
	public Texture texture;
	public tk2dSpriteCollectionSize spriteCollectionSize = tk2dSpriteCollectionSize.Default();
	public tk2dBaseSprite.Anchor anchor = tk2dBaseSprite.Anchor.MiddleCenter;

	tk2dSpriteCollectionData built;

	public void Create(tk2dSpriteCollectionSize size, Texture newTexture, tk2dBaseSprite.Anchor newAnchor)
	{
		spriteCollectionSize = size;
		texture = newTexture;
		anchor = newAnchor;
		ForceBuild();
	}

	/// <summary>Builds a one-sprite collection from the texture and shows it on this object's sprite.</summary>
	public void ForceBuild()
	{
		if (built != null)
		{
			Destroy(built.gameObject);
			built = null;
		}
		if (texture == null)
		{
			return;
		}
		built = tk2dSpriteCollectionData.Build("SpriteFromTexture " + texture.name,
			new List<string> { texture.name }, new List<Vector2> { new Vector2(texture.width, texture.height) },
			spriteCollectionSize.pixelsPerMeter, texture);
		tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>();
		if (sprite == null)
		{
			sprite = gameObject.AddComponent<tk2dSprite>();
		}
		sprite.SetSprite(built, 0);
	}
}
