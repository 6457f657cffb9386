/// <summary>
/// Progress state of a map stadium; locked is 0, so an unset state reads as locked.
/// </summary>
public enum StadiumState
{
    locked,
    active,
    done
}
