namespace OnOffCharge2
{
    /// <summary>
    /// Skin colours, numbered as the registry's Color value stores them (0 to 3).
    /// </summary>
    public enum GuiSkinColor
    {
        Red = 0,
        Blue = 1,
        Orange = 2,
        Green = 3
    }
}
