/*
 * Sets the role label from the localized text for RoleLocalizationID at Start, and calling Init
 * again refreshes it.
 */
using UnityEngine;

public class CreditsRecord : MonoBehaviour
{
	private void Start()
	{
		this.Init();
	}

	public void Init()
	{
		this.RoleTextMesh.text = Localization.instance.Get(this.RoleLocalizationID);
	}

	private void Update()
	{
	}

	public tk2dTextMesh RoleTextMesh;

	public tk2dTextMesh MembersTextMesh;

	public string RoleLocalizationID = string.Empty;
}
