namespace LootEdit
{
    /// <summary>
    /// LootCatalog category indices by name.
    /// </summary>
    public enum LootCategories
    {
        Weapon = 0,
        Consumables = 4,
        Incantations = 5
    }
}
