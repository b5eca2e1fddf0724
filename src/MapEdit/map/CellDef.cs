namespace MapEdit.map
{
    /// <summary>
    /// A cell as its sheet's data file defines it (XTexture.GetOriginalCell): the map code reads
    /// its flags to find arenas, platforms and other marked segments.
    /// </summary>
    public class CellDef : SheetEdit.TextureSheet.XSprite
    {
    }
}
