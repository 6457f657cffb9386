/*
 * Shows one day's card in a youth academy row. Initialize writes the day title (index plus one)
 * and then configures the card from its state. A claimed card reads that day's stored player JSON
 * to show a male or female skeleton, a gold background and evolution stars. A locked card greys
 * the title and shows the locked container.
 */
using UnityEngine;

public class YACardSmallUIController : MonoBehaviour {

    public GameObject LockedContainer;
    public GameObject UnlockedContainer;

    public tk2dTextMesh TopTitleText;
    public tk2dTextMesh TopTitleTextShadow;
    public GameObject LockedBarSpecialPlayer;

    public tk2dBaseSprite BG;

    public CardState State;

    public PlayerSkeletonController Player;
    public PlayerSkeletonController PlayerSkeletonWoman; // two objects deal with gender switching

    public tk2dSprite[] Stars;
    public GameObject UnlockedBarStars;

    void Start () {

    }

    void Update () {

    }

    public void Initialize(int index, CardState state) {
        State = state;
        TopTitleText.text = string.Format(Localization.instance.Get("ID_PLAYERS_DAY"), (index + 1));
        initFromCurrentState(index);
    }

    private void initFromCurrentState(int index)
    {
        // Index 4 uses the rare background; all other days use the ordinary one.
        if (index == 4) {
            BG.SetSprite("YouthAcademy_0019_Slot_inactive_rare");
        } else {
            BG.SetSprite("YouthAcademy_0020_Slot_inactive_ordinary");
        }
        switch (State) {
            // Reads the player saved under "YouthAcademyPlayerJsonDay" plus the index and shows
            // only the skeleton that matches the gender.
            case CardState.AlreadyClaimed:
                PlayerEntity playerAlreadyClaimed = PlayerEntity.CreateFromInventoryJSON(SaveLoadManager.Instance.GetString("YouthAcademyPlayerJsonDay" + index.ToString(), string.Empty));

                if (playerAlreadyClaimed.Gender == GenderType.Male) {
                    PlayerSkeletonWoman.gameObject.SetActive(false);
                    Player.gameObject.SetActive(true);
                    Player.SetupFromEntity(playerAlreadyClaimed, true);

                } else {
                    Player.gameObject.SetActive(false);
                    PlayerSkeletonWoman.gameObject.SetActive(true);
                    PlayerSkeletonWoman.SetupFromEntity(playerAlreadyClaimed, true);

                }
                Player.SetupFromEntity(playerAlreadyClaimed, true);

                TopTitleText.color = Color.white;
                TopTitleTextShadow.gameObject.SetActive(false);

                LockedContainer.SetActive(false);
                UnlockedContainer.SetActive(true);

                BG.SetSprite("YouthAcademy_0018_Slot_gold_small");  //change sprite in target gameObject

                SetUnlockedCardStars(index);

                break;
            // Available and coming-soon cards keep only the background set above.
            case CardState.Available:
                break;
            case CardState.ComingSoon:
                break;
            case CardState.Locked:
                TopTitleText.color = new Color (103f / 255f, 113f / 255f, 152f / 255f);
                TopTitleTextShadow.gameObject.SetActive(true);
                LockedContainer.SetActive(true);
                UnlockedContainer.SetActive(false);

                // Only index 4 shows the special-player bar while locked.
                if (index == 4) {
                    LockedBarSpecialPlayer.SetActive(true);
                } else {
                    LockedBarSpecialPlayer.SetActive(false);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Parses the stored player to get its current and maximum stars, then shows one star object
    /// per possible level.
    /// </summary>
    private void SetUnlockedCardStars(int index)
    {
        int currentEvolution = (PlayerEntity.CreateFromInventoryJSON(SaveLoadManager.Instance.GetString("YouthAcademyPlayerJsonDay" + index.ToString(), string.Empty))).CurrentStars;
        int maxEvolution = (PlayerEntity.CreateFromInventoryJSON(SaveLoadManager.Instance.GetString("YouthAcademyPlayerJsonDay" + index.ToString(), string.Empty))).MaxEvolutionLevel;

        UnlockedBarStars.SetActive(true);

        for (int i = 0; i < Stars.Length; i++) {
            // With 5 stars, max 3 and current 2: stars 0–1 are filled, star 2 is empty and stars
            // 3–4 are hidden.
            if (i > maxEvolution - 1) {
                Stars[i].gameObject.SetActive(false);
            } else {
                Stars[i].gameObject.SetActive(true);
            }
            Stars[i].SetSprite((i < currentEvolution) ? "star" : "star_empty");
        }
    }
}
