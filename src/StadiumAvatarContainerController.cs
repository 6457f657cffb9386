/*
 * Places friend avatars, optionally led by the user's own, inside a container on the stadium view.
 * Init and ShowUserAvatar both clear the container and create avatar objects from the
 * MapAvatarObject prefab for the first entries of the list. Reposition then spreads them
 * diagonally, mirrored on x when the stadium is flipped.
 */
using UnityEngine;
using System.Collections.Generic;

public class StadiumAvatarContainerController : MonoBehaviour
{
    public enum ListSide { Left, Right }
    private List<FBFriend> EntitiesList = new List<FBFriend>();

    public Transform Container;
    private ListSide listSide;
    private List<StadiumAvatarController> AvatarControllerList = new List<StadiumAvatarController>();

    private int AvatarsLimit = 4;

    void Start()
    {

    }

    public void Init(List<FBFriend> list, bool isFlippedStadium = false)
    {
        listSide = isFlippedStadium ? ListSide.Right : ListSide.Left;
        
        ClearList();
        this.EntitiesList = list;
        CreateAvatarsObjects();
        Reposition();   
    }

    private void ClearList()
    {
        foreach (Transform t in Container)
        {
            GameObject.Destroy(t.gameObject);
        }
        AvatarControllerList.Clear();
    }

    public void RemoveAvatars()
    {
        this.ClearList();
    }

    private void CreateAvatarsObjects()
    {
        if (EntitiesList.Count == 0) return;

        for(int i =0; i < EntitiesList.Count;i++)
        {
            // The check uses <= 4, so indices 0 to 4 pass and up to five friends are shown; null
            // entries are skipped.
            if(i <= AvatarsLimit && EntitiesList[i] != null)
            {
                AvatarControllerList.Add(AvatarObject(EntitiesList[i]));
            }
        }
    }

    private StadiumAvatarController AvatarObject(FBFriend entitiy = null, bool isUser = false)
    {
        GameObject avatarObject = Instantiate(Resources.Load("Prefabs/StadiumAvatars/MapAvatarObject")) as GameObject;
        avatarObject.transform.parent = Container;
        avatarObject.transform.localScale = Vector3.one;
        avatarObject.transform.localPosition = Vector3.zero;
        StadiumAvatarController AvatarController = avatarObject.GetComponent<StadiumAvatarController>();
        AvatarController.Init(entitiy, isUser);

        return AvatarController;
    }

    public void ShowUserAvatar()
    {
        // Reuses the list from the last Init and puts the user's avatar first.
        ClearList();

        AvatarControllerList.Add(AvatarObject(null, true));
        CreateAvatarsObjects();
        Reposition();
    }

    private void Reposition()
    {
        float startHeight = 0;
        float containerHeight = 2;
        float startX = 0.0f;
        float containerWidth = 4;
        float Zoffset = 0.01f;

        int count = AvatarControllerList.Count;

        // A lone avatar is centered: startX becomes 2 and startHeight 1.
        if (count == 1)
        {
            startX = ((containerWidth - startX) / 2.0f);
            startHeight = (containerHeight - startHeight) / 2.0f;
        }

        for (int i = 0; i < count; i++)
        {
            float posX = 0;
            // The left side steps x by 4 / count, so four avatars get x = 0, 1, 2, 3; the right
            // side negates startX - 4 + step, giving 4, 3, 2, 1, and a lone avatar gets 2 on
            // either side.
            if(listSide == ListSide.Left)
            {
                 posX = startX + (containerWidth / count)*i;
            }
            else
            {
                posX = startX - containerWidth + (containerWidth / count) * i;
                posX *= -1;
            }

            
            // y rises by 2 / count and z by 0.01 per avatar, so later avatars sit higher and at
            // larger z.
            float posY = startHeight + (containerHeight / count) * i;
            float posZ = Zoffset * i;

            AvatarControllerList[i].transform.localPosition = new Vector3(posX, posY, posZ);
        }
    }
}
