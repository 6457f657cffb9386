/*
 * Builds a scrolling list of weekly cup rows, two ladder entries per row. FillList destroys the
 * old rows and instantiates a pair prefab from Resources for each pair of entries. It then sizes
 * the scrollable area's content, stacks the rows downward and sets the scroll value. Rows are 12
 * units tall with a 1-unit gap.
 */
using UnityEngine;
using System.Collections.Generic;


public class WeeklyCupListController : MonoBehaviour
{
    public Transform listContainer;
    private WeeklyCupPairController _itemPrefab;
    private float _itemHeight;
    private List<WeeklyCupPairController> list = new List<WeeklyCupPairController>();
    private float _StartYPosition;
    private float _itemOffset = 1f;

    public Transform BottomMask;
    public Transform TopMask;
    public tk2dUIScrollableArea ScrollableArea;

    public DeactivateInvisibleChildren Deactivator;

    int defaultPos;
    float defaultValue;

    void Start()
    {
        
    }

    public void ClearList()
    {
        // Destroy is deferred to the end of the frame, so old children still exist this frame even
        // though the list is cleared at once.
        foreach (Transform t in listContainer)
        {
            Destroy(t.gameObject);
        }
        list.Clear();
    }

    public void FillList(List<LadderPlayerEntity> entityList, float value = 0)
    {
        ClearList();

        // Entries are taken as pairs (0,1), (2,3) and so on; with an odd count the last entry gets
        // no row, so 5 entries make 2 rows.
        for (int i = 0; i < entityList.Count/2; i++)
        {           
            var item = CreatePlayerItem(listContainer);
            item.Players[0].Initialize(entityList[i*2]);
            item.Players[1].Initialize(entityList[i * 2 + 1]);
            list.Add(item);
        }

        CalculateContentLength();
        SortPackages();
        defaultValue = value;
        ScrollableArea.Value = (value);
        Deactivator.OnScroll();
    }

    private WeeklyCupPairController CreatePlayerItem(Transform parent)
    {
        if (_itemPrefab == null)
        {
            LoadPrefab();
        }
        WeeklyCupPairController controller = Instantiate(_itemPrefab) as WeeklyCupPairController;
        controller.transform.parent = parent;
        // Parked out of the way until SortPackages places the row.
        controller.transform.localPosition = new Vector3(100,100,100);
        controller.transform.localScale = Vector3.one;
        return controller;
    }

    /// <summary>
    /// Loaded lazily on the first row; _itemHeight is set only here, so it stays 0 until a row has
    /// been created.
    /// </summary>
    private void LoadPrefab()
    {
        _itemPrefab = Resources.Load<WeeklyCupPairController>(string.Format("Prefabs/UIItems/{0}", "WeeklyCupPairUI"));
        _itemHeight = 12f;
    }

    public void CalculateContentLength()
    {
        float maskLength = Mathf.Abs(BottomMask.localPosition.y - TopMask.localPosition.y);
        // Content is rows times (12 + 1), plus 4.5. The scroll range is how far that exceeds the
        // mask span, or 0 if it fits; for example, 10 rows gives 134.5, and a 60 mask span gives
        // 74.5.
        float contentLength = list.Count * _itemHeight + list.Count * _itemOffset +4.5f;
        ScrollableArea.ContentLength = maskLength > contentLength ? 0f : Mathf.Abs(maskLength - contentLength);
    }

    private void SortPackages()
    {
        // Rows step down from _StartYPosition, which is 0 by default, by 13 each: 0, -13, -26.
        float YPosition = _StartYPosition;
        for (int i = 0; i < list.Count; i++)
        {
            list[i].transform.localPosition = new Vector3(0, YPosition, 0);
            YPosition -= _itemHeight + _itemOffset;
        }
    }

    void Update()
    {

    }
}
