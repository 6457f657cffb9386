/// <summary>
/// In-app purchase product identifier strings: six currency packs, one youth academy item and one
/// starter bundle. These are const, so the compiler copies the values into every call site, and any
/// code using them needs rebuilding if a value changes.
/// </summary>
public static class EnumiAPProducts
{
    public const string CurrPack1 = "com.lanritix.puzzlesoccer.cur_pack1";
    public const string CurrPack2 = "com.lanritix.puzzlesoccer.cur_pack2";
    public const string CurrPack3 = "com.lanritix.puzzlesoccer.cur_pack3";
    public const string CurrPack4 = "com.lanritix.puzzlesoccer.cur_pack4";
    public const string CurrPack5 = "com.lanritix.puzzlesoccer.cur_pack5";
    public const string CurrPack6 = "com.lanritix.puzzlesoccer.cur_pack6";
    public const string YouthAcademy = "com.lanritix.puzzlesoccer.youth_academy";

    public const string Bundle_StarterPack = "com.lanritix.puzzlesoccer.starter_pack";
}
