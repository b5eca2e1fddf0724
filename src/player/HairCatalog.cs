/*
 * Builds the static tables of hairstyles and hair colors that other code reads by index. A single
 * call to Init fills hairType with 25 entries and hairColor with 18. Each style holds a localized
 * name from LocStrings and texture indices looked up by name in the texture sheet; each color
 * holds a localized name and an RGBA color. Init also caches the eyebrow texture index. The HAIR_*
 * constants are the array indices, so a stored style or color number maps straight to a slot. Both
 * arrays stay null until Init runs, and Init calls the string and texture lookups, so those must
 * be ready first.
 */
using Microsoft.Xna.Framework;
using System.Text;
namespace ProjectTower.player
{
public class HairCatalog
{
	/// <summary>
	/// One hairstyle: its display name plus up to three texture indices, where -1 marks a layer the
	/// style does not have.
	/// </summary>
	public struct HairType
	{
		public StringBuilder name;

		public int textureIdx;

		public int baseTextureIdx;

		public int hatHairTextureIdx;

		/// <summary>
		/// Fills the fields in place, so it has to be called on the array element itself, as Init
		/// below does, and not on a copy of the struct. Each texture name is resolved to an index
		/// once, here, and a null name stores -1 without calling the lookup. The name is copied
		/// into a new StringBuilder, so each entry owns its own buffer.
		/// </summary>
		public void Init (string name, string hair, string baseHair, string hatHair)
		{
			this.name = new System.Text.StringBuilder (name);
			if (hair != null) {
				this.textureIdx = ProjectTower.texturesheet.Textures.GetTextureIdx (hair);
			} else {
				this.textureIdx = -1;
			}
			if (baseHair != null) {
				this.baseTextureIdx = ProjectTower.texturesheet.Textures.GetTextureIdx (baseHair);
			} else {
				this.baseTextureIdx = -1;
			}
			if (hatHair != null) {
				this.hatHairTextureIdx = ProjectTower.texturesheet.Textures.GetTextureIdx (hatHair);
			} else {
				this.hatHairTextureIdx = -1;
			}
		}
	}

	/// <summary>
	/// One hair color: its localized display name and the tint as a framework Color.
	/// </summary>
	public struct HairColor
	{
		public StringBuilder name;

		public Color color;

		public void Init (string name, Color color)
		{
			this.name = new System.Text.StringBuilder (name);
			this.color = color;
		}
	}

	/// <summary>
	/// Indexed by the HAIR_ style constants below; its length comes from the literal 25 in Init,
	/// which matches TOTAL_HAIR.
	/// </summary>
	public static HairCatalog.HairType[] hairType;

	public const int HAIR_BALD = 0;

	public const int HAIR_SHORT = 1;

	public const int HAIR_MESSY = 2;

	public const int HAIR_DREADS = 3;

	public const int HAIR_EMO = 4;

	public const int HAIR_BOB = 5;

	public const int HAIR_CREW = 6;

	public const int HAIR_TOPKNOT = 7;

	public const int HAIR_PRINCESS = 8;

	public const int HAIR_SHAVED = 9;

	public const int HAIR_MOHAWK = 10;

	public const int HAIR_BUNS = 11;

	public const int HAIR_SPIKY = 12;

	public const int HAIR_SHAG = 13;

	public const int HAIR_WAVY = 14;

	public const int HAIR_BALDING = 15;

	public const int HAIR_DUAL = 16;

	public const int HAIR_CROPPED = 17;

	public const int HAIR_FIRESTARTER = 18;

	public const int HAIR_SHORTFRO = 19;

	public const int HAIR_SHORTROUND = 20;

	public const int HAIR_DUMB_BOB = 21;

	public const int HAIR_HIP = 22;

	public const int HAIR_NATURAL = 23;

	public const int HAIR_SMOOTHDREADS = 24;

	/// <summary>
	/// Count of styles; equals the length Init gives hairType, so a loop over styles can use
	/// either.
	/// </summary>
	public const int TOTAL_HAIR = 25;

	/// <summary>
	/// Indexed by the HAIR_ color constants below. The color and style constants share the HAIR_
	/// prefix but index different arrays, so HAIR_BLACK and HAIR_BALD are both 0.
	/// </summary>
	public static HairCatalog.HairColor[] hairColor;

	public const int HAIR_BLACK = 0;

	public const int HAIR_DARK_BROWN = 1;

	public const int HAIR_LIGHT_BROWN = 2;

	public const int HAIR_PLATINUM = 3;

	public const int HAIR_BLONDE = 4;

	public const int HAIR_STRAWBERRY = 5;

	public const int HAIR_RED = 6;

	public const int HAIR_AUBURN = 7;

	public const int HAIR_DARK_GRAY = 8;

	public const int HAIR_LIGHT_GRAY = 9;

	public const int HAIR_WHITE = 10;

	public const int HAIR_BLUE = 11;

	public const int HAIR_PURPLE = 12;

	public const int HAIR_GREEN = 13;

	public const int HAIR_BRIGHT_RED = 14;

	public const int HAIR_ORCHID = 15;

	public const int HAIR_AQUA = 16;

	public const int HAIR_PINK = 17;

	/// <summary>
	/// Count of colors; equals the length Init gives hairColor.
	/// </summary>
	public const int TOTAL_HAIR_COLOR = 18;

	/// <summary>
	/// Index of the single eyebrow texture, shared by every style; set at the end of Init.
	/// </summary>
	public static int eyebrowTexIdx;

	public static void Init ()
	{
		// Every slot from 0 to 24 is written exactly once. Entries 17 and 18 are filled out of
		// order, which does not matter because each call names its index. Bald passes no textures,
		// so all three of its indices become -1.
		HairCatalog.hairType = new HairCatalog.HairType[25];
		HairCatalog.hairType [0].Init (DialogEdit.LocStrings.GetLocStr (356), null, null, null);
		HairCatalog.hairType [1].Init (DialogEdit.LocStrings.GetLocStr (357), "hair_short", null, null);
		// Several styles share a base texture such as hair_short, hair_buzz, hair_cropped or
		// hair_shortround. A style given a null hat texture gets hatHairTextureIdx -1.
		HairCatalog.hairType [2].Init (DialogEdit.LocStrings.GetLocStr (358), "hair_messy", "hair_short", "hair_hat_messy");
		HairCatalog.hairType [3].Init (DialogEdit.LocStrings.GetLocStr (359), "hair_dreads", "hair_short", "hair_hat_dreads");
		// Emo, and balding further down, pass the same name for hair and hat, so both indices
		// resolve to the same texture.
		HairCatalog.hairType [4].Init (DialogEdit.LocStrings.GetLocStr (360), "hair_emo", null, "hair_emo");
		HairCatalog.hairType [5].Init (DialogEdit.LocStrings.GetLocStr (361), "hair_bob", "hair_short", "hair_hat_bob");
		HairCatalog.hairType [6].Init (DialogEdit.LocStrings.GetLocStr (362), "hair_crew", "hair_crew", null);
		HairCatalog.hairType [7].Init (DialogEdit.LocStrings.GetLocStr (363), "hair_topknot", "hair_short", null);
		HairCatalog.hairType [8].Init (DialogEdit.LocStrings.GetLocStr (364), "hair_princess", "hair_short", "hair_hat_princess");
		HairCatalog.hairType [9].Init (DialogEdit.LocStrings.GetLocStr (365), "hair_buzz", null, null);
		HairCatalog.hairType [10].Init (DialogEdit.LocStrings.GetLocStr (366), "hair_mohawk", "hair_buzz", null);
		HairCatalog.hairType [11].Init (DialogEdit.LocStrings.GetLocStr (367), "hair_buns", "hair_short", "hair_hat_buns");
		HairCatalog.hairType [12].Init (DialogEdit.LocStrings.GetLocStr (368), "hair_spiky", "hair_short", "hair_hat_spiky");
		HairCatalog.hairType [13].Init (DialogEdit.LocStrings.GetLocStr (369), "hair_shag", "hair_short", "hair_hat_shag");
		HairCatalog.hairType [14].Init (DialogEdit.LocStrings.GetLocStr (370), "hair_wavy", "hair_short", "hair_hat_wavy");
		HairCatalog.hairType [15].Init (DialogEdit.LocStrings.GetLocStr (371), "hair_balding", "hair_buzz", "hair_balding");
		HairCatalog.hairType [16].Init (DialogEdit.LocStrings.GetLocStr (372), "hair_dual", "hair_short", "hair_hat_dual");
		HairCatalog.hairType [18].Init (DialogEdit.LocStrings.GetLocStr (373), "hair_firestarter", "hair_buzz", null);
		HairCatalog.hairType [17].Init (DialogEdit.LocStrings.GetLocStr (374), "hair_cropped", "hair_cropped", null);
		HairCatalog.hairType [19].Init (DialogEdit.LocStrings.GetLocStr (375), "hair_shortfro", "hair_shortround", null);
		HairCatalog.hairType [20].Init (DialogEdit.LocStrings.GetLocStr (376), "hair_shortround", "hair_shortround", null);
		HairCatalog.hairType [21].Init (DialogEdit.LocStrings.GetLocStr (377), "hair_dumbbob", "hair_shortround", null);
		HairCatalog.hairType [22].Init (DialogEdit.LocStrings.GetLocStr (378), "hair_hip", "hair_buzz", "hair_hat_hip");
		HairCatalog.hairType [23].Init (DialogEdit.LocStrings.GetLocStr (459), "hair_natural", "hair_cropped", "hair_hat_natural");
		HairCatalog.hairType [24].Init (DialogEdit.LocStrings.GetLocStr (1037), "hair_smoothdreads", "hair_cropped", "hair_hat_smoothdreads");
		// All 18 color slots are filled, again not in index order. Components are floats from 0 to
		// 1, and every color has alpha 1.
		HairCatalog.hairColor = new HairCatalog.HairColor[18];
		HairCatalog.hairColor [0].Init (DialogEdit.LocStrings.GetLocStr (379), new Color (0.1f, 0.1f, 0.1f, 1f));
		HairCatalog.hairColor [1].Init (DialogEdit.LocStrings.GetLocStr (380), new Color (0.21f, 0.16f, 0.1f, 1f));
		HairCatalog.hairColor [2].Init (DialogEdit.LocStrings.GetLocStr (381), new Color (0.51f, 0.36f, 0.2f, 1f));
		HairCatalog.hairColor [4].Init (DialogEdit.LocStrings.GetLocStr (382), new Color (0.99f, 0.96f, 0.44f, 1f));
		HairCatalog.hairColor [6].Init (DialogEdit.LocStrings.GetLocStr (383), new Color (0.97f, 0.4f, 0.2f, 1f));
		HairCatalog.hairColor [8].Init (DialogEdit.LocStrings.GetLocStr (384), new Color (0.3f, 0.3f, 0.3f, 1f));
		HairCatalog.hairColor [9].Init (DialogEdit.LocStrings.GetLocStr (385), new Color (0.9f, 0.9f, 0.9f, 1f));
		HairCatalog.hairColor [10].Init (DialogEdit.LocStrings.GetLocStr (386), new Color (1f, 1f, 1f, 1f));
		HairCatalog.hairColor [11].Init (DialogEdit.LocStrings.GetLocStr (387), new Color (0.2f, 0.3f, 0.9f, 1f));
		HairCatalog.hairColor [12].Init (DialogEdit.LocStrings.GetLocStr (388), new Color (1f, 0f, 1f, 1f));
		HairCatalog.hairColor [13].Init (DialogEdit.LocStrings.GetLocStr (389), new Color (0.1f, 0.9f, 0.1f, 1f));
		HairCatalog.hairColor [14].Init (DialogEdit.LocStrings.GetLocStr (390), new Color (1f, 0.1f, 0.1f, 1f));
		HairCatalog.hairColor [7].Init (DialogEdit.LocStrings.GetLocStr (391), new Color (0.5f, 0.13f, 0.04f, 1f));
		HairCatalog.hairColor [5].Init (DialogEdit.LocStrings.GetLocStr (392), new Color (0.9f, 0.62f, 0.34f, 1f));
		HairCatalog.hairColor [15].Init (DialogEdit.LocStrings.GetLocStr (393), new Color (0.42f, 0.04f, 0.59f, 1f));
		HairCatalog.hairColor [16].Init (DialogEdit.LocStrings.GetLocStr (394), new Color (0f, 1f, 0.75f, 1f));
		HairCatalog.hairColor [3].Init (DialogEdit.LocStrings.GetLocStr (395), new Color (0.99f, 0.98f, 0.77f, 1f));
		HairCatalog.hairColor [17].Init (DialogEdit.LocStrings.GetLocStr (396), new Color (0.99f, 0.79f, 0.95f, 1f));
		// Looked up after both tables are filled; the same texture index serves every style.
		HairCatalog.eyebrowTexIdx = ProjectTower.texturesheet.Textures.GetTextureIdx ("eyebrows");
	}
}
}
