/*
 * Runs the popup for sending energy gifts to friends. Awake registers the first instance as the
 * static Instance, and Start loads the row prefab and measures its height. Because SetFriendList
 * instantiates that prefab and spaces rows by that height, it needs Start to have run.
 * SetFriendList rebuilds the rows, stacks them downward and sets the scroll content length.
 * SendGiftToFriend spends from a counter that starts at 5 and sends each gift through
 * NetworkManagerUnity.
 */
using UnityEngine;
using System.Collections.Generic;

public class SendEnergyPopupController : MonoBehaviour
{
    public PopupController popup;
    public tk2dTextMesh giftCounter;
    public tk2dUIScrollableArea ScrollableArea;

    private FriendEnergyItemController _itemPrefab;
    private float _itemHeight;
    /// <summary>
    /// Extra gap between rows. Nothing in this class assigns it, so rows are spaced by _itemHeight
    /// alone unless it is set elsewhere.
    /// </summary>
    private float _itemOffset;

    public Transform ItemsContainer;
    public Transform BottomMask;
    public Transform TopMask;

    public List<FriendEnergyItemController> friendsItems = new List<FriendEnergyItemController>();

    private float _StartYPosition = 13.0f;
    public int giftsLeft = 5;

    private static SendEnergyPopupController _instance = null;

    public static SendEnergyPopupController Instance
    {
        get
        {
            return _instance;
        }
    }

    void Awake()
    {
        // A later instance does not replace the first, and _instance is not cleared on destroy.
        if (_instance != null)
        {
            return;
        }
        _instance = this;
    }

    void Start()
    {
        Init();
    }

    private void Init()
    {
        _itemPrefab = Resources.Load<FriendEnergyItemController>("Prefabs/UIItems/FriendEnergyItem");
        // Sprite dimensions are scaled by 1/32 to get world units; for example, a background 64
        // pixels tall gives a row height of 2.
        _itemHeight = (_itemPrefab.Background.dimensions * 0.03125f).y;
    }

    public void SetFriendList(List<FBFriend> friendList)
    {
        // A null list leaves the current rows untouched, while an empty list removes them all.
        if (friendList == null)
        {
            return;
        }

        for (int i = 0; i < friendsItems.Count; ++i)
        {
            // Old rows are destroyed before the list is cleared, so no row outlives its entry;
            // Destroy takes effect at the end of the frame.
            Destroy(friendsItems[i].gameObject);
        }

        Debug.LogError(friendList.Count);
        friendsItems.Clear();

        for (int i = 0; i < friendList.Count; ++i)
        {
            CreateFriendItem(friendList[i]);
        }

        SortItems();
        CalculateContentLength();
    }

    private void CreateFriendItem(FBFriend friend)
    {
        FriendEnergyItemController item = Instantiate(_itemPrefab) as FriendEnergyItemController;
        item.transform.parent = ItemsContainer;
        // This world position is temporary; SortItems sets the final local position.
        item.transform.position = Vector3.zero;
        item.transform.localScale = Vector3.one;
        item.Init(friend);
        friendsItems.Add(item);
    }

    private void SortItems()
    {
        // Example: with a row height of 2 and no offset, rows land at local y 13, 11, 9 and so on.
        float yPosition = _StartYPosition;
        for (int i = 0; i < friendsItems.Count; ++i)
        {
            friendsItems[i].transform.localPosition = new Vector3(0.0f, yPosition, 0.0f);
            yPosition -= _itemHeight + _itemOffset;
        }
    }

    public void CalculateContentLength()
    {
        float visibleLength = Mathf.Abs(BottomMask.localPosition.y - TopMask.localPosition.y);
        // Example: 6 rows of height 2 give 12 plus a 5-unit margin, 17. With a visible length of
        // 10 the content length is 7; if the visible length exceeds the items' length it is 0,
        // meaning no scrolling.
        float itemsLength = friendsItems.Count * _itemHeight + friendsItems.Count * _itemOffset + 5.0f;
        ScrollableArea.ContentLength = visibleLength > itemsLength ? 0.0f : Mathf.Abs(visibleLength - itemsLength);
    }

    private void UpdateGiftCounter()
    {
        giftCounter.text = giftsLeft.ToString() + " gifts left";
    }

    public void ShowPopup()
    {
        // The counter is refreshed on every show, so it reflects gifts spent since the last time
        // it was shown.
        popup.Show(null, false);
        UpdateGiftCounter();
    }

    public void ClosePopup()
    {
        popup.Hide(null, false);
    }

    public void SendGiftToFriend(string friendID)
    {
        // Once giftsLeft reaches 0, further calls send nothing and change nothing. The counter
        // drops before the network call, so a failed send is still counted.
        if (giftsLeft <= 0)
        {
            return;
        }

        giftsLeft--;
        UpdateGiftCounter();
        NetworkManagerUnity.Instance.SendEnergyGiftToExternalUser(friendID);
    }

    void Update()
    {
    }
}
