/*
 * Fills a squad-capacity bar from the player inventory count divided by the squad capacity. It
 * turns the bar and icon to the red set when the inventory is full or over, and writes
 * "count/capacity" as text. For example, 45 of 50 gives 0.9 with yellow sprites, while 50 of 50
 * gives 1.0, red sprites and the label "50/50".
 */
using UnityEngine;

public class SquadCapacityProgressBarController : MonoBehaviour
{
    public tk2dUIProgressBar SquadCapacityProgressBar;
    public tk2dBaseSprite SquadCapacityBarSprite;
    public tk2dBaseSprite SquadCapacityIconSprite;
    public tk2dTextMesh SquadCapacityLabel;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }


    public void SetSquadCapacity()
    {
        int globalInventorySize = FormationManager.Instance.GlobalInventory.Count;
        int squadCapacity = ParametersManager.Instance.SquadCapacity; 
        // Both values are cast to float, so a capacity of 0 gives infinity or NaN rather than an
        // exception.
        SquadCapacityProgressBar.Value = ((float)globalInventorySize / (float)squadCapacity);

        if (globalInventorySize >= squadCapacity)
        {
            SquadCapacityBarSprite.SetSprite("squad_capacity_red_bar");
            SquadCapacityIconSprite.SetSprite("squad_capacity_icon_b");
        }
        else
        {
            SquadCapacityBarSprite.SetSprite("squad_capacity_yellow_bar");
            SquadCapacityIconSprite.SetSprite("squad_capacity_icon_w");
        }

        SquadCapacityLabel.text = globalInventorySize.ToString() + "/" + squadCapacity.ToString();
    }
}
