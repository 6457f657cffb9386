/*
 * Small player portrait for one slot on the squad pitch. Initialize picks the male or female
 * sprite set from the entity's gender and hides the other set. It builds the face from sprites
 * named after the skin number, and EvolutionManager chooses the hair and head clothes from type,
 * variant and evolution level. The entity and slot data are kept so Click can open the player
 * details for that slot and mark the portrait as clicked on the field.
 */
using UnityEngine;

public class SquadMiniPortraitController : MonoBehaviour
{
    public GameObject Man;
    public tk2dBaseSprite Head_Man;
    public tk2dBaseSprite Hair_Man;
    public tk2dBaseSprite Eyes_Man;
    public tk2dBaseSprite Ears_Man;
    public tk2dBaseSprite HeadClothes_Man;
    public tk2dBaseSprite Mouth_Man;
    public GameObject Woman;
    public tk2dBaseSprite Head_Woman;
    public tk2dBaseSprite Hair_Woman;
    public tk2dBaseSprite Eyes_Woman;
    public tk2dBaseSprite Ears_Woman;
    public tk2dBaseSprite HeadClothes_Woman;
    public tk2dBaseSprite Mouth_Woman;
    public tk2dSprite Background;
    public tk2dSlicedSprite Outline;
    private SquadController squadController;
    private PlayerEntity entity;
    private int pitchPosition;
    private int pitchDepth;
    private int numberOfPlayersOnLane;
    public GameObject TutorialMask;

    void Start()
    {

    }

    void Update()
    {

    }

    public void Initialize(PlayerEntity entity, SquadController squadController, int pitchPosition, int pitchDepth, int numberOfPlayersOnLane)
    {
        // These references point at whichever gender's sprites are shown, so the code below is
        // written once for both sets.
        tk2dBaseSprite MouthReference = null;
        tk2dBaseSprite HairReference = null;
        tk2dBaseSprite EyesReference = null;
        tk2dBaseSprite EarsReference = null;
        tk2dBaseSprite HeadReference = null;
        tk2dBaseSprite HeadClothesReference = null;

        if (entity.Gender == GenderType.Male)
        {
            HeadReference = Head_Man;
            EarsReference = Ears_Man;
            EyesReference = Eyes_Man;
            HairReference = Hair_Man;
            MouthReference = Mouth_Man;
            HeadClothesReference = HeadClothes_Man;

            Man.gameObject.SetActive(true);
            Woman.gameObject.SetActive(false);
        }
        else
        {
            HeadReference = Head_Woman;
            EarsReference = Ears_Woman;
            EyesReference = Eyes_Woman;
            HairReference = Hair_Woman;
            MouthReference = Mouth_Woman;
            HeadClothesReference = HeadClothes_Woman;

            Man.gameObject.SetActive(false);
            Woman.gameObject.SetActive(true);
        }

        this.numberOfPlayersOnLane = numberOfPlayersOnLane;
        this.pitchPosition = pitchPosition;
        this.pitchDepth = pitchDepth;
        this.entity = entity;
        this.squadController = squadController;

        // Skin is padded to three digits, so skin 7 gives "chara_007_he"; the other face parts
        // differ only in the suffix.
        HeadReference.SetSprite(string.Format("chara_{0}_he", ((int)entity.Skin).ToString("D3")));
        EarsReference.SetSprite(string.Format("chara_{0}_ea", ((int)entity.Skin).ToString("D3")));
        EyesReference.SetSprite(string.Format("chara_{0}_eo", ((int)entity.Skin).ToString("D3")));
        HairReference.SetSprite(string.Format("chara_{0}_ha", ((int)entity.Skin).ToString("D3")));
        MouthReference.SetSprite(string.Format("chara_{0}_m", ((int)entity.Skin).ToString("D3")));
        // Hair can be hidden for some type, variant and level combinations; its position comes
        // from the skin number and keeps the current z.
        HairReference.gameObject.SetActive(EvolutionManager.Instance.GetIsHairVisible((int)entity.PlayerType, entity.Variant - 1, entity.EvolutionLevel));
        HairReference.transform.localPosition = GameGlobals.DefaultHairPosition((int)entity.Skin, HairReference.transform.localPosition.z);

        string headClothesSpriteName = EvolutionManager.Instance.GetClothSpriteName((int)entity.PlayerType, entity.Variant - 1, entity.EvolutionLevel, (int)ClothPart.HeadCloth);

        // The comparison ignores case, so "None" and "NONE" also hide the head clothes.
        if (headClothesSpriteName.ToLower() == "none")
        {
            HeadClothesReference.gameObject.SetActive(false);
        }
        else
        {
            HeadClothesReference.gameObject.SetActive(true);
            HeadClothesReference.SetSprite(EvolutionManager.Instance.GetCollectionData((int)entity.PlayerType, entity.Variant - 1, entity.EvolutionLevel), headClothesSpriteName);
            // The offset is added to x and subtracted from y, starting from the sprite's current
            // local position.
            Vector3 offsetNudge = EvolutionManager.Instance.GetClothOffset((int)entity.PlayerType, entity.Variant - 1, entity.EvolutionLevel, (int)ClothPart.HeadCloth);
            Vector3 position = new Vector3(HeadClothesReference.gameObject.transform.localPosition.x + offsetNudge.x, HeadClothesReference.gameObject.transform.localPosition.y - offsetNudge.y, HeadClothesReference.gameObject.transform.localPosition.z);
            HeadClothesReference.gameObject.transform.localPosition = position;
        }

        // Box and outline sprites use the lane number, e.g. lane 2 gives "SquadSetup_box_2".
        Background.SetSprite("SquadSetup_box_" + pitchPosition.ToString());
        Outline.SetSprite("SquadSetup_box_outline_" + pitchPosition.ToString());
    }

    public void Click()
    {
        // Does nothing before Initialize has run, or when the details panel already shows this
        // same entity, so repeated clicks don't reopen it.
        if (squadController == null) return;
        if (squadController.PlayerDetails.entity == this.entity) return;
        squadController.ShowPlayerDetails(entity, pitchPosition, pitchDepth, numberOfPlayersOnLane);
        squadController.FieldController.DoClick(this.gameObject);

    }
}
