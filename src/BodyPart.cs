/// <summary>
/// Body parts of a character. The final Count member equals 20, the number of parts listed before
/// it.
/// </summary>
public enum BodyPart
{
    Head,
    Hair,
    Eyebrows,
    Eyes,
    Ears,
    Neck,
    Chest,

    LeftArm0,
    LeftArm1,
    LeftArm2,

    RightArm0,
    RightArm1,
    RightArm2,

    LeftLeg0,
    LeftLeg1,
    LeftLeg2,

    RightLeg0,
    RightLeg1,
    RightLeg2,

    Mouth,

    Count
}
