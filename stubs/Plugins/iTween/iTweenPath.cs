// Stand-in for iTween's path component (iTweenPath): holds the path's nodes, as set in the editor.
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
	public List<Vector3> nodes = new List<Vector3>();
}
