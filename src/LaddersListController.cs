/*
 * Builds a vertical, scrolling ladder list. FillList clears old rows, instantiates one
 * PvpPlayerContentController row per entry, sizes the scroll area and stacks the rows from the
 * top. The row prefab loads lazily on the first row created, and loading it also sets the row
 * height that the layout depends on.
 */
using UnityEngine;
using System.Collections.Generic;

public class LaddersListController : MonoBehaviour
{ 
	public Transform listContainer;
	private PvpPlayerContentController _itemPrefab;
	private float _itemHeight;
	private float _itemOffset = 1.0f;
	private float _StartYPosition = 2.5f;

	public Transform BottomMask;
	public Transform TopMask;
	public tk2dUIScrollableArea ScrollableArea;
	public DeactivateInvisibleChildren Deactivator;

	List<PvpPlayerContentController> list = new List<PvpPlayerContentController>();

	private int defaultPos = 0 ;
	private float defaultValue = 0f ;

    protected void Start()
	{
	}

	public void ClearList()
	{
		// Destroy takes effect at the end of the frame, but the list is emptied at once, so layout
		// after this sees only the new rows.
		foreach (Transform t in listContainer)
		{
			Destroy(t.gameObject);
		}
		list.Clear();
	}

	public void FillList(List<LadderPlayerEntity> entityList , bool crown = true , int pos = 0 , float value = 0f)
	{
		ClearList() ;
		for (int i = 0; i < entityList.Count; i++)
		{
			var instance = CreatePlayerItem(listContainer);
			instance.Initialize(entityList[i], i , crown);
			list.Add(instance);
		}

		CalculateContentLength();
		SortPackages();

		// The given scroll value is both applied and stored. Deactivator runs after the rows are
		// positioned, so it sees the new layout.
		defaultValue = value ;
		defaultPos = pos ;
		ScrollableArea.Value = value ;

		Deactivator.OnScroll();
	}

	PvpPlayerContentController CreatePlayerItem(Transform parent)
	{
		if (_itemPrefab == null)
		{
			LoadPrefab();
		}
		var instance = Instantiate(_itemPrefab) as PvpPlayerContentController;
		instance.transform.parent = parent;
		// Placed out of view until SortPackages positions it.
		instance.transform.localPosition = new Vector3(100.0f, 100.0f, 100.0f);
		instance.transform.localScale = Vector3.one;
		return instance;
	}

	private void LoadPrefab()
	{
		_itemPrefab = Resources.Load<PvpPlayerContentController>(string.Format(@"Prefabs/UIItems/PvpPlayerContent"));
		_itemHeight = 6.2f;
	}

	public void CalculateContentLength()
	{		
		float maskTitles = Mathf.Abs(BottomMask.localPosition.y - TopMask.localPosition.y);
		// Content height is the row count times (6.2 + 1.0), plus 4.5. Five rows give 40.5, so
		// with masks 30 apart the scroll length is 10.5; it is 0 when all rows fit.
		float contentHeight = list.Count * _itemHeight + list.Count * _itemOffset + 4.5f;

		ScrollableArea.ContentLength = (maskTitles > contentHeight) ? 0: Mathf.Abs(maskTitles - contentHeight);
	}

	void SortPackages()
	{
		// Rows start at y 2.5 and step down by 7.2 each: 2.5, -4.7, -11.9.
		float localYValue = _StartYPosition;
		for (int i = 0; i < list.Count; i++)
		{
			list[i].transform.localPosition = new Vector3(0.0f, localYValue, 0.0f);
			localYValue -= _itemHeight + _itemOffset;
		}
	}

	private void Update()
	{
	}
}
