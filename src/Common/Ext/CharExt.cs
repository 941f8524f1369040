/// <summary>
/// Converts a digit character to its number by subtracting '0', so '7' gives 7.
/// </summary>
public static class CharExt
{
    public static int ToInt(this char self)
    {
        return self - '0';
    }
}
