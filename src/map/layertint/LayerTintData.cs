/*
 * Fills the shared static array LayerTintCatalog.layerTintData with 27 preset entries in slots 0
 * through 26. Each entry is built in one statement from a string label, 24 numbers, a boolean, 13
 * more numbers and an array of nineteen LayerTintCatalog.LayerTintLayer values of five floats
 * each. SetData keeps no state of its own and writes only into the catalog's array, so that array
 * must already exist with at least 27 elements. In every entry, a false flag goes with layer slots
 * 0–10 carrying values and slots 11–18 all zero, while a true flag goes with the reverse.
 */
using ProjectTower.map.layertint;

namespace ProjectTower.map.layertint;
/// <summary>
/// Has no fields or instances and only hosts the static loader. This class has the same simple name
/// as the nested type LayerTintCatalog.LayerTintData, so inside this body a bare LayerTintData
/// would bind to this enclosing class. That is why every construction below writes out the
/// LayerTintCatalog prefix; dropping it would fail to compile, because this class has no matching
/// constructor.
/// </summary>
public class LayerTintData
{
    /// <summary>
    /// Assigns slots 0 to 26 in index order, each with a newly constructed entry, and returns
    /// nothing. Each call replaces whatever objects sat in those slots, so a second call leaves
    /// equal but new instances, and slots past 26 are left as they were. If layerTintData is null,
    /// the first assignment throws NullReferenceException. If the array is shorter than 27, an
    /// IndexOutOfRangeException stops the run partway, with the lower slots already written. A
    /// constructor that throws also leaves earlier slots set and later ones untouched.
    /// </summary>
    public static void SetData()
    { 
        // Arguments are positional, in this order: label, 24 numbers, flag, 13 numbers, then
        // layers. Swapping two neighbouring numbers therefore still compiles and silently moves a
        // value onto the wrong parameter. Plain integer literals such as 0 compile where the other
        // values are float literals, because C# converts int to float implicitly. Here the flag is
        // false, so slots 0–10 carry values. In slots 0–4 the fourth component rises 0, 0.1, 0.2,
        // 0.4, 0.7 while the fifth falls 0.8, 0.7, 0.5, 0.4, 0.2. In slots 5–10 the fifth steps
        // from 0 to 0.5 by 0.1.
        LayerTintCatalog.layerTintData[0] = new LayerTintCatalog.LayerTintData("Outside", 
            1f, 1f, 1f, 1f, 1f, 1f, 0.1f, 1f, 0.2f, 1f, 1.2f, 0.1f, 0f, 0.5f, 3f, 0.5f, 1f, 0.5f, 0.8f, 0.8f, 0.8f, 0f, 0f, 0f, false,
            0.4f, 0, 0, 0, 0, 0, 1f, 0, 1f, 0f, 0f, 0.5f, 0.5f, 
            new LayerTintCatalog.LayerTintLayer[] {
            new LayerTintCatalog.LayerTintLayer(0.8f, 0.8f, 0.8f, 0f, 0.8f),
            new LayerTintCatalog.LayerTintLayer(0.8f, 0.8f, 0.8f, 0.1f, 0.7f),
            new LayerTintCatalog.LayerTintLayer(0.8f, 0.8f, 0.8f, 0.2f, 0.5f),
            new LayerTintCatalog.LayerTintLayer(0.8f, 0.8f, 0.8f, 0.4f, 0.4f),
            new LayerTintCatalog.LayerTintLayer(0.8f, 0.8f, 0.8f, 0.7f, 0.2f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.1f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.2f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.3f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.4f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.5f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f) });
        
        
        // The flag is true, so slots 0–10 are zero and slots 11–18 carry the values. In slots
        // 11–14 the fifth component falls 0.846666667, 0.726666667, 0.62, 0.526666667, while the
        // fourth stays at or below 0.02. Slot 12 is the only one of these with a nonzero first
        // component. Slots 15–18 end with fifth values 0, 0.5, 0.8, 1. A float keeps about seven
        // significant digits, so the trailing digits of literals such as 1.306666667f are rounded
        // away when stored.
        LayerTintCatalog.layerTintData[1] = new LayerTintCatalog.LayerTintData("Dungeon", 
            1f, 1f, 1f, 1f, 1f, 1f, -0.1f, 1.306666667f, 0.51333333f, 1f, 0.92f, 0.706666667f, 0.1f, 0.526666667f, 1.173333333f, 0.44f, 1f, 0.24f, 0f, 0f, 0f, -1f, -1f, -1f, true,
            0.5f, 0, 0, 0, 0, 0.05f, 1f, 1f, 0f, 0f, 0f, 0.8f, 0.786666667f,
            new LayerTintCatalog.LayerTintLayer[] {
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0.006666667f, 0.846666667f),
            new LayerTintCatalog.LayerTintLayer(0.006666667f, 0f, 0f, 0.006666667f, 0.726666667f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0.02f, 0.62f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0.02f, 0.526666667f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0.973333333f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.5f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.8f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 1f) });
        
        
        // The flag is true, so the values sit in slots 11–18. Slots 11–14 are all (0, 0, 0, 1, x),
        // with x falling 0.9, 0.8, 0.673333333, 0.446666667. Slots 15–18 restart at 0 and climb
        // 0.8, 0.9, 1. The second row opens with 1f and closes with 1f, 1f, whereas Dungeon's row
        // closes with 0.8f, 0.786666667f. The seventh head value is 0f, where Dungeon has -0.1f.
        LayerTintCatalog.layerTintData[2] = new LayerTintCatalog.LayerTintData("Sanctuary", 
            1f, 1f, 1f, 1f, 1f, 1f, 0f, 1.25f, 0.446666667f, 0.973333333f, 1f, 1.053333333f, 0.1f, 0.5f, 2f, 0.4f, 0.986666667f, 0.5f, 0f, 0f, 0f, -1f, -1f, -1f, true,
            1f, 0, 0, 0, 0, 0f, 1f, 1f, 0f, 0f, 0f, 1f, 1f,
            new LayerTintCatalog.LayerTintLayer[] {
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.9f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.8f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.673333333f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.446666667f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.8f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.9f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 1f) });
        
        
        // The head opens 1, 0.9, 0.8 rather than three 1s, a start shared only with Dome. Slots
        // 11–14 share the first three components (0.2, 0.15, 0.1) and a fourth of 0, and their
        // fifth falls 1, 0.85, 0.75, 0.5. Slots 15–18 end with fifth values 0, 0, 0.8, 1 and a
        // fourth of 1, the same run that ShipIn, Dark Cave, Dome and Ruins use. Each entry
        // constructs its own layer objects, so editing one entry's run leaves the others
        // unchanged.
        LayerTintCatalog.layerTintData[3] = new LayerTintCatalog.LayerTintData("Fortress", 
            1f, 0.9f, 0.8f, 1f, 1f, 1f, -0.1f, 1.35f, 0.5f, 1f, 1.12f, 0.36f, 0.1f, 0.533333333f, 0.88f, 0.24f, 1f, 0.5f, 0f, 0f, 0f, -1f, -1f, -1f, true,
            0.76f, 0, 0, 0, 0, 0.02f, 1f, 1f, 0f, 0f, 0f, 0.66f, 0.5f,
            new LayerTintCatalog.LayerTintLayer[] {
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0.2f, 0.15f, 0.1f, 0f, 1f),
            new LayerTintCatalog.LayerTintLayer(0.2f, 0.15f, 0.1f, 0f, 0.85f),
            new LayerTintCatalog.LayerTintLayer(0.2f, 0.15f, 0.1f, 0f, 0.75f),
            new LayerTintCatalog.LayerTintLayer(0.2f, 0.15f, 0.1f, 0f, 0.5f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.8f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 1f) });
        
        
        // The flag is false, so slots 0–10 carry the values. Slot 0's first three components (0.3,
        // 0.4, 0.35) equal the 19th–21st head numbers. Slots 1–3 scale that triple by 0.8, 0.6 and
        // 0.4. For example, 0.4 × 0.6 gives slot 2's 0.24 and 0.35 × 0.4 gives slot 3's 0.14. Slot
        // 4 breaks the scaling, with its own triple and a fourth of 0.593333333. Slots 5–10 climb
        // 0, 0.386666667, 0.5, 0.6, 0.7, 0.8. Only this entry, Swamp and Darkwoods have 1 as the
        // second row's eleventh number.
        LayerTintCatalog.layerTintData[4] = new LayerTintCatalog.LayerTintData("Forest", 
            0.8f, 0.8f, 1f, 0.85f, 1f, 0.85f, -0.01f, 1.6f, 0.406666667f, 1.013333333f, 0.973333333f, 0.853333333f, 0.05f, 0.5f, 0.693333333f, 0.32f, 0.125f, 0.006666667f, 0.3f, 0.4f, 0.35f, -1f, -0.8f, -0.9f, false,
            0.633333333f, 0, 0, 0, 0, 0.01f, 1f, 0f, 0f, 0f, 1f, 0.5f, 0.9f,
            new LayerTintCatalog.LayerTintLayer[] {
            new LayerTintCatalog.LayerTintLayer(0.3f, 0.4f, 0.35f, 1f, 0.9f),
            new LayerTintCatalog.LayerTintLayer(0.24f, 0.32f, 0.28f, 1f, 0.8f),
            new LayerTintCatalog.LayerTintLayer(0.18f, 0.24f, 0.21f, 1f, 0.7f),
            new LayerTintCatalog.LayerTintLayer(0.12f, 0.16f, 0.14f, 0.62f, 0.693333333f),
            new LayerTintCatalog.LayerTintLayer(0.146666667f, 0.206666667f, 0.126666667f, 0.593333333f, 0.713333333f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.386666667f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.5f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.6f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.7f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.8f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f) });
        
        // The flag is false. The 19th–21st head numbers are (0.4, 0.4, 0.31), and slots 0–2 use
        // 0.9 times that triple: 0.4 × 0.9 = 0.36 and 0.31 × 0.9 = 0.279. Slots 0 and 1 are
        // identical, and slot 2 differs only in having a fourth of 0. Slots 5–10 climb 0, 0.5,
        // 0.9, 0.95, 0.975, 1; the last four match Inner Palace's slots 7–10. Head values four to
        // six are 1.4, 1.4, 1.1, and the 22nd–24th are each -0.826666667.
        LayerTintCatalog.layerTintData[5] = new LayerTintCatalog.LayerTintData("Village", 
            0.8f, 0.8f, 0.8f, 1.4f, 1.4f, 1.1f, 0.02666664f, 1.333333333f, 0.5f, 1f, 0.973333333f, 0.9f, 0f, 0.52f, 0.533333333f, 0.386666667f, 0.286666667f, 0.006666667f, 0.4f, 0.4f, 0.31f, -0.826666667f, -0.826666667f, -0.826666667f, false,
            0.6f, 0, 0, 0, 0, 0.006666667f, 1f, 0f, 0f, 0.6f, 0f, 0.6f, 0.5f,
            new LayerTintCatalog.LayerTintLayer[] {
            new LayerTintCatalog.LayerTintLayer(0.36f, 0.36f, 0.279f, 0.5f, 0.9f),
            new LayerTintCatalog.LayerTintLayer(0.36f, 0.36f, 0.279f, 0.5f, 0.9f),
            new LayerTintCatalog.LayerTintLayer(0.36f, 0.36f, 0.279f, 0f, 0.8f),
            new LayerTintCatalog.LayerTintLayer(0.24f, 0.186666667f, 0.153333333f, 0.36f, 0.7f),
            new LayerTintCatalog.LayerTintLayer(0.026666667f, 0.033333333f, 0.026666667f, 0.5f, 0.7f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.5f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.9f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.95f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.975f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 1f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f) });

        // The flag is true. The seventh head value, -0.15, is the lowest of any entry, and the
        // eleventh, 1.986666667, is among the largest. The 22nd–24th head numbers are -1.92,
        // -1.973333333, -1.946666667. Slots 11–13 are (0, 0, 0, 1, x), with x falling 0.8, 0.6,
        // 0.4. Slot 14 alone adds first and second components of 0.146666667 and 0.12. Slots 15–18
        // end with the 0, 0, 0.8, 1 run, and the second row's seventh number is 0.75.
        LayerTintCatalog.layerTintData[6] = new LayerTintCatalog.LayerTintData("ShipIn", 
            1f, 1f, 1f, 1f, 0.95f, 0.9f, -0.15f, 1.28f, 0.32f, 1.013333333f, 1.986666667f, 0.666666667f, 0.1f, 1f, 1.08f, 0.5f, 1f, 0.213333333f, 0.4f, 0.4f, 0.4f, -1.92f, -1.973333333f, -1.946666667f, true,
            0.786666667f, 0, 0, 0, 0, 0.046666667f, 0.75f, 1f, 0f, 0f, 0f, 1f, 1f,
            new LayerTintCatalog.LayerTintLayer[] {
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.8f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.6f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.4f),
            new LayerTintCatalog.LayerTintLayer(0.146666667f, 0.12f, 0f, 1f, 0.406666667f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.8f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 1f) });
        
        // The flag is false, and the fourth component in slots 0–4 rises 0, 0.1, 0.2, 0.4, 0.7,
        // exactly as in Outside. Here, though, the first three components are 0 throughout, and
        // the fifth falls 0.8, 0.6, 0.4, 0.2, 0.1. Slots 5–10 hold fifth values 0.2, 0.3, 0.3,
        // 0.3, 0.4, 0.5. The 13th–18th head numbers (0, 0.5, 3, 0.5, 1, 0.5) are the same as
        // Outside's. The 19th–21st are 0.1 each and do not equal slot 0's triple.
        LayerTintCatalog.layerTintData[7] = new LayerTintCatalog.LayerTintData("ShipOut", 
            0.7f, 0.9f, 1f, 0.9f, 1f, 0.95f, -0.12f, 1.2f, 0.1f, 1f, 1.2f, 1f, 0f, 0.5f, 3f, 0.5f, 1f, 0.5f, 0.1f, 0.1f, 0.1f, -1f, -1f, -1f, false,
            0.6f, 0, 0, 0, 0, 0f, 1f, 0f, 0f, 0f, 0f, 1f, 1f,
            new LayerTintCatalog.LayerTintLayer[] {
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0.8f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0.1f, 0.6f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0.2f, 0.4f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0.4f, 0.2f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0.7f, 0.1f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.2f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.3f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.3f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.3f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.4f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.5f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f) });
        
        // The flag is true. The second row's sixth number, 0.5, is the largest in that position
        // across the table, and its seventh is 0.35. Slots 11–14 are (0, 0, 0.2, 1, x), with x
        // falling 0.9, 0.8, 0.6, 0.4. Slots 15–18 end with the shared 0, 0, 0.8, 1 run. In the
        // head, the fourteenth number is 0.9 and the sixteenth is 1, both higher than in most
        // entries. The 19th–24th head numbers are 0, 0, 0, -1, -1, -1.
        LayerTintCatalog.layerTintData[8] = new LayerTintCatalog.LayerTintData("Dark Cave", 
            1f, 1f, 1f, 1f, 1f, 1f, -0.1f, 1.3f, 0.2f, 1f, 1f, 1f, 0.1f, 0.9f, 2f, 1f, 1f, 0.85f, 0f, 0f, 0f, -1f, -1f, -1f, true,
            0.5f, 0, 0, 0, 0, 0.5f, 0.35f, 1f, 0f, 0f, 0f, 1f, 1f,
            new LayerTintCatalog.LayerTintLayer[] {
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0.2f, 1f, 0.9f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0.2f, 1f, 0.8f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0.2f, 1f, 0.6f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0.2f, 1f, 0.4f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.8f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 1f) });
        
        // The flag is true. All six opening head values are at least 1, from 1.013333333 to 1.12.
        // The 22nd–24th are -0.3200001, -0.613333333, -0.613333333. Slot 15 has a first component
        // of 0.993333333, the largest first component in any layer of the table. It is the only
        // true entry whose slot 18 differs from (0, 0, 0, 1, 1), because of its 0.053333333 first
        // component. In slots 11–14 the fourth component is 0, 0, 0.653333333, 0.56.
        LayerTintCatalog.layerTintData[9] = new LayerTintCatalog.LayerTintData("Red Dungeon", 
            1.013333333f, 1.093333333f, 1.093333333f, 1.013333333f, 1.12f, 1.04f, -0.07999998f, 1.12f, 0.74f, 0.893333333f, 1.08f, 0.373333333f, 0.1f, 0.52f, 0.986666667f, 0.813333333f, 0.68f, 0.093333333f, 0f, 0f, 0f, -0.3200001f, -0.613333333f, -0.613333333f, true,
            0.5f, 0, 0, 0, 0, 0.05f, 0.506666667f, 1f, 0f, 0f, 0f, 0.94f, 0.993333333f,
            new LayerTintCatalog.LayerTintLayer[] {
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0.2f, 0.1f, 0.1f, 0f, 0.95f),
            new LayerTintCatalog.LayerTintLayer(0.12f, 0.006666667f, 0.026666667f, 0f, 0.813333333f),
            new LayerTintCatalog.LayerTintLayer(0.26f, 0.006666667f, 0.006666667f, 0.653333333f, 0.62f),
            new LayerTintCatalog.LayerTintLayer(0.326666667f, 0.12f, 0.006666667f, 0.56f, 0.406666667f),
            new LayerTintCatalog.LayerTintLayer(0.993333333f, 0.586666667f, 0f, 0.706666667f, 0.093333333f),
            new LayerTintCatalog.LayerTintLayer(0.073333333f, 0f, 0f, 1f, 0.573333333f),
            new LayerTintCatalog.LayerTintLayer(0.053333333f, 0f, 0f, 1f, 0.846666667f),
            new LayerTintCatalog.LayerTintLayer(0.053333333f, 0f, 0f, 1f, 1f) });
        
        // The flag is true. The third and sixth head values, 1.226666667 and 1.2, stand above
        // their neighbours, and the 22nd–24th are -1.36, -1.413333333, 0. In slots 11–14 the third
        // component rises 0.2, 0.466666667, 0.5, 0.506666667 while the fifth falls 0.9, 0.88,
        // 0.713333333, 0.606666667, and the fourth stays at or below 0.14. Slots 15–18 end with
        // fifth values 0, 0.286666667, 0.826666667, 1. The second row's tenth number is 0.7.
        LayerTintCatalog.layerTintData[10] = new LayerTintCatalog.LayerTintData("Blue Cave", 
            1.04f, 1.04f, 1.226666667f, 1f, 1f, 1.2f, -0.0933333f, 1.266666667f, 0.506666667f, 1f, 1f, 1f, 0.1f, 0.5f, 1.506666667f, 0.026666667f, 1f, 0.446666667f, 0f, 0f, 0f, -1.36f, -1.413333333f, 0f, true,
            0.6f, 0, 0, 0, 0, 0.046666667f, 1f, 1f, 0f, 0.7f, 0f, 1f, 0.686666667f,
            new LayerTintCatalog.LayerTintLayer[] {
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0.006666667f, 0.006666667f, 0.2f, 0f, 0.9f),
            new LayerTintCatalog.LayerTintLayer(0.006666667f, 0.006666667f, 0.466666667f, 0.12f, 0.88f),
            new LayerTintCatalog.LayerTintLayer(0.013333333f, 0.013333333f, 0.5f, 0.14f, 0.713333333f),
            new LayerTintCatalog.LayerTintLayer(0.053333333f, 0.026666667f, 0.506666667f, 0.08f, 0.606666667f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.286666667f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.826666667f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 1f) });
        
        // The flag is false. Slots 0–4 repeat (0.1, 0.1, 0.05, 1, x), with x falling from 0.9 to
        // 0.5 in steps of 0.1. That triple equals the 19th–21st head numbers. Slots 5–10 hold 0,
        // 0.3, 0.35, 0.4, 0.45, 0.5. The 24th head number, -1.5, is lower than the -1 before it.
        // This entry's second row shares its eleventh number, 1, with Forest and Darkwoods.
        LayerTintCatalog.layerTintData[11] = new LayerTintCatalog.LayerTintData("Swamp", 
            1f, 1f, 1f, 1f, 1f, 1f, 0.05f, 1f, 0.2f, 1f, 1f, 1f, 0f, 0.5f, 0.6f, 0.5f, 0.25f, 0f, 0.1f, 0.1f, 0.05f, -1f, -1f, -1.5f, false,
            0.5f, 0, 0, 0, 0, 0.05f, 1f, 0f, 0f, 0.3f, 1f, 0.5f, 0.7f,
            new LayerTintCatalog.LayerTintLayer[] {
            new LayerTintCatalog.LayerTintLayer(0.1f, 0.1f, 0.05f, 1f, 0.9f),
            new LayerTintCatalog.LayerTintLayer(0.1f, 0.1f, 0.05f, 1f, 0.8f),
            new LayerTintCatalog.LayerTintLayer(0.1f, 0.1f, 0.05f, 1f, 0.7f),
            new LayerTintCatalog.LayerTintLayer(0.1f, 0.1f, 0.05f, 1f, 0.6f),
            new LayerTintCatalog.LayerTintLayer(0.1f, 0.1f, 0.05f, 1f, 0.5f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.3f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.35f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.4f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.45f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.5f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f) });
        
        // The flag is false. In slots 0–4 the fourth and fifth components follow Outside's pattern
        // exactly (0, 0.1, 0.2, 0.4, 0.7 against 0.8, 0.7, 0.5, 0.4, 0.2), and slots 5–10 are
        // identical to Outside's. Only the first three components differ: here they are (0, 0,
        // 0.2), matching the 19th–21st head numbers. The eleventh head value is 1.8, and the
        // second row's tenth number is 1.
        LayerTintCatalog.layerTintData[12] = new LayerTintCatalog.LayerTintData("Stormy", 
            0.8f, 0.9f, 1f, 1f, 1f, 1f, -0.1f, 1f, 0.4f, 1f, 1.8f, 0.3f, 0f, 0.75f, 1.25f, 0.35f, 1f, 0.5f, 0f, 0f, 0.2f, -1f, -1f, -1f, false,
            0.4f, 0, 0, 0, 0, 0.1f, 1f, 0f, 0f, 1f, 0f, 1f, 1f,
            new LayerTintCatalog.LayerTintLayer[] {
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0.2f, 0f, 0.8f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0.2f, 0.1f, 0.7f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0.2f, 0.2f, 0.5f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0.2f, 0.4f, 0.4f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0.2f, 0.7f, 0.2f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.1f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.2f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.3f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.4f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.5f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f) });
        
        // The flag is true. The head opens 1, 0.9, 0.8, as in Fortress, and its sixth value is
        // 1.12. The 22nd–24th are -1.173333333, -1, 0. Slots 11–14 share (0.1, 0.15, 0.25) and a
        // fourth of 0.5, with the fifth falling 0.9, 0.8, 0.75, 0.35. Slots 15–18 end with the
        // shared 0, 0, 0.8, 1 run. The 19th–21st head numbers are 0 and do not match that triple.
        LayerTintCatalog.layerTintData[13] = new LayerTintCatalog.LayerTintData("Dome", 
            1f, 0.9f, 0.8f, 1f, 1f, 1.12f, -0.1f, 1.1f, 0.306666667f, 0.986666667f, 0.973333333f, 0.653333333f, 0.1f, 0.46f, 1f, 0.066666667f, 0.68f, 0.25f, 0f, 0f, 0f, -1.173333333f, -1f, 0f, true,
            0.76f, 0, 0, 0, 0, 0.1f, 1f, 1f, 0f, 0f, 0f, 1f, 1f,
            new LayerTintCatalog.LayerTintLayer[] {
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0.1f, 0.15f, 0.25f, 0.5f, 0.9f),
            new LayerTintCatalog.LayerTintLayer(0.1f, 0.15f, 0.25f, 0.5f, 0.8f),
            new LayerTintCatalog.LayerTintLayer(0.1f, 0.15f, 0.25f, 0.5f, 0.75f),
            new LayerTintCatalog.LayerTintLayer(0.1f, 0.15f, 0.25f, 0.5f, 0.35f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.8f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 1f) });
        
        // The flag is true. The first ten head numbers (1, 1, 0.9, 1.2, 1, 0.8, -0.12, 1, 0.1, 1)
        // are identical to Pyramid's and Mine's. Slots 11–14 are (0.2, 0.2, 0.1, 1, x), with x
        // falling 0.8, 0.6, 0.4, 0.2, and their triple equals the 19th–21st head numbers. Slots
        // 15–18 end with the 0, 0, 0.8, 1 run.
        LayerTintCatalog.layerTintData[14] = new LayerTintCatalog.LayerTintData("Ruins", 
            1f, 1f, 0.9f, 1.2f, 1f, 0.8f, -0.12f, 1f, 0.1f, 1f, 1f, 1f, 0.1f, 0.8f, 0.5f, 0.5f, 1f, 0.25f, 0.2f, 0.2f, 0.1f, -1f, -1f, 0f, true,
            0.5f, 0, 0, 0, 0, 0.1f, 1f, 1f, 0f, 0f, 0f, 1f, 1f,
            new LayerTintCatalog.LayerTintLayer[] {
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0.2f, 0.2f, 0.1f, 1f, 0.8f),
            new LayerTintCatalog.LayerTintLayer(0.2f, 0.2f, 0.1f, 1f, 0.6f),
            new LayerTintCatalog.LayerTintLayer(0.2f, 0.2f, 0.1f, 1f, 0.4f),
            new LayerTintCatalog.LayerTintLayer(0.2f, 0.2f, 0.1f, 1f, 0.2f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.8f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 1f) });
        
        
        // The flag is false. The 22nd–24th head numbers are written -1f, 0, 0, with the last two
        // as integer literals. Slots 0–4 are (0.2, 0.3, 0.3, 1, x), with x falling 0.9, 0.8, 0.7,
        // 0.5, 0.3, and that triple equals the 19th–21st head numbers. Slots 5–10 are identical to
        // Outside's. The second row opens with 0.35 and has 0.5 as its ninth number.
        LayerTintCatalog.layerTintData[15] = new LayerTintCatalog.LayerTintData("Lake", 
            1f, 1f, 1f, 1f, 1f, 1f, 0.05f, 1f, 0.2f, 1f, 1.2f, 1f, 0f, 0.5f, 3f, 0.5f, 1f, 0.5f, 0.2f, 0.3f, 0.3f, -1f, 0, 0, false,
            0.35f, 0, 0, 0, 0, 0f, 1f, 0f, 0.5f, 0f, 0f, 1f, 1f,
            new LayerTintCatalog.LayerTintLayer[] {
            new LayerTintCatalog.LayerTintLayer(0.2f, 0.3f, 0.3f, 1f, 0.9f),
            new LayerTintCatalog.LayerTintLayer(0.2f, 0.3f, 0.3f, 1f, 0.8f),
            new LayerTintCatalog.LayerTintLayer(0.2f, 0.3f, 0.3f, 1f, 0.7f),
            new LayerTintCatalog.LayerTintLayer(0.2f, 0.3f, 0.3f, 1f, 0.5f),
            new LayerTintCatalog.LayerTintLayer(0.2f, 0.3f, 0.3f, 1f, 0.3f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.1f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.2f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.3f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.4f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.5f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f) });
        
        // The flag is false. The second row's eighth number is 2, the only entry with 2 in that
        // position. Slots 0–4 are (0, 0, 0, 1, x), with x falling 0.9, 0.8, 0.7, 0.5, 0.3, the
        // same fifth sequence as Lake and Rescued. Slots 5–10 hold 0, 0.1, 0.4, 0.6, 0.8, 0.9. The
        // 22nd–24th head numbers (-1.5, -1, -1.25) are the same as Tomb's.
        LayerTintCatalog.layerTintData[16] = new LayerTintCatalog.LayerTintData("Darkwoods", 
            1f, 1f, 1f, 1f, 1f, 1f, 0f, 1.3f, 0.2f, 1f, 1f, 1f, 0f, 0.5f, 1f, 0.5f, 0.5f, 0.25f, 0f, 0f, 0f, -1.5f, -1f, -1.25f, false,
            0.5f, 0, 0, 0, 0, 0.05f, 1f, 2f, 0f, 0f, 1f, 1f, 1f,
            new LayerTintCatalog.LayerTintLayer[] {
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.9f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.8f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.7f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.5f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.3f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.1f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.4f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.6f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.8f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.9f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f) });
        
        // The flag is true. The second row's seventh number is 2, shared only with Well, and it
        // opens with 1f. Slots 11–14 are (0.2, 0.2, 0, 1, x), with x falling 0.8, 0.6, 0.4, 0.2.
        // The 19th–21st head numbers are (0.2, 0.2, 0.1), so unlike Ruins they differ from the
        // slot triple in the third place. Slots 15–18 end with 0, 0.7, 0.85, 1, a run shared with
        // Mine and Lab.
        LayerTintCatalog.layerTintData[17] = new LayerTintCatalog.LayerTintData("Pyramid", 
            1f, 1f, 0.9f, 1.2f, 1f, 0.8f, -0.12f, 1f, 0.1f, 1f, 1f, 1f, 0f, 0.9f, 1f, 0.5f, 1f, 0.5f, 0.2f, 0.2f, 0.1f, -1f, -1f, 0f, true,
            1f, 0, 0, 0, 0, 0.1f, 2f, 1f, 0f, 0f, 0f, 1f, 1f,
            new LayerTintCatalog.LayerTintLayer[] {
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0.2f, 0.2f, 0f, 1f, 0.8f),
            new LayerTintCatalog.LayerTintLayer(0.2f, 0.2f, 0f, 1f, 0.6f),
            new LayerTintCatalog.LayerTintLayer(0.2f, 0.2f, 0f, 1f, 0.4f),
            new LayerTintCatalog.LayerTintLayer(0.2f, 0.2f, 0f, 1f, 0.2f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.7f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.85f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 1f) });
        
        // The flag is true. The eleventh head value is 1.3, and the 13th–18th (0, 0.5, 3, 0.5, 1,
        // 0.5) match Outside's. The 19th–21st head numbers (0, 0.2, 0) equal the triple in slots
        // 11–14, whose fifth falls 0.8, 0.6, 0.4, 0.2. The second row's sixth number is 0.2, and
        // slots 15–18 end with 0, 0.7, 0.85, 1.
        LayerTintCatalog.layerTintData[18] = new LayerTintCatalog.LayerTintData("Mine", 
            1f, 1f, 0.9f, 1.2f, 1f, 0.8f, -0.12f, 1f, 0.1f, 1f, 1.3f, 1f, 0f, 0.5f, 3f, 0.5f, 1f, 0.5f, 0f, 0.2f, 0f, -1f, -1f, 0f, true,
            1f, 0, 0, 0, 0, 0.2f, 1f, 1f, 0f, 0f, 0f, 1f, 1f,
            new LayerTintCatalog.LayerTintLayer[] {
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0.2f, 0f, 1f, 0.8f),
            new LayerTintCatalog.LayerTintLayer(0f, 0.2f, 0f, 1f, 0.6f),
            new LayerTintCatalog.LayerTintLayer(0f, 0.2f, 0f, 1f, 0.4f),
            new LayerTintCatalog.LayerTintLayer(0f, 0.2f, 0f, 1f, 0.2f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.7f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.85f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 1f) });
        
        // The flag is true. The 24th head number is written as the integer literal -1 beside float
        // neighbours. The 19th–21st head numbers (0, 0.1, 0.2) equal the triple in slots 11–13,
        // whose fifth falls 0.95, 0.75, 0.5. Slot 14 drops its second component to 0.006666667,
        // with a fifth of 0.433333333. The second row's seventh number is 0.4 and its ninth is 1.
        // Slots 15–18 end with 0, 0.7, 0.85, 1.
        LayerTintCatalog.layerTintData[19] = new LayerTintCatalog.LayerTintData("Lab", 
            1f, 1f, 1f, 1f, 1f, 1f, 0f, 1f, 0.1f, 1f, 1.2f, 0.1f, 0.1f, 0.5f, 1f, 0.5f, 1f, 0.25f, 0f, 0.1f, 0.2f, -1f, -1f, -1, true,
            0.6f, 0, 0, 0, 0, 0.05f, 0.4f, 1f, 1f, 0f, 0f, 1f, 1f,
            new LayerTintCatalog.LayerTintLayer[] {
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0.1f, 0.2f, 1f, 0.95f),
            new LayerTintCatalog.LayerTintLayer(0f, 0.1f, 0.2f, 1f, 0.75f),
            new LayerTintCatalog.LayerTintLayer(0f, 0.1f, 0.2f, 1f, 0.5f),
            new LayerTintCatalog.LayerTintLayer(0f, 0.006666667f, 0.2f, 1f, 0.433333333f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.7f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.85f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 1f) });
        
        
        // The flag is false. Slot 0's triple (0.1, 0.3, 0.2) equals the 19th–21st head numbers. In
        // slots 1–3 the first and third components scale by 0.8, 0.6, 0.4, for example 0.2 × 0.6 =
        // 0.12, while the second component does not follow that scaling. Slot 4 holds its own
        // values, with a fourth of 0.973333333. Slots 5–10 climb 0, 0.6, 0.7, 0.8, 0.9, 0.95.
        LayerTintCatalog.layerTintData[20] = new LayerTintCatalog.LayerTintData("Tomb", 
            0.9f, 0.9f, 0.9f, 0.85f, 1f, 0.85f, -0.04f, 1.546666667f, 0.513333333f, 1f, 1f, 1f, 0.1f, 0.526666667f, 0.906666667f, 0.36f, 0.5f, 0.25f, 0.1f, 0.3f, 0.2f, -1.5f, -1f, -1.25f, false,
            0.5f, 0, 0, 0, 0, 0.05f, 1f, 0f, 0f, 1f, 0f, 1f, 1f,
            new LayerTintCatalog.LayerTintLayer[] {
            new LayerTintCatalog.LayerTintLayer(0.1f, 0.3f, 0.2f, 1f, 0.926666667f),
            new LayerTintCatalog.LayerTintLayer(0.08000001f, 0.24f, 0.16f, 1f, 0.8f),
            new LayerTintCatalog.LayerTintLayer(0.06f, 0.226666667f, 0.12f, 1f, 0.6f),
            new LayerTintCatalog.LayerTintLayer(0.04f, 0.16f, 0.08000001f, 1f, 0.466666667f),
            new LayerTintCatalog.LayerTintLayer(0.08f, 0.166666667f, 0.086666667f, 0.973333333f, 0.453333333f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.6f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.7f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.8f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.9f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.95f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f) });
        
        
        // The flag is true. The second row's seventh number is 0, the only entry with 0 there, and
        // its first number, 0.2, ties with Well's. The eleventh head value is 1.7, and the
        // 22nd–24th are -2 each. Slots 11–14 are (0, 0, 0, 1, x), with x falling 0.95, 0.85, 0.75,
        // 0.5, the same as Well. Slots 15–18 end with 0, 0.85, 0.9, 1.
        LayerTintCatalog.layerTintData[21] = new LayerTintCatalog.LayerTintData("Palace", 
            1f, 1f, 1f, 1f, 1f, 1f, 0f, 1f, 0.1f, 1f, 1.7f, 0.1f, 0f, 0.5f, 3f, 0.5f, 1f, 0.5f, 0f, 0f, 0f, -2f, -2f, -2f, true,
            0.2f, 0, 0, 0, 0, 0f, 0f, 1f, 1f, 0f, 0f, 1f, 1f,
            new LayerTintCatalog.LayerTintLayer[] {
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.95f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.85f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.75f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.5f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.85f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.9f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 1f) });
        
        
        // The flag is false. The head mixes integer literals (0, 0, 1, 0, 0, 0) with floats. Its
        // fifteenth and sixteenth values are 0, which only Well shares. Slots 0–4 are (0, 0, 0, 1,
        // x), with x falling 0.9, 0.8, 0.7, 0.6, 0.4. Slots 5–10 hold 0, 0.8, 0.9, 0.95, 0.975, 1.
        // The second row's sixth, seventh and ninth numbers are 0.35, 0.8 and 0.5.
        LayerTintCatalog.layerTintData[22] = new LayerTintCatalog.LayerTintData("Inner Palace", 
            1f, 1f, 1f, 1f, 1f, 1f, -0.05f, 1.5f, 0.1f, 1f, 1f, 0.1f, 0f, 0.5f, 0, 0, 1, 0.5f, 0, 0, 0, -1f, -1f, -1f, false,
            0.3f, 0, 0, 0, 0, 0.35f, 0.8f, 0f, 0.5f, 0f, 0f, 1f, 1f,
            new LayerTintCatalog.LayerTintLayer[] {
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.9f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.8f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.7f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.6f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.4f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.8f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.9f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.95f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.975f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 1f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f) });
        
        // The flag is true. The eleventh head value, 3, is the largest in that position, and the
        // 22nd–24th, -3 each, are the lowest there. Several opening values are 1.1. The second
        // row's seventh number is 2. Slots 11–14 match Palace's. In slots 15–18 the fifth runs
        // 0.75, 0.9, 0.95, 1; most true entries start that run at 0.
        LayerTintCatalog.layerTintData[23] = new LayerTintCatalog.LayerTintData("Well", 
            1.1f, 1.1f, 1f, 1.1f, 1.1f, 1f, -0.01f, 1f, 0.1f, 1f, 3f, 0.1f, 0f, 0.5f, 0f, 0f, 1f, 0.5f, 0f, 0f, 0f, -3f, -3f, -3f, true,
            0.2f, 0, 0, 0, 0, 0.1f, 2f, 1f, 1f, 0f, 0f, 1f, 1f,
            new LayerTintCatalog.LayerTintLayer[] {
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.95f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.85f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.75f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.5f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.75f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.9f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.95f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 1f) });
        
        // The flag is false, so slots 0–10 carry the values, yet the second row's eighth number is
        // 1, a value otherwise seen alongside true flags. In slots 0–4 only the third component is
        // set, between 0.1 and 0.126666667. The fifth starts at 0.1, jumps to 0.8, then falls
        // 0.706666667, 0.62, 0.52. Slots 5–10 hold 0, 0, 0.8, 1, 1, 1. That is the run true
        // entries keep in slots 15–18, followed by two more 1s.
        LayerTintCatalog.layerTintData[24] = new LayerTintCatalog.LayerTintData("Inner Dungeon", 
            1f, 1f, 1f, 1f, 1f, 1f, -0.02666664f, 1.2f, 0.513333333f, 1f, 1.306666667f, 0.866666667f, 0f, 0.506666667f, 1.413333333f, 0.266666667f, 1f, 0.18f, 0f, 0f, 0f, -2f, -2f, -2f, false,
            0.5f, 0, 0, 0, 0, 0.066666667f, 1f, 1f, 0f, 0f, 0f, 1f, 1f,
            new LayerTintCatalog.LayerTintLayer[] {
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0.12f, 1f, 0.1f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0.126666667f, 1f, 0.8f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0.106666667f, 0.573333333f, 0.706666667f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0.1f, 0.553333333f, 0.62f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0.126666667f, 0.586666667f, 0.52f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0.8f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 1f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 1f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 1f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f) });
        
        // The flag is false. The 22nd–24th head numbers are 1, 1, 1, the only positive values any
        // entry has in those positions. Slots 0–4 share one triple and a fourth of 1, with the
        // fifth falling 0.9, 0.8, 0.7, 0.5, 0.3. Slots 5–10 are each (0, 0, 0, 1, 0). Unlike the
        // other entries, the second row writes 0f rather than 0 for its zeros.
        LayerTintCatalog.layerTintData[25] = new LayerTintCatalog.LayerTintData("Rescued", 
            1f, 1f, 1f, 1f, 1f, 1f, 0.05f, 1f, 0.5f, 1f, 1.2f, 1f, 0f, 0.5f, 3f, 0.5f, 1f, 0.5f, 1f, 1f, 1f, 1f, 1f, 1f, false,
            1f, 0f, 0f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 0f, 1f, 1f,
            new LayerTintCatalog.LayerTintLayer[] {
            new LayerTintCatalog.LayerTintLayer(0.117647059f, 0.364705882f, 0.654901961f, 1f, 0.9f),
            new LayerTintCatalog.LayerTintLayer(0.117647059f, 0.364705882f, 0.654901961f, 1f, 0.8f),
            new LayerTintCatalog.LayerTintLayer(0.117647059f, 0.364705882f, 0.654901961f, 1f, 0.7f),
            new LayerTintCatalog.LayerTintLayer(0.117647059f, 0.364705882f, 0.654901961f, 1f, 0.5f),
            new LayerTintCatalog.LayerTintLayer(0.117647059f, 0.364705882f, 0.654901961f, 1f, 0.3f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 1f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f) });
        
        // This is the last entry, in slot 26, so layerTintData needs at least 27 elements for
        // SetData to finish. The flag is false, and the fourth component is 0 in every slot from 0
        // to 10. Among false entries, only this one has 0 in slots 5–10 rather than 1. The fifth
        // runs 1, 0.9, 0.8, 0.7, 0.5, 0.3, 0.3, 0.5, 0.7, 0.9, 1, mirrored around slots 5 and 6.
        // The 19th–24th head numbers are 1, 1, 1, -2, -2, -2.
        LayerTintCatalog.layerTintData[26] = new LayerTintCatalog.LayerTintData("Starry", 
            1f, 1f, 1f, 1f, 1f, 1f, -0.05f, 1.4f, 0.5f, 1f, 1.2f, 1f, 0f, 0.95f, 0.6f, 0.5f, 0.8f, 0.2f, 1f, 1f, 1f, -2f, -2f, -2f, false,
            0.5f, 0, 0, 0, 0, 0.01f, 1f, 0f, 0f, 0f, 0f, 1f, 1f,
            new LayerTintCatalog.LayerTintLayer[] {
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 1f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0.9f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0.8f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0.7f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0.5f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0.3f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0.3f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0.5f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0.7f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0.9f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 1f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f),
            new LayerTintCatalog.LayerTintLayer(0f, 0f, 0f, 0f, 0f) });
    }
}
