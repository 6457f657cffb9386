// Stand-in for 2D Toolkit's UI layer (tk2dUIItem, tk2dUIBaseItemControl, tk2dUIToggleButton,
// tk2dUITweenItem, tk2dUIProgressBar, tk2dUIScrollableArea, tk2dUIMask, tk2dUIAudioManager).
// There is no touch manager: the host or a test calls tk2dUIItem.SimulatePress / SimulateRelease /
// SimulateClick / SimulateHoverOver / SimulateHoverOut where tk2d would have seen a touch. An item
// that is disabled, whose object is inactive or whose collider is disabled ignores them.
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
	// Inspector-style message target: the named methods are sent to it without an argument.
	public GameObject sendMessageTarget;
	public string SendMessageOnDownMethodName = "";
	public string SendMessageOnReleaseMethodName = "";
	public string SendMessageOnClickMethodName = "";

	public event Action OnDown;
	public event Action OnRelease;
	public event Action OnClick;
	public event Action OnHoverOver;
	public event Action OnHoverOut;
	public event Action<tk2dUIItem> OnDownUIItem;
	public event Action<tk2dUIItem> OnReleaseUIItem;
	public event Action<tk2dUIItem> OnClickUIItem;
	public event Action<tk2dUIItem> OnHoverOverUIItem;
	public event Action<tk2dUIItem> OnHoverOutUIItem;

	bool isPressed;

	/// <summary>Whether a touch would reach this item.</summary>
	public bool AcceptsInput
	{
		get
		{
			Collider itemCollider = GetComponent<Collider>();
			return enabled && gameObject.activeInHierarchy && (itemCollider == null || itemCollider.enabled);
		}
	}

	/// <summary>A finger goes down on the item. Returns false when the item ignores it.</summary>
	public bool SimulatePress()
	{
		if (!AcceptsInput)
		{
			return false;
		}
		isPressed = true;
		Raise(OnDown, OnDownUIItem, SendMessageOnDownMethodName);
		return true;
	}

	/// <summary>The finger lifts; lifted over the item (the default) it is a click.</summary>
	public bool SimulateRelease(bool overItem = true)
	{
		if (!isPressed)
		{
			return false;
		}
		isPressed = false;
		Raise(OnRelease, OnReleaseUIItem, SendMessageOnReleaseMethodName);
		if (overItem && AcceptsInput)
		{
			Raise(OnClick, OnClickUIItem, SendMessageOnClickMethodName);
		}
		return true;
	}

	/// <summary>Press then release over the item: down, release, click.</summary>
	public bool SimulateClick()
	{
		return SimulatePress() && SimulateRelease(true);
	}

	public bool SimulateHoverOver()
	{
		if (!AcceptsInput)
		{
			return false;
		}
		Raise(OnHoverOver, OnHoverOverUIItem, null);
		return true;
	}

	public bool SimulateHoverOut()
	{
		if (!AcceptsInput)
		{
			return false;
		}
		Raise(OnHoverOut, OnHoverOutUIItem, null);
		return true;
	}

	void Raise(Action plain, Action<tk2dUIItem> withItem, string methodName)
	{
		if (plain != null)
		{
			plain();
		}
		if (withItem != null)
		{
			withItem(this);
		}
		if (sendMessageTarget != null && !string.IsNullOrEmpty(methodName))
		{
			sendMessageTarget.SendMessage(methodName, SendMessageOptions.DontRequireReceiver);
		}
	}
}

/// <summary>Base of the controls driven by the tk2dUIItem on their object.</summary>
public class tk2dUIBaseItemControl : MonoBehaviour
{
	public GameObject sendMessageTarget;

	protected tk2dUIItem uiItem;

	protected void DoSendMessage(string methodName)
	{
		if (sendMessageTarget != null && !string.IsNullOrEmpty(methodName))
		{
			sendMessageTarget.SendMessage(methodName, SendMessageOptions.DontRequireReceiver);
		}
	}
}

/// <summary>Flips IsOn on each click of its object's tk2dUIItem and raises OnToggle and the
/// toggle message; setting IsOn from code raises nothing.</summary>
public class tk2dUIToggleButton : tk2dUIBaseItemControl
{
	public string SendMessageOnToggleMethodName = "";
	public event Action<tk2dUIToggleButton> OnToggle;

	[SerializeField] bool isOn;

	public bool IsOn
	{
		get { return isOn; }
		set { isOn = value; }
	}

	protected void OnEnable()
	{
		Hook();
	}

	protected void Start()
	{
		Hook();
	}

	void Hook()
	{
		if (uiItem == null)
		{
			uiItem = GetComponent<tk2dUIItem>();
			if (uiItem != null)
			{
				uiItem.OnClick += Toggle;
			}
		}
	}

	void Toggle()
	{
		isOn = !isOn;
		if (OnToggle != null)
		{
			OnToggle(this);
		}
		DoSendMessage(SendMessageOnToggleMethodName);
	}
}

/// <summary>Press feedback of a button (a scale change in tk2d); nothing to show here.</summary>
public class tk2dUITweenItem : tk2dUIBaseItemControl
{
}

public class tk2dUIProgressBar : MonoBehaviour
{
	[SerializeField] float value;

	public float Value
	{
		get { return value; }
		set { this.value = Mathf.Clamp01(value); }
	}
}

/// <summary>Scrolls contentContainer by Value (0..1) times ContentLength along its axis.</summary>
public class tk2dUIScrollableArea : MonoBehaviour
{
	public enum Axes
	{
		XAxis,
		YAxis
	}

	public GameObject contentContainer;
	public Axes scrollAxes = Axes.YAxis;

	[SerializeField] float contentLength;
	[SerializeField] float value;

	public float ContentLength
	{
		get { return contentLength; }
		set
		{
			contentLength = Mathf.Max(0f, value);
			MoveContent();
		}
	}

	public float Value
	{
		get { return value; }
		set
		{
			this.value = Mathf.Clamp01(value);
			MoveContent();
		}
	}

	void MoveContent()
	{
		if (contentContainer == null)
		{
			return;
		}
		Vector3 position = contentContainer.transform.localPosition;
		if (scrollAxes == Axes.XAxis)
		{
			position.x = -value * contentLength;
		}
		else
		{
			position.y = value * contentLength;
		}
		contentContainer.transform.localPosition = position;
	}

	/// <summary>Extent along the scroll axis of the sprites and texts under contentContainer.</summary>
	public float MeasureContentLength()
	{
		if (contentContainer == null)
		{
			return 0f;
		}
		Transform root = contentContainer.transform;
		bool any = false;
		float min = 0f;
		float max = 0f;
		foreach (tk2dBaseSprite sprite in contentContainer.GetComponentsInChildren<tk2dBaseSprite>())
		{
			Extend(root, sprite.transform, sprite.GetUntrimmedBounds().size, ref any, ref min, ref max);
		}
		foreach (tk2dTextMesh text in contentContainer.GetComponentsInChildren<tk2dTextMesh>())
		{
			Extend(root, text.transform, text.GetEstimatedMeshBoundsForString(text.text).size, ref any, ref min, ref max);
		}
		return max - min;
	}

	void Extend(Transform root, Transform item, Vector3 size, ref bool any, ref float min, ref float max)
	{
		Vector3 local = root.InverseTransformPoint(item.position);
		float center = scrollAxes == Axes.XAxis ? local.x : local.y;
		float half = (scrollAxes == Axes.XAxis ? size.x : size.y) * 0.5f;
		min = any ? Mathf.Min(min, center - half) : center - half;
		max = any ? Mathf.Max(max, center + half) : center + half;
		any = true;
	}
}

public class tk2dUIMask : MonoBehaviour
{
}

/// <summary>Plays UI sounds as one-shots on its own AudioSource; made on first use.</summary>
public class tk2dUIAudioManager : MonoBehaviour
{
	static tk2dUIAudioManager _instance;

	public static tk2dUIAudioManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = (tk2dUIAudioManager)FindObjectOfType(typeof(tk2dUIAudioManager));
				if (_instance == null)
				{
					_instance = new GameObject("tk2dUIAudioManager").AddComponent<tk2dUIAudioManager>();
				}
			}
			return _instance;
		}
	}

	public void Play(AudioClip clip, float volume)
	{
		AudioSource source = GetComponent<AudioSource>();
		if (source == null)
		{
			source = gameObject.AddComponent<AudioSource>();
		}
		source.volume = volume;
		source.PlayOneShot(clip);
	}
}
