/*
 * Fills the enemy spawn column of the debug menu, where each label is a character type name.
 * Firing spawns the selected type at the player's position facing 1 - c.face, and two names get
 * extra handling: a sailor also spawns a marauder that holds it, and dread changes the music. The
 * label text itself is what reaches CharMgr.AddCharacter, so every entry must be a type name it
 * accepts.
 */
using System.Text;
using ProjectTower.character;
namespace ProjectTower.player.debug {
    public class Spawnemy : DebugCategory {
        public Spawnemy() {
            // Order only sets the menu order; Fire reads the label text, not the index.
            item = new StringBuilder[] {
                new StringBuilder("squidmimic"),
                new StringBuilder("birdy"),
                new StringBuilder("knight_white"),
                new StringBuilder("zomblack"),
                new StringBuilder("maraudzom"),
                new StringBuilder("deadjudge"),
                new StringBuilder("deadknight"),
                new StringBuilder("deadking"),
                new StringBuilder("deadlord"),
                new StringBuilder("butterfly"),
                new StringBuilder("cloak"),
                new StringBuilder("headhorse"),
                new StringBuilder("horsehead"),
                new StringBuilder("blue_blob"),
                new StringBuilder("nightmare"),
                new StringBuilder("nameless"),
                new StringBuilder("doll"),
                new StringBuilder("squiddragon"),
                new StringBuilder("cryptkeeper"),
                new StringBuilder("stonesoul"),
                new StringBuilder("cult"),
                new StringBuilder("greenspider"),
                new StringBuilder("ruinaxe"),
                new StringBuilder("ruinghost"),
                new StringBuilder("saltbat"),
                new StringBuilder("crow"),
                new StringBuilder("arms"),
                new StringBuilder("bouldertrap"),
                new StringBuilder("shipcaptain"),
                new StringBuilder("angler"),
                new StringBuilder("monsterwitch"),
                new StringBuilder("monster"),
                new StringBuilder("squidface"),
                new StringBuilder("eyescorpion"),
                new StringBuilder("horseknight"),
                new StringBuilder("horseman"),
                new StringBuilder("eyeball"),
                new StringBuilder("hangman"),
                new StringBuilder("guardmage"),
                new StringBuilder("gold_archer"),
                new StringBuilder("guardian"),
                new StringBuilder("split"),
                new StringBuilder("inquisitor"),
                new StringBuilder("betus"),
                new StringBuilder("bluewraith"),
                new StringBuilder("bluetroll"),
                new StringBuilder("troll"),
                new StringBuilder("mummy"),
                new StringBuilder("fauxjester"),
                new StringBuilder("clay"),
                new StringBuilder("lich"),
                new StringBuilder("littlecorn"),
                new StringBuilder("unicorn"),
                new StringBuilder("piranha"),
                new StringBuilder("knight_axe"),
                new StringBuilder("ghost"),
                new StringBuilder("hippogriff"),
                new StringBuilder("sailor"),
                new StringBuilder("marauder"),
                new StringBuilder("spider"),
                new StringBuilder("lakewitch"),
                new StringBuilder("bandages"),
                new StringBuilder("gasbag"),
                new StringBuilder("witch"),
                new StringBuilder("skull"),
                new StringBuilder("broken"),
                new StringBuilder("zombie"),
                new StringBuilder("pirate"),
                new StringBuilder("hookman"),
                new StringBuilder("crab"),
                new StringBuilder("skeleton_tribe"),
                new StringBuilder("skeleton"),
                new StringBuilder("alchemist"),
                new StringBuilder("torturetree"),
                new StringBuilder("imp"),
                new StringBuilder("bat"),
                new StringBuilder("phantasm"),
                new StringBuilder("gaoler"),
                new StringBuilder("hawk"),
                new StringBuilder("fiend"),
                new StringBuilder("dragon"),
                new StringBuilder("leviathan"),
                new StringBuilder("golem"),
                new StringBuilder("sorceror"),
                new StringBuilder("soldier"),
                new StringBuilder("ogre"),
                new StringBuilder("cutqueen"),
                new StringBuilder("blob"),
                new StringBuilder("archer"),
                new StringBuilder("dog"),
                new StringBuilder("wraith"),
                new StringBuilder("knight"),
                new StringBuilder("switch"),
                new StringBuilder("drowned"),
                new StringBuilder("rags"),
                new StringBuilder("bull"),
                new StringBuilder("dread"),
                new StringBuilder("priest"),
                new StringBuilder("priestf")
            };
        }

        public override void Fire(Character c, Player p) {
            // The spawned character faces 1 - c.face; AddCharacter returns -1 when nothing was
            // created.
            int id = CharMgr.AddCharacter(item[selItem].ToString(), c.loc, 1 - c.face, -1,1);

            // Add a marauder holding the sailor captive.
            if (item[selItem].ToString() == "sailor") {
                // The marauder faces c.face, the opposite of the sailor spawned above.
                int captivID = CharMgr.AddCharacter("marauder", c.loc, c.face, -1, 1);
                if (captivID > -1) {
                    // Both sides of the grab are linked, sailor to marauder through grabbedBy and
                    // marauder to sailor through grabbing, so each refers to the other's ID.
                    CharMgr.character[id].grabbedBy = captivID;
                    CharMgr.character[captivID].grabbing = id;
                    // The sailor is put into the banim animation and made aggro'd once the grab
                    // link exists.
                    CharMgr.character[id].anim.SetAnimation("banim", true, true);
                    CharMgr.character[id].aggrod = true;
                }
            }
            // Spawning dread also switches the music to track 0.
            if (item[selItem].ToString() == "dread") {
                audio.Music.SetMusic(0);
            }
        }
    }
}
