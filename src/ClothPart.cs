/// <summary>
/// Clothing slots, one per covered body region plus hips. Count equals 16, the number of slots
/// listed before it.
/// </summary>
public enum ClothPart
{
    HeadCloth,

    NeckCloth,
    ChestCloth,

    LeftArmCloth0,
    LeftArmCloth1,
    LeftArmCloth2,

    RightArmCloth0,
    RightArmCloth1,
    RightArmCloth2,

    LeftLegCloth0,
    LeftLegCloth1,
    LeftLegCloth2,

    RightLegCloth0,
    RightLegCloth1,
    RightLegCloth2,
    HipsCloth,

    Count
}
