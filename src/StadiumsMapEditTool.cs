/*
 * Edit-mode helper for the stadium map. ExecuteInEditMode makes Update run in the editor, and
 * inspector checkboxes act as one-shot commands that the code switches back off when it acts on
 * them. Update fills AllMapStadiums by ID, can strip old stadium graphics, and can strip them and
 * then re-initialize every entry with the large or flipped prefab. Other helpers collect children
 * into allObjects, regroup mirrored ones and reset X scales while keeping children in place.
 */
using UnityEngine;

[ExecuteInEditMode]
public class StadiumsMapEditTool : MonoBehaviour
{
	public Transform tempContainer_1;
	public Transform tempContainer_2;
	public bool FillAllObjectsList;
	/// <summary>
	/// Slot ID - 1 holds the child whose MapStadiumController ID equals ID, so 82 slots cover IDs 1
	/// to 82.
	/// </summary>
	public Transform[] allObjects = new Transform[82];
	
	public bool MoveObjectsToContainers;
	
	public bool moveAllObjectsTomainContainer;
	
	public bool ChangeScaleX;
	
	public bool changeScaleDots;
	
	public bool FillAllStadiumsList;

	public MapStadiumController[] AllMapStadiums = new MapStadiumController[82];

	public bool RemoveOldStadiums;
	public bool AddLargeStadiums;

	public MapStadiumPrefabController LargeStadiumPrefab;
	public MapStadiumPrefabController LargeStadiumFlippedPrefab;
	// Use this for initialization
	void Start () {
	
	}

	void FillAllObjects()
	{
		if(FillAllObjectsList)
		{
			FillAllObjectsList = false;
			for(int i = 1; i < 83; i++)
			{
				for(int j = 0; j < transform.childCount; j++)
				{
					Transform tr = transform.GetChild(j).transform;
					// Every child needs a MapStadiumController, because a missing one makes
					// GetComponent return null and reading ID then throws. An ID with no child
					// leaves its slot as it was, and when IDs are duplicated the later child wins.
					if(tr.GetComponent<MapStadiumController>().ID == i)
					{
						allObjects[i - 1] = tr;
					}
				}
			}
		}
	}

	void MoveObjects()
	{
		if(MoveObjectsToContainers)
		{
			MoveObjectsToContainers = false;
			for(int i = 0; i < allObjects.Length; i++)
			{
				if(allObjects[i].transform.localScale.x < 0)
				{
					allObjects[i].transform.parent = tempContainer_1.transform;
				}
			}	


		}
	}

	void ChangeObjectScaleWOChangeChildrensScaleAndPosition()
	{
		if(ChangeScaleX)
		{
			ChangeScaleX = false;
			Transform[] tmpContainers = new Transform[tempContainer_1.childCount];
			for(int container = 0; container < tempContainer_1.childCount; container++)
			{
				tmpContainers[container] = tempContainer_1.GetChild(container).transform;
				
			}
			for(int i = 0; i < tmpContainers.Length; i++)
			{
				// Children are copied into an array first because reparenting them changes the
				// container's child indices mid-loop.
				Transform[] tmpChildren = new Transform[tmpContainers[i].childCount];
				for(int j = 0; j < tmpChildren.Length; j++)
				{
					tmpChildren[j] = tmpContainers[i].GetChild(j).transform;
				}
				
				for(int j = 0; j < tmpChildren.Length; j++)
				{
					// Setting parent keeps world position, so moving children out, resetting X
					// scale to 1 and moving them back leaves them in place: with a container at
					// scale -1, a child at world X -2 stays there, and its local X flips from 2 to
					// -2.
					tmpChildren[j].transform.parent = tempContainer_2.transform;
				}
				Vector3 tmpScale = tmpContainers[i].transform.localScale;
				tmpScale.x = 1;
				tmpContainers[i].transform.localScale = tmpScale;
				
				for(int j = 0; j < tmpChildren.Length; j++)
				{
					tmpChildren[j].transform.parent = tmpContainers[i];
				}
			}	
			
		}
	}

	void MoveAllObjectToMainCOntainer()
	{
		if(moveAllObjectsTomainContainer)
		{
			moveAllObjectsTomainContainer = false;
			for(int i = 0; i < allObjects.Length; i++)
			{
				allObjects[i].transform.parent = transform;
			}	
		}
	}

	void ChangeDotsScale()
	{
		if(changeScaleDots)
		{
			changeScaleDots = false;
			for(int j = 0; j < allObjects.Length; j++)
			{
				for(int i = 0; i < allObjects[j].childCount;i++)
				{
					// A child name shorter than three characters makes Substring throw.
					if(allObjects[j].GetChild(i).gameObject.name.Substring(0,3) == "dot")
					{
						Transform tr = allObjects[j].GetChild(i).transform;
						Vector3 tmpScale = tr.transform.localScale;
						tmpScale.x =1;
						tr.transform.localScale = tmpScale;
					}
				}
			}
			
			
			
		}
	}

	void FillAllStadiums()
	{
		if(FillAllStadiumsList)
		{
			FillAllStadiumsList = false;
			for(int i = 1; i < 83; i++)
			{
				for(int j = 0; j < transform.childCount; j++)
				{
					Transform tr = transform.GetChild(j).transform;
					if(tr.GetComponent<MapStadiumController>().ID == i)
					{
						AllMapStadiums[i - 1] = tr.GetComponent<MapStadiumController>();
					}
				}
			}
		}
	}

	void _RemoveOldStadiums()
	{
		for(int i = 0; i < AllMapStadiums.Length; i++)
		{
			if(AllMapStadiums[i].GraphicController != null)
			{
				// In edit mode, objects must be removed with DestroyImmediate.
				DestroyImmediate(AllMapStadiums[i].GraphicController.gameObject);
			}
			else
			{
				if(AllMapStadiums[i].transform.childCount > 1)
				{
					for(int j = 0; j < AllMapStadiums[i].transform.childCount; j++)
					{
						Transform tr = AllMapStadiums[i].transform.GetChild(j);
						// The length check skips a child named exactly Stadium and keeps Substring
						// in range.
						if(tr.name.Length > 7  && tr.name.Substring(0,7) == "Stadium")
						{
							DestroyImmediate(tr.gameObject);
						}
						
					}
					
				}
			}
		}
	}

	void _AddLargeStadiums()
	{
		for(int i = 0; i < AllMapStadiums.Length; i++)
		{
			// Index i becomes ID i + 1, matching the slot layout FillAllStadiums builds.
			AllMapStadiums[i].Init((AllMapStadiums[i].isFlippedStadium)?LargeStadiumFlippedPrefab:LargeStadiumPrefab,Color.red,2,i + 1);
		}
	}

	// Update is called once per frame
	void Update () {
		FillAllStadiums();
		if(RemoveOldStadiums)
		{
			RemoveOldStadiums = false;
			_RemoveOldStadiums();
		}
		if(AddLargeStadiums)
		{
			// Removing first keeps the new large stadium graphics from being added next to the old
			// ones.
			_RemoveOldStadiums();
			AddLargeStadiums = false;
			_AddLargeStadiums();
		}

	}
}
