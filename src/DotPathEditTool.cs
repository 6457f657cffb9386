using UnityEngine;
using System.Collections.Generic;



/// <summary>
/// EDITOR TOOL for DotPaths generation. All code from this script should be deprecated
/// </summary>
public class DotPathEditTool : MonoBehaviour {
	public GameObject DotPrefab;	//prefab for path dot;
	public iTweenPath Path;			//reference to the path
	public GameObject DotsContainer;//a parent for dots
	public bool CreatePath;
	public bool DeletePath;

	public float PathPrecision = 0.1f;
	GameObject Dot;
	public float DotDistance = 1f;//min distance between each dot

	public List<GameObject> DotList = new List<GameObject>();
	private List<Vector3> DotPosList = new List<Vector3>();



	// Use this for initialization
	void Start () {
	
	}

	private GameObject CreateDot() {
		GameObject dot = Instantiate (DotPrefab) as GameObject;
		dot.transform.parent = DotsContainer.transform;
		dot.transform.localScale = new Vector3 (1, 1, 1);
		DotList.Add (dot);
		return dot;
	}

	private void _CreateVectorPath() {
		//1. Generate global vector path.
		if (Dot == null) Dot = new GameObject ("testDot");
		DotPosList.Clear ();
		float percent = 0;
		// Number of samples along the path; with PathPrecision 0.1 that is 1000 samples, each at
		// k*0.1 percent.
		int precision = (int)(100f/PathPrecision);
		for (int k=0; k<precision; k++) {
			percent = (float)k*PathPrecision;
			// PutOnPath takes a 0..1 fraction, hence dividing the percent by 100; 100 percent is
			// never sampled.
			iTween.PutOnPath (Dot, Path.nodes.ToArray (), percent/100f);
			DotPosList.Add (Dot.transform.localPosition);
		}
		Debug.LogWarning(DotPosList.Count + " path positions ");
	}

	private void _CreatePath() {
		List <Vector3> filteredPathPositions = new List<Vector3>();
		// Clears earlier dots first so repeated runs do not stack duplicates.
		_DeletePath ();
		filteredPathPositions.Clear (); 
		//2. Generate Filtered List from global path
		for (int i=0; i<DotPosList.Count-1; i++) {
			for (int j=i+1; j<DotPosList.Count;j++) {
				float dist = Vector3.Distance (DotPosList [i], DotPosList [j]);
				if (dist > DotDistance) {
					filteredPathPositions.Add (DotPosList [j-1]);
					Debug.Log ("New dot added " + filteredPathPositions.Count);
					GameObject thisDot = CreateDot ();
					thisDot.transform.localPosition = DotPosList [j-1];
					i = j;
					break;
				}
			}
		}
	}
	
	private void _DeletePath() {
		// DestroyImmediate removes the child at once, so index 0 always refers to the next
		// remaining child.
		while (DotsContainer.transform.childCount > 0) {
			DestroyImmediate (DotsContainer.transform.GetChild (0).gameObject);
		}
		DotList.Clear ();
	}

	/// <summary>
	/// The flags reset themselves, so each tick of CreatePath or DeletePath runs once.
	/// </summary>
	private void _Edit() {
		if (CreatePath) {
			CreatePath=false;
			// The sampled positions must be built before _CreatePath filters them.
			_CreateVectorPath ();
			_CreatePath ();
		}
		if (DeletePath) {
			DeletePath = false;
			_DeletePath ();
		}
	}

	// Update is called once per frame
	void Update () {
	}
}
