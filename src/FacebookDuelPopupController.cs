/*
 * Shows a scrollable popup of Facebook friends to duel. Start loads the row prefab and measures
 * its height; SetFriendList then replaces all rows, stacks them down from a fixed top y and sizes
 * the scroll range. FriendSelected fetches the chosen friend's formation and starts a game once
 * the popup has hidden. SetFriendList relies on Init having run first.
 */
using System.Collections.Generic;
using UnityEngine;

public class FacebookDuelPopupController : MonoBehaviour
{
	#region members

	//ui elements
	public PopupController popup;
	public tk2dUIScrollableArea ScrollableArea;

	//data
	private FacebookDuelItemController _itemPrefab;
	private float _itemHeight;
	private float _itemOffset;

	//positions
	public Transform ItemsContainer;
	public Transform BottomMask;
	public Transform TopMask;
	/// <summary>
	/// Local y of the top row; each next row sits one item height plus _itemOffset lower.
	/// </summary>
	private float _StartYPosition = 13f;

	//items
	public List<FacebookDuelItemController> friendsItems = new List<FacebookDuelItemController>();

	#endregion

	


	#region singleton
	/// <summary>
	/// Only the first instance to run Awake is stored; later instances leave it unchanged.
	/// </summary>
	private static FacebookDuelPopupController _instance = null;
	public static FacebookDuelPopupController Instance
	{
		get
		{
			return _instance;
		}
	}

	#endregion

	#region Unity's methods

	void Awake()
	{
		if (_instance != null)
			return;

		_instance = this;
	}


	// Use this for initialization
	void Start()
	{
		Init();
	}

	#endregion

	#region public methods

	private void Init()
	{
		_itemPrefab = Resources.Load<FacebookDuelItemController>(string.Format("Prefabs/UIItems/FriendDuelItem"));
		// Multiplying by 0.03125 divides the sprite's pixel size by 32, e.g. 320 high gives a
		// height of 10.
		_itemHeight = (_itemPrefab.Background.dimensions * 0.03125f).y;
	}

	public void SetFriendList(List<FBFriend> friendList)
	{
		// A null list keeps the current rows; an empty list clears them.
		if (friendList == null)
			return;

		for (int i = 0; i < friendsItems.Count; i++)
		{
			Destroy(friendsItems[i].gameObject);
		}
		friendsItems.Clear();
		for (int i = 0; i < friendList.Count; i++)
		{
			CreateFriendItem(friendList[i]);
		}

		SortItems();
		CalculateContentLength();
	}

	#endregion

	#region private methods

	private void CreateFriendItem(FBFriend friend)
	{
		//create items
		FacebookDuelItemController item = Instantiate(_itemPrefab) as FacebookDuelItemController;

		//set item parent
		item.transform.parent = ItemsContainer;

		// This position is overwritten by SortItems, which sets localPosition once all rows exist.
		item.transform.position = Vector3.zero;
		item.transform.localScale = Vector3.one;
		item.Init(friend);

		friendsItems.Add(item);
	}

	private void SortItems()
	{
		float currentYPosition = _StartYPosition;
		for (int i = 0; i < friendsItems.Count; i++)
		{
			friendsItems[i].transform.localPosition = new Vector3(0, currentYPosition, 0);
			currentYPosition -= (_itemHeight + _itemOffset);
		}
	}

	public void CalculateContentLength()
	{
		float distance = Mathf.Abs(BottomMask.localPosition.y - TopMask.localPosition.y);
		float contentLength = friendsItems.Count * _itemHeight + friendsItems.Count * _itemOffset + 5;

		// Only the overflow past the mask gap scrolls: a gap of 30 with 4 rows of 10 (content 45)
		// gives 15, while 2 rows (25) give 0.
		ScrollableArea.ContentLength = (distance > contentLength ? 0 : Mathf.Abs(distance - contentLength));
	}

	public void ShowPopup()
	{
		popup.Show(null, false);
	}

	public void ClosePopup()
	{
		popup.Hide(null, false);
	}

	public void FriendSelected(string fbID)
	{
		QAAndDebugManager.Instance.DebugLog("duel with = " + fbID);
		NetworkManagerUnity.Instance.GetFacebookPVPFormation(fbID, (formation) =>
			{
				// The game starts in the hide callback, so it runs only after the popup has
				// finished hiding.
				popup.Hide(() =>
					{
						GameGlobals.StartGame(Formation.CreateJSONFromFormation(formation.Players), false);
					}, false);
			});
	}

	#endregion

	#region Properties/Methods

	// Update is called once per frame
	void Update () 
	{
	
	}

	#endregion
}
