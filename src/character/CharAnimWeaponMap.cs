/*
 * Rewrites a generic animation name, passed by reference, into a weapon-specific one chosen from
 * the numeric type of a LootDef and the character's active loadout. The single static method
 * switches on that type. Most types first pick a table by the twoHanded flag of the active
 * loadout. A second table then renames block names depending on whether loadout entry [loadoutIdx,
 * 1] has a negative catalogIdx. Names a table does not list, and types with no case, come back
 * unchanged; type 10 also writes three mouth fields on the character's anim object for its attack
 * names.
 */
using LootEdit;

namespace ProjectTower.character {
    /// <summary>
    /// Has no fields, so all behaviour lives in the static SetAnim and no instance is needed. The
    /// result depends only on lDef.type, the incoming name, twoHanded and catalogIdx, so repeated
    /// calls with the same inputs give the same name. Only the type 10 mouthMode value, drawn from
    /// Rand on each call, can differ between calls.
    /// </summary>
    public class CharAnimWeaponMap {
        /// <summary>
        /// The caller's variable ends up holding either the mapped name or its original value if no
        /// case matched. lDef is read on entry, so it must be non-null; c is read only in branches
        /// that touch its equipment or anim, so type 8 and unlisted types never dereference it.
        /// String cases use ordinal, case-sensitive equality, so "Attack" does not match "attack".
        /// A null newAnim matches no case label and is returned as null.
        /// </summary>
        internal static void SetAnim(LootDef lDef, ref string newAnim, Character c) {
            // Every case ends in its own break, so one type's tables never run for another. Cases
            // 6/17 and 11/21 share a body. After this switch the method returns, so the caller
            // sees the last assignment made inside the matching case.
            switch (lDef.type) {
                // Any type with no case of its own, including negative values, lands here and
                // leaves newAnim exactly as it was passed.
                default:
                    break;
                // Type 10 ignores the loadout: neither twoHanded nor catalogIdx is read, so the
                // mapping is the same for every equipment state. Movement, block, jump, fly and
                // parry names go to the h-prefixed set that types 5, 13, 7, 12 and 4 use in their
                // twoHanded tables. The four attack names collapse to two results. "execute",
                // "stagger" and unlisted names pass through.
                case 10:
                    switch (newAnim) {
                        // Besides renaming, this name resets three fields on c.anim: mouthFrame
                        // becomes 0.5, mouthAngle becomes 0, and mouthMode gets a fresh
                        // Rand.GetRandomInt(5, 10) draw. The draw happens on every call, so two
                        // calls with "attack" can leave different mouthMode values. c must be
                        // non-null for these four attack names, while the other type 10 names
                        // never touch it.
                        case "attack":
                            newAnim = "sattack";
                            c.anim.mouthFrame = 0.5f;
                            c.anim.mouthMode = Rand.GetRandomInt(5, 10);
                            c.anim.mouthAngle = 0;
                            break;
                        // Produces the same name and the same mouth reset as "attack", so for this
                        // type the light and strong swing cannot be told apart by the returned
                        // name. A change to the mouth reset has to be repeated in all four attack
                        // cases here to keep them alike.
                        case "strong":
                            newAnim = "sattack";
                            c.anim.mouthFrame = 0.5f;
                            c.anim.mouthMode = Rand.GetRandomInt(5, 10);
                            c.anim.mouthAngle = 0;
                            break;
                        // Movement names only get renamed here and set no mouth fields, so c is
                        // not dereferenced for them.
                        case "run":
                            newAnim = "hrun";
                            break;
                        case "runstart":
                            newAnim = "hrunstart";
                            break;
                        case "runend":
                            newAnim = "hrunend";
                            break;
                        case "idle":
                            newAnim = "hidle";
                            break;
                        case "blockin":
                            newAnim = "hblockin";
                            break;
                        case "blockout":
                            newAnim = "hblockout";
                            break;
                        case "block":
                            newAnim = "hblock";
                            break;
                        case "blockadv":
                            newAnim = "hblockadv";
                            break;
                        case "blockret":
                            newAnim = "hblockret";
                            break;
                        case "blockabs":
                            newAnim = "hblockabs";
                            break;
                        case "jump":
                            newAnim = "hjump";
                            break;
                        case "fly":
                            newAnim = "hfly";
                            break;
                        // The forward pair "fatk" and "fstrong" both end as "sfatk" with the same
                        // mouth reset. None of the three mouth assignments reads another, so their
                        // order does not matter.
                        case "fatk":
                            newAnim = "sfatk";
                            c.anim.mouthFrame = 0.5f;
                            c.anim.mouthMode = Rand.GetRandomInt(5, 10);
                            c.anim.mouthAngle = 0;
                            break;
                        case "fstrong":
                            newAnim = "sfatk";
                            c.anim.mouthFrame = 0.5f;
                            c.anim.mouthMode = Rand.GetRandomInt(5, 10);
                            c.anim.mouthAngle = 0;
                            break;
                        // "parry" is the last name listed. Any other input falls out of this inner
                        // switch unchanged, and the outer break that follows keeps type 10 from
                        // reaching any catalogIdx-driven table.
                        case "parry":
                            newAnim = "hparry";
                            break;
                    }
                    break;
                // Type 18 maps names only when twoHanded is true. When it is false, every name,
                // block names included, comes back unchanged, because this case has no second
                // block stage.
                case 18:
                    // twoHanded is indexed by loadoutIdx for any incoming name, so loadoutIdx must
                    // be a valid index into it whenever a type other than 10 or 8 arrives. Only
                    // "attack" and "fstrong" go on to read the loadout entry.
                    if (c.equipment.twoHanded[c.equipment.loadoutIdx]) {
                        switch (newAnim) {
                            case "attack":
                                // The result depends on loadout entry [loadoutIdx, 1]. A
                                // catalogIdx of -1 gives "dlattack", and 0 gives "dfattack",
                                // because the test is strictly less than zero.
                                if (c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < 0)
                                    newAnim = "dlattack";
                                else
                                    newAnim = "dfattack";
                                break;
                            // "fatk" and "strong" ignore the loadout entry, unlike "attack" and
                            // "fstrong". "dfaatk" is also what types 20 and 3 produce for "fatk"
                            // when twoHanded is true.
                            case "fatk":
                                newAnim = "dfaatk";
                                break;
                            // This differs from type 20, whose twoHanded "strong" becomes
                            // "dlstrong" rather than "dflstrong".
                            case "strong":
                                newAnim = "dflstrong";
                                break;
                            case "fstrong":
                                // Uses the same strictly-negative catalogIdx test as "attack". A
                                // negative value yields "dfstrong", the same target types 1 and 19
                                // use for twoHanded "fstrong"; zero or more yields "fdfstrong".
                                if (c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < 0)
                                    newAnim = "dfstrong";
                                else
                                    newAnim = "fdfstrong";
                                break;
                            // Movement names go to an f-prefixed set found only in this case.
                            // Block and parry names below go to the d-prefixed set shared with the
                            // twoHanded tables of types 20, 6/17, 11/21, 2 and 3.
                            case "run":
                                newAnim = "frun";
                                break;
                            case "runstart":
                                newAnim = "frunstart";
                                break;
                            case "runend":
                                newAnim = "frunend";
                                break;
                            case "idle":
                                newAnim = "fidle";
                                break;
                            case "blockin":
                                newAnim = "dblockin";
                                break;
                            case "blockout":
                                newAnim = "dblockout";
                                break;
                            case "block":
                                newAnim = "dblock";
                                break;
                            case "blockadv":
                                newAnim = "dblockadv";
                                break;
                            case "blockret":
                                newAnim = "dblockret";
                                break;
                            case "blockabs":
                                newAnim = "dblockabs";
                                break;
                            // "djump" and "dfly" are shared by the twoHanded tables of types 18,
                            // 1, 19, 20, 6/17, 0, 11/21, 2 and 3.
                            case "jump":
                                newAnim = "djump";
                                break;
                            case "fly":
                                newAnim = "dfly";
                                break;
                            case "parry":
                                newAnim = "dparry";
                                break;
                        }
                    }
                    // No catalogIdx block pass runs for type 18, so block names keep whatever the
                    // twoHanded table gave them. With twoHanded false they stay bare.
                    break;
                // Type 1 runs two stages in order. Stage one picks by twoHanded: when true, nearly
                // every name maps, and movement, block and parry names go to the n-prefixed set.
                // Stage two then renames bare block names to d-prefixed ones when loadout entry
                // [loadoutIdx, 1] has a negative catalogIdx.
                case 1:
                    // With twoHanded false, the first stage leaves every name as it was, so only
                    // stage two can change a name on that path.
                    if (c.equipment.twoHanded[c.equipment.loadoutIdx]) {
                        switch (newAnim) {
                            case "attack":
                                newAnim = "dattack";
                                break;
                            case "strong":
                                newAnim = "dstrong";
                                break;
                            case "fstrong":
                                newAnim = "dfstrong";
                                break;
                            // Idle, run and block names share their n-prefixed targets with the
                            // twoHanded tables of types 19 and 0.
                            case "idle":
                                newAnim = "nidle";
                                break;
                            case "run":
                                newAnim = "nrun";
                                break;
                            case "runstart":
                                newAnim = "nrunstart";
                                break;
                            case "runend":
                                newAnim = "nrunend";
                                break;
                            // Renaming block names in this table is what keeps them out of stage
                            // two. The later switch lists only bare names, so "nblockin" passes
                            // through it even when catalogIdx is negative.
                            case "blockin":
                                newAnim = "nblockin";
                                break;
                            case "blockout":
                                newAnim = "nblockout";
                                break;
                            case "block":
                                newAnim = "nblock";
                                break;
                            case "blockadv":
                                newAnim = "nblockadv";
                                break;
                            case "blockret":
                                newAnim = "nblockret";
                                break;
                            case "blockabs":
                                newAnim = "nblockabs";
                                break;
                            case "jump":
                                newAnim = "djump";
                                break;
                            case "fly":
                                newAnim = "dfly";
                                break;
                            // The same "dfatk" target appears in type 19's twoHanded table; type
                            // 1's and type 19's twoHanded tables map every name identically.
                            case "fatk":
                                newAnim = "dfatk";
                                break;
                            case "parry":
                                newAnim = "nparry";
                                break;
                        }
                    } else {
                        if (newAnim == "strong")
                            newAnim = "strong";
                    }
                    // Stage two runs only when catalogIdx is negative; otherwise the case ends
                    // here with stage one's result. Stage two lists only bare block names, and
                    // stage one either leaves those alone or renames them to names this switch
                    // does not list. So at most one stage changes any name. Example: twoHanded
                    // false, catalogIdx -1, "block" becomes "dblock"; twoHanded true with the same
                    // entry gives "nblock"; twoHanded false, catalogIdx 3, it stays "block".
                    if (!(c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < 0))
                        break;
                    // If this block pass ran before the twoHanded table, bare names would turn
                    // d-prefixed first. The n-prefixed renames above would then never match, and
                    // twoHanded characters would get "dblock" instead of "nblock".
                    switch (newAnim) {
                        case "blockin":
                            newAnim = "dblockin";
                            break;
                        case "blockout":
                            newAnim = "dblockout";
                            break;
                        case "block":
                            newAnim = "dblock";
                            break;
                        case "blockadv":
                            newAnim = "dblockadv";
                            break;
                        case "blockret":
                            newAnim = "dblockret";
                            break;
                        case "blockabs":
                            newAnim = "dblockabs";
                            break;
                    }
                    break;
                // Type 20 uses the same two-stage layout with a d-prefixed twoHanded table. With
                // twoHanded false, no name changes in stage one, so one-handed names change only
                // if they are block names and catalogIdx is negative.
                case 20:
                    if (c.equipment.twoHanded[c.equipment.loadoutIdx]) {
                        switch (newAnim) {
                            // Unlike type 18, "attack" here is always "dlattack", whatever
                            // catalogIdx is, and the loadout entry is not consulted for any attack
                            // name.
                            case "attack":
                                newAnim = "dlattack";
                                break;
                            case "fatk":
                                newAnim = "dfaatk";
                                break;
                            case "strong":
                                newAnim = "dlstrong";
                                break;
                            case "fstrong":
                                newAnim = "dfastrong";
                                break;
                            // Movement uses "drun", "drunstart", "drunend" and "didle", the same
                            // set as types 11/21, 2 and 3 when twoHanded.
                            case "run":
                                newAnim = "drun";
                                break;
                            case "runstart":
                                newAnim = "drunstart";
                                break;
                            case "runend":
                                newAnim = "drunend";
                                break;
                            case "idle":
                                newAnim = "didle";
                                break;
                            case "blockin":
                                newAnim = "dblockin";
                                break;
                            case "blockout":
                                newAnim = "dblockout";
                                break;
                            case "block":
                                newAnim = "dblock";
                                break;
                            case "blockadv":
                                newAnim = "dblockadv";
                                break;
                            case "blockret":
                                newAnim = "dblockret";
                                break;
                            case "blockabs":
                                newAnim = "dblockabs";
                                break;
                            case "jump":
                                newAnim = "djump";
                                break;
                            case "fly":
                                newAnim = "dfly";
                                break;
                            case "parry":
                                newAnim = "dparry";
                                break;
                        }
                    } else {
                        if (newAnim == "strong")
                            newAnim = "strong";
                    }
                    // Example: twoHanded false and catalogIdx -1 turns "blockadv" into
                    // "dblockadv". With twoHanded true, the first table already produced
                    // "dblockadv", so this switch finds no bare name, and both paths end with the
                    // same block name.
                    if (!(c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < 0))
                        break;
                    switch (newAnim) {
                        case "blockin":
                            newAnim = "dblockin";
                            break;
                        case "blockout":
                            newAnim = "dblockout";
                            break;
                        case "block":
                            newAnim = "dblock";
                            break;
                        case "blockadv":
                            newAnim = "dblockadv";
                            break;
                        case "blockret":
                            newAnim = "dblockret";
                            break;
                        case "blockabs":
                            newAnim = "dblockabs";
                            break;
                    }
                    break;
                // Type 19's twoHanded table matches type 1's name for name. It differs only when
                // twoHanded is false: there the two strong swings get their own names, and
                // everything else is left for stage two.
                case 19:
                    if (c.equipment.twoHanded[c.equipment.loadoutIdx]) {
                        switch (newAnim) {
                            case "attack":
                                newAnim = "dattack";
                                break;
                            case "strong":
                                newAnim = "dstrong";
                                break;
                            case "fstrong":
                                newAnim = "dfstrong";
                                break;
                            case "idle":
                                newAnim = "nidle";
                                break;
                            case "run":
                                newAnim = "nrun";
                                break;
                            case "runstart":
                                newAnim = "nrunstart";
                                break;
                            case "runend":
                                newAnim = "nrunend";
                                break;
                            case "blockin":
                                newAnim = "nblockin";
                                break;
                            case "blockout":
                                newAnim = "nblockout";
                                break;
                            case "block":
                                newAnim = "nblock";
                                break;
                            case "blockadv":
                                newAnim = "nblockadv";
                                break;
                            case "blockret":
                                newAnim = "nblockret";
                                break;
                            case "blockabs":
                                newAnim = "nblockabs";
                                break;
                            case "jump":
                                newAnim = "djump";
                                break;
                            case "fly":
                                newAnim = "dfly";
                                break;
                            case "fatk":
                                newAnim = "dfatk";
                                break;
                            case "parry":
                                newAnim = "nparry";
                                break;
                        }
                    } else {
                        // Only "strong" and "fstrong" change here; "attack" and "fatk" stay bare
                        // on the one-handed path.
                        switch (newAnim) {
                            case "fstrong":
                                newAnim = "fswhip";
                                break;
                            case "strong":
                                newAnim = "swhip";
                                break;
                        }
                    }
                    // This is the same stage-two rule as types 1 and 20. A non-negative catalogIdx
                    // ends the case, so one-handed block names stay bare.
                    if (!(c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < 0))
                        break;
                    switch (newAnim) {
                        case "blockin":
                            newAnim = "dblockin";
                            break;
                        case "blockout":
                            newAnim = "dblockout";
                            break;
                        case "block":
                            newAnim = "dblock";
                            break;
                        case "blockadv":
                            newAnim = "dblockadv";
                            break;
                        case "blockret":
                            newAnim = "dblockret";
                            break;
                        case "blockabs":
                            newAnim = "dblockabs";
                            break;
                    }
                    break;
                // Types 6 and 17 share this body and differ only at the twoHanded "strong"
                // mapping. Unlike most cases, the block stage has two arms. A negative catalogIdx
                // selects d-prefixed block names, and any other value selects r-prefixed ones.
                case 6:
                case 17:
                    if (c.equipment.twoHanded[c.equipment.loadoutIdx]) {
                        switch (newAnim) {
                            case "attack":
                                newAnim = "rdattack";
                                break;
                            case "strong":
                                // Reading lDef.type again is what splits the shared case. Since
                                // only 6 and 17 reach this body, 6 gives "drstrong" and the else
                                // arm applies to 17 alone, giving "scstrong".
                                if (lDef.type == 6)
                                    newAnim = "drstrong";
                                else
                                    newAnim = "scstrong";
                                break;
                            case "fstrong":
                                newAnim = "drfstrong";
                                break;
                            case "run":
                                newAnim = "drrun";
                                break;
                            case "runstart":
                                newAnim = "drrunstart";
                                break;
                            case "runend":
                                newAnim = "drrunend";
                                break;
                            // Movement uses a dr-prefixed set that no other case produces.
                            case "idle":
                                newAnim = "dridle";
                                break;
                            case "blockin":
                                newAnim = "dblockin";
                                break;
                            case "blockout":
                                newAnim = "dblockout";
                                break;
                            case "block":
                                newAnim = "dblock";
                                break;
                            case "blockadv":
                                newAnim = "dblockadv";
                                break;
                            case "blockret":
                                newAnim = "dblockret";
                                break;
                            case "blockabs":
                                newAnim = "dblockabs";
                                break;
                            case "jump":
                                newAnim = "djump";
                                break;
                            case "fly":
                                newAnim = "dfly";
                                break;
                            case "fatk":
                                newAnim = "drfatk";
                                break;
                            case "parry":
                                newAnim = "dparry";
                                break;
                        }
                    } else {
                        // Idle and run names go to the r-prefixed set also used by one-handed
                        // types 7 and 12. Block names and "parry" are left bare for the catalogIdx
                        // stage below.
                        switch (newAnim) {
                            case "idle":
                                newAnim = "ridle";
                                break;
                            case "runstart":
                                newAnim = "rrunstart";
                                break;
                            case "runend":
                                newAnim = "rrunend";
                                break;
                            case "run":
                                newAnim = "rrun";
                                break;
                            case "strong":
                                newAnim = "rstrong";
                                break;
                            case "attack":
                                newAnim = "rattack";
                                break;
                            case "fatk":
                                newAnim = "rfatk";
                                break;
                            case "fstrong":
                                newAnim = "frstrong";
                                break;
                        }
                    }
                    // Both arms list only bare block names. With twoHanded true, the first table
                    // already turned them into d-prefixed names, so neither arm matches and the
                    // result is d-prefixed whatever catalogIdx holds. With twoHanded false,
                    // catalogIdx -1 turns "block" into "dblock", and catalogIdx 2 turns it into
                    // "rblock". "parry" is mapped only in the twoHanded table, so one-handed it
                    // stays "parry".
                    if (c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < 0) {
                        switch (newAnim) {
                            case "blockin":
                                newAnim = "dblockin";
                                break;
                            case "blockout":
                                newAnim = "dblockout";
                                break;
                            case "block":
                                newAnim = "dblock";
                                break;
                            case "blockadv":
                                newAnim = "dblockadv";
                                break;
                            case "blockret":
                                newAnim = "dblockret";
                                break;
                            case "blockabs":
                                newAnim = "dblockabs";
                                break;
                        }
                    } else {
                        switch (newAnim) {
                            case "blockin":
                                newAnim = "rblockin";
                                break;
                            case "blockout":
                                newAnim = "rblockout";
                                break;
                            case "block":
                                newAnim = "rblock";
                                break;
                            case "blockadv":
                                newAnim = "rblockadv";
                                break;
                            case "blockret":
                                newAnim = "rblockret";
                                break;
                            case "blockabs":
                                newAnim = "rblockabs";
                                break;
                        }
                    }
                    break;
                // Type 0's twoHanded table reuses the n-prefixed movement, block and parry names
                // of types 1 and 19, with g-prefixed attack names. Types 0, 2 and 4 are the only
                // cases that handle "execute".
                case 0:
                    if (c.equipment.twoHanded[c.equipment.loadoutIdx]) {
                        switch (newAnim) {
                            case "attack":
                                newAnim = "gdattack";
                                break;
                            // "execute" becomes "gexecute" in both branches, so that result does
                            // not depend on twoHanded.
                            case "execute":
                                newAnim = "gexecute";
                                break;
                            case "strong":
                                newAnim = "gdstrong";
                                break;
                            case "idle":
                                newAnim = "nidle";
                                break;
                            case "run":
                                newAnim = "nrun";
                                break;
                            case "runstart":
                                newAnim = "nrunstart";
                                break;
                            case "runend":
                                newAnim = "nrunend";
                                break;
                            case "blockin":
                                newAnim = "nblockin";
                                break;
                            case "blockout":
                                newAnim = "nblockout";
                                break;
                            case "block":
                                newAnim = "nblock";
                                break;
                            case "blockadv":
                                newAnim = "nblockadv";
                                break;
                            case "blockret":
                                newAnim = "nblockret";
                                break;
                            case "blockabs":
                                newAnim = "nblockabs";
                                break;
                            case "jump":
                                newAnim = "djump";
                                break;
                            case "fly":
                                newAnim = "dfly";
                                break;
                            case "fatk":
                                newAnim = "gdfatk";
                                break;
                            case "fstrong":
                                newAnim = "gdfstrong";
                                break;
                            case "parry":
                                newAnim = "nparry";
                                break;
                        }
                    } else {
                        // "fstrong" is not listed here. One-handed type 0 passes it through
                        // unchanged, while the twoHanded table maps it to "gdfstrong".
                        switch (newAnim) {
                            case "execute":
                                newAnim = "gexecute";
                                break;
                            case "attack":
                                newAnim = "gattack";
                                break;
                            case "strong":
                                newAnim = "gstrong";
                                break;
                            case "fatk":
                                newAnim = "gfatk";
                                break;
                        }
                    }
                    // Example: twoHanded false, catalogIdx -5, "blockret" becomes "dblockret".
                    // With twoHanded true, it is already "nblockret" before this test and stays
                    // so.
                    if (!(c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < 0))
                        break;
                    switch (newAnim) {
                        case "blockin":
                            newAnim = "dblockin";
                            break;
                        case "blockout":
                            newAnim = "dblockout";
                            break;
                        case "block":
                            newAnim = "dblock";
                            break;
                        case "blockadv":
                            newAnim = "dblockadv";
                            break;
                        case "blockret":
                            newAnim = "dblockret";
                            break;
                        case "blockabs":
                            newAnim = "dblockabs";
                            break;
                    }
                    break;
                // Types 11 and 21 share every mapping, and nothing in this body reads lDef.type,
                // so the two behave identically. The twoHanded table uses d-prefixed whip names
                // for attacks, plus the common d-prefixed movement and block set.
                case 11:
                case 21:
                    if (c.equipment.twoHanded[c.equipment.loadoutIdx]) {
                        switch (newAnim) {
                            case "attack":
                                newAnim = "dwhip";
                                break;
                            case "strong":
                                newAnim = "dwstrong";
                                break;
                            case "run":
                                newAnim = "drun";
                                break;
                            case "runstart":
                                newAnim = "drunstart";
                                break;
                            case "runend":
                                newAnim = "drunend";
                                break;
                            case "idle":
                                newAnim = "didle";
                                break;
                            case "blockin":
                                newAnim = "dblockin";
                                break;
                            case "blockout":
                                newAnim = "dblockout";
                                break;
                            case "block":
                                newAnim = "dblock";
                                break;
                            case "blockadv":
                                newAnim = "dblockadv";
                                break;
                            case "blockret":
                                newAnim = "dblockret";
                                break;
                            case "blockabs":
                                newAnim = "dblockabs";
                                break;
                            case "jump":
                                newAnim = "djump";
                                break;
                            case "fly":
                                newAnim = "dfly";
                                break;
                            // Both forward attack names get their own twoHanded whip targets here,
                            // whereas type 20 gives "fatk" the shared "dfaatk".
                            case "fatk":
                                newAnim = "dfwhip";
                                break;
                            case "fstrong":
                                newAnim = "dfwstrong";
                                break;
                            case "parry":
                                newAnim = "dparry";
                                break;
                        }
                    } else {
                        // Only the four attack names change on the one-handed path. Movement names
                        // stay bare, unlike types 6/17, 7 and 12, which rename one-handed movement
                        // to r-prefixed names.
                        switch (newAnim) {
                            case "attack":
                                newAnim = "whip";
                                break;
                            case "fatk":
                                newAnim = "fwhip";
                                break;
                            case "strong":
                                newAnim = "wstrong";
                                break;
                            case "fstrong":
                                newAnim = "fwstrong";
                                break;
                        }
                    }
                    // A non-negative catalogIdx ends the case, so one-handed block names stay bare
                    // unless catalogIdx is below zero.
                    if (!(c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < 0))
                        break;
                    switch (newAnim) {
                        case "blockin":
                            newAnim = "dblockin";
                            break;
                        case "blockout":
                            newAnim = "dblockout";
                            break;
                        case "block":
                            newAnim = "dblock";
                            break;
                        case "blockadv":
                            newAnim = "dblockadv";
                            break;
                        case "blockret":
                            newAnim = "dblockret";
                            break;
                        case "blockabs":
                            newAnim = "dblockabs";
                            break;
                    }
                    break;
                // Type 2's twoHanded table covers every name type 3's does, with identical
                // non-attack targets, plus "execute". The attack names are m-prefixed variants.
                case 2:
                    if (c.equipment.twoHanded[c.equipment.loadoutIdx]) {
                        switch (newAnim) {
                            case "execute":
                                newAnim = "mexecute";
                                break;
                            case "attack":
                                newAnim = "dmattack";
                                break;
                            case "fatk":
                                newAnim = "dfmatk";
                                break;
                            case "strong":
                                newAnim = "dmstrong";
                                break;
                            case "fstrong":
                                newAnim = "dfmstrong";
                                break;
                            case "run":
                                newAnim = "drun";
                                break;
                            case "runstart":
                                newAnim = "drunstart";
                                break;
                            case "runend":
                                newAnim = "drunend";
                                break;
                            case "idle":
                                newAnim = "didle";
                                break;
                            case "blockin":
                                newAnim = "dblockin";
                                break;
                            case "blockout":
                                newAnim = "dblockout";
                                break;
                            case "block":
                                newAnim = "dblock";
                                break;
                            case "blockadv":
                                newAnim = "dblockadv";
                                break;
                            case "blockret":
                                newAnim = "dblockret";
                                break;
                            case "blockabs":
                                newAnim = "dblockabs";
                                break;
                            case "jump":
                                newAnim = "djump";
                                break;
                            case "fly":
                                newAnim = "dfly";
                                break;
                            case "parry":
                                newAnim = "dparry";
                                break;
                        }
                    } else {
                        // "execute" maps to "mexecute" here as well, so that result is the same
                        // whatever twoHanded holds.
                        switch (newAnim) {
                            case "execute":
                                newAnim = "mexecute";
                                break;
                            case "strong":
                                newAnim = "mstrong";
                                break;
                            case "attack":
                                newAnim = "mattack";
                                break;
                            case "fatk":
                                newAnim = "mfatk";
                                break;
                            case "fstrong":
                                newAnim = "fmstrong";
                                break;
                        }
                    }
                    // This is the same rule as the preceding cases: the block pass runs only for a
                    // negative catalogIdx.
                    if (!(c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < 0))
                        break;
                    switch (newAnim) {
                        case "blockin":
                            newAnim = "dblockin";
                            break;
                        case "blockout":
                            newAnim = "dblockout";
                            break;
                        case "block":
                            newAnim = "dblock";
                            break;
                        case "blockadv":
                            newAnim = "dblockadv";
                            break;
                        case "blockret":
                            newAnim = "dblockret";
                            break;
                        case "blockabs":
                            newAnim = "dblockabs";
                            break;
                    }
                    break;
                // Type 3 pairs a d-prefixed twoHanded table with a-prefixed one-handed attacks.
                // "execute" and "stagger" are listed in neither branch and pass through.
                case 3:
                    if (c.equipment.twoHanded[c.equipment.loadoutIdx]) {
                        switch (newAnim) {
                            case "attack":
                                newAnim = "daattack";
                                break;
                            case "fatk":
                                newAnim = "dfaatk";
                                break;
                            case "strong":
                                newAnim = "dastrong";
                                break;
                            case "fstrong":
                                newAnim = "dfastrong";
                                break;
                            case "run":
                                newAnim = "drun";
                                break;
                            case "runstart":
                                newAnim = "drunstart";
                                break;
                            case "runend":
                                newAnim = "drunend";
                                break;
                            case "idle":
                                newAnim = "didle";
                                break;
                            case "blockin":
                                newAnim = "dblockin";
                                break;
                            case "blockout":
                                newAnim = "dblockout";
                                break;
                            case "block":
                                newAnim = "dblock";
                                break;
                            case "blockadv":
                                newAnim = "dblockadv";
                                break;
                            case "blockret":
                                newAnim = "dblockret";
                                break;
                            case "blockabs":
                                newAnim = "dblockabs";
                                break;
                            case "jump":
                                newAnim = "djump";
                                break;
                            case "fly":
                                newAnim = "dfly";
                                break;
                            case "parry":
                                newAnim = "dparry";
                                break;
                        }
                    } else {
                        // Only attack names are handled; with twoHanded false, movement, jump, fly
                        // and parry come back bare.
                        switch (newAnim) {
                            case "strong":
                                newAnim = "astrong";
                                break;
                            case "attack":
                                newAnim = "aattack";
                                break;
                            case "fatk":
                                newAnim = "afatk";
                                break;
                            case "fstrong":
                                newAnim = "fastrong";
                                break;
                        }
                    }
                    // Example: twoHanded false, catalogIdx -2, "blockout" becomes "dblockout";
                    // with catalogIdx 0 it stays "blockout".
                    if (!(c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < 0))
                        break;
                    switch (newAnim) {
                        case "blockin":
                            newAnim = "dblockin";
                            break;
                        case "blockout":
                            newAnim = "dblockout";
                            break;
                        case "block":
                            newAnim = "dblock";
                            break;
                        case "blockadv":
                            newAnim = "dblockadv";
                            break;
                        case "blockret":
                            newAnim = "dblockret";
                            break;
                        case "blockabs":
                            newAnim = "dblockabs";
                            break;
                    }
                    break;
                // Type 5's twoHanded table uses h-prefixed names for movement, blocks, jump, fly
                // and parry. Its block stage differs from types 1, 20, 19, 0, 11/21, 2 and 3 in
                // two ways: block names go to the same h-prefixed set, and "parry" is listed too.
                case 5:
                    if (c.equipment.twoHanded[c.equipment.loadoutIdx]) {
                        switch (newAnim) {
                            case "attack":
                                newAnim = "hdattack";
                                break;
                            case "strong":
                                newAnim = "dhstrong";
                                break;
                            case "fstrong":
                                newAnim = "dhfstrong";
                                break;
                            case "run":
                                newAnim = "hrun";
                                break;
                            case "runstart":
                                newAnim = "hrunstart";
                                break;
                            case "runend":
                                newAnim = "hrunend";
                                break;
                            case "idle":
                                newAnim = "hidle";
                                break;
                            case "blockin":
                                newAnim = "hblockin";
                                break;
                            case "blockout":
                                newAnim = "hblockout";
                                break;
                            case "block":
                                newAnim = "hblock";
                                break;
                            case "blockadv":
                                newAnim = "hblockadv";
                                break;
                            case "blockret":
                                newAnim = "hblockret";
                                break;
                            case "blockabs":
                                newAnim = "hblockabs";
                                break;
                            case "jump":
                                newAnim = "hjump";
                                break;
                            case "fly":
                                newAnim = "hfly";
                                break;
                            // "stagger" is mapped only in the twoHanded tables of types 5, 13, 7,
                            // 12 and 4. Everywhere else it passes through unchanged.
                            case "stagger":
                                newAnim = "hstagger";
                                break;
                            case "fatk":
                                newAnim = "fhdatk";
                                break;
                            case "parry":
                                newAnim = "hparry";
                                break;
                        }
                    } else {
                        // Only attack names change when twoHanded is false; movement and parry
                        // stay bare here.
                        switch (newAnim) {
                            case "attack":
                                newAnim = "hattack";
                                break;
                            case "strong":
                                newAnim = "hstrong";
                                break;
                            case "fatk":
                                newAnim = "hfatk";
                                break;
                            case "fstrong":
                                newAnim = "fhstrong";
                                break;
                        }
                    }
                    // Both this stage and the twoHanded table yield h-prefixed block names. So
                    // with a negative catalogIdx, twoHanded does not change the block result.
                    // Example: twoHanded false, catalogIdx -1, "parry" becomes "hparry"; with
                    // catalogIdx 0 it stays "parry"; with twoHanded true it is already "hparry".
                    if (!(c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < 0))
                        break;
                    switch (newAnim) {
                        case "blockin":
                            newAnim = "hblockin";
                            break;
                        case "blockout":
                            newAnim = "hblockout";
                            break;
                        case "block":
                            newAnim = "hblock";
                            break;
                        case "blockadv":
                            newAnim = "hblockadv";
                            break;
                        case "blockret":
                            newAnim = "hblockret";
                            break;
                        case "blockabs":
                            newAnim = "hblockabs";
                            break;
                        case "parry":
                            newAnim = "hparry";
                            break;
                    }
                    break;
                // Type 13 mirrors type 5's layout and shares several targets with it: the
                // twoHanded movement, block, stagger and parry names, "dhfstrong" for twoHanded
                // "fstrong", and "fhstrong" for one-handed "fstrong". Its "attack" and "fatk"
                // results match type 4's in both branches.
                case 13:
                    if (c.equipment.twoHanded[c.equipment.loadoutIdx]) {
                        switch (newAnim) {
                            case "attack":
                                newAnim = "pdattack";
                                break;
                            case "strong":
                                newAnim = "hpdstrong";
                                break;
                            case "fstrong":
                                newAnim = "dhfstrong";
                                break;
                            case "run":
                                newAnim = "hrun";
                                break;
                            case "runstart":
                                newAnim = "hrunstart";
                                break;
                            case "runend":
                                newAnim = "hrunend";
                                break;
                            case "idle":
                                newAnim = "hidle";
                                break;
                            case "blockin":
                                newAnim = "hblockin";
                                break;
                            case "blockout":
                                newAnim = "hblockout";
                                break;
                            case "block":
                                newAnim = "hblock";
                                break;
                            case "blockadv":
                                newAnim = "hblockadv";
                                break;
                            case "blockret":
                                newAnim = "hblockret";
                                break;
                            case "blockabs":
                                newAnim = "hblockabs";
                                break;
                            case "jump":
                                newAnim = "hjump";
                                break;
                            case "fly":
                                newAnim = "hfly";
                                break;
                            case "stagger":
                                newAnim = "hstagger";
                                break;
                            case "fatk":
                                newAnim = "fdpatk";
                                break;
                            case "parry":
                                newAnim = "hparry";
                                break;
                        }
                    } else {
                        // "strong" becomes "hpstrong" here, while type 4's one-handed "strong"
                        // becomes "pstrong", so the two types diverge on that name.
                        switch (newAnim) {
                            case "attack":
                                newAnim = "pattack";
                                break;
                            case "strong":
                                newAnim = "hpstrong";
                                break;
                            case "fatk":
                                newAnim = "fpatk";
                                break;
                            case "fstrong":
                                newAnim = "fhstrong";
                                break;
                        }
                    }
                    // This stage has the same h-prefixed targets and the same extra "parry" entry
                    // as type 5's, and applies only for a negative catalogIdx.
                    if (!(c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < 0))
                        break;
                    switch (newAnim) {
                        case "blockin":
                            newAnim = "hblockin";
                            break;
                        case "blockout":
                            newAnim = "hblockout";
                            break;
                        case "block":
                            newAnim = "hblock";
                            break;
                        case "blockadv":
                            newAnim = "hblockadv";
                            break;
                        case "blockret":
                            newAnim = "hblockret";
                            break;
                        case "blockabs":
                            newAnim = "hblockabs";
                            break;
                        case "parry":
                            newAnim = "hparry";
                            break;
                    }
                    break;
                // Type 7 combines an h-prefixed twoHanded table like type 5's with r-prefixed
                // one-handed movement like types 6/17. Its block stage has two arms like 6/17's,
                // but the negative arm picks h-prefixed names and also lists "parry".
                case 7:
                    if (c.equipment.twoHanded[c.equipment.loadoutIdx]) {
                        switch (newAnim) {
                            case "attack":
                                newAnim = "edattack";
                                break;
                            case "strong":
                                newAnim = "destrong";
                                break;
                            case "fstrong":
                                newAnim = "defstrong";
                                break;
                            case "run":
                                newAnim = "hrun";
                                break;
                            case "runstart":
                                newAnim = "hrunstart";
                                break;
                            case "runend":
                                newAnim = "hrunend";
                                break;
                            case "idle":
                                newAnim = "hidle";
                                break;
                            case "blockin":
                                newAnim = "hblockin";
                                break;
                            case "blockout":
                                newAnim = "hblockout";
                                break;
                            case "block":
                                newAnim = "hblock";
                                break;
                            case "blockadv":
                                newAnim = "hblockadv";
                                break;
                            case "blockret":
                                newAnim = "hblockret";
                                break;
                            case "blockabs":
                                newAnim = "hblockabs";
                                break;
                            case "jump":
                                newAnim = "hjump";
                                break;
                            case "fly":
                                newAnim = "hfly";
                                break;
                            case "stagger":
                                newAnim = "hstagger";
                                break;
                            case "fatk":
                                newAnim = "fedatk";
                                break;
                            case "parry":
                                newAnim = "hparry";
                                break;
                        }
                    } else {
                        // Movement names use the same r-prefixed targets as one-handed types 6/17
                        // and 12. Block names stay bare for the catalogIdx stage below.
                        switch (newAnim) {
                            case "idle":
                                newAnim = "ridle";
                                break;
                            case "runstart":
                                newAnim = "rrunstart";
                                break;
                            case "runend":
                                newAnim = "rrunend";
                                break;
                            case "run":
                                newAnim = "rrun";
                                break;
                            case "attack":
                                newAnim = "eattack";
                                break;
                            case "strong":
                                newAnim = "estrong";
                                break;
                            case "fstrong":
                                newAnim = "festrong";
                                break;
                            case "fatk":
                                newAnim = "efatk";
                                break;
                        }
                    }
                    // For one-handed block names, a negative catalogIdx gives h-prefixed names and
                    // any other value gives r-prefixed ones. "parry" appears only in the negative
                    // arm, so one-handed with catalogIdx 0 or more it stays "parry". With
                    // twoHanded true, both arms miss because the names are already h-prefixed.
                    if (c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < 0) {
                        switch (newAnim) {
                            case "blockin":
                                newAnim = "hblockin";
                                break;
                            case "blockout":
                                newAnim = "hblockout";
                                break;
                            case "block":
                                newAnim = "hblock";
                                break;
                            case "blockadv":
                                newAnim = "hblockadv";
                                break;
                            case "blockret":
                                newAnim = "hblockret";
                                break;
                            case "blockabs":
                                newAnim = "hblockabs";
                                break;
                            case "parry":
                                newAnim = "hparry";
                                break;
                        }
                    } else {
                        switch (newAnim) {
                            case "blockin":
                                newAnim = "rblockin";
                                break;
                            case "blockout":
                                newAnim = "rblockout";
                                break;
                            case "block":
                                newAnim = "rblock";
                                break;
                            case "blockadv":
                                newAnim = "rblockadv";
                                break;
                            case "blockret":
                                newAnim = "rblockret";
                                break;
                            case "blockabs":
                                newAnim = "rblockabs";
                                break;
                        }
                    }
                    break;
                // Type 12 has the same structure and the same non-attack targets as type 7,
                // differing only in its x-prefixed attack names. A change to the shared names has
                // to be made in both cases to keep the two types alike.
                case 12:
                    if (c.equipment.twoHanded[c.equipment.loadoutIdx]) {
                        switch (newAnim) {
                            case "attack":
                                newAnim = "xdattack";
                                break;
                            case "strong":
                                newAnim = "dxstrong";
                                break;
                            case "fstrong":
                                newAnim = "dxfstrong";
                                break;
                            case "run":
                                newAnim = "hrun";
                                break;
                            case "runstart":
                                newAnim = "hrunstart";
                                break;
                            case "runend":
                                newAnim = "hrunend";
                                break;
                            case "idle":
                                newAnim = "hidle";
                                break;
                            case "blockin":
                                newAnim = "hblockin";
                                break;
                            case "blockout":
                                newAnim = "hblockout";
                                break;
                            case "block":
                                newAnim = "hblock";
                                break;
                            case "blockadv":
                                newAnim = "hblockadv";
                                break;
                            case "blockret":
                                newAnim = "hblockret";
                                break;
                            case "blockabs":
                                newAnim = "hblockabs";
                                break;
                            case "jump":
                                newAnim = "hjump";
                                break;
                            case "fly":
                                newAnim = "hfly";
                                break;
                            case "stagger":
                                newAnim = "hstagger";
                                break;
                            case "fatk":
                                newAnim = "fxdatk";
                                break;
                            case "parry":
                                newAnim = "hparry";
                                break;
                        }
                    } else {
                        // This is identical to type 7's one-handed branch apart from the attack
                        // targets.
                        switch (newAnim) {
                            case "idle":
                                newAnim = "ridle";
                                break;
                            case "runstart":
                                newAnim = "rrunstart";
                                break;
                            case "runend":
                                newAnim = "rrunend";
                                break;
                            case "run":
                                newAnim = "rrun";
                                break;
                            case "attack":
                                newAnim = "xattack";
                                break;
                            case "strong":
                                newAnim = "xstrong";
                                break;
                            case "fstrong":
                                newAnim = "fxstrong";
                                break;
                            case "fatk":
                                newAnim = "xfatk";
                                break;
                        }
                    }
                    // Example: twoHanded false, catalogIdx 4: "blockabs" becomes "rblockabs" and
                    // "parry" is unchanged. With catalogIdx -1: "blockabs" becomes "hblockabs" and
                    // "parry" becomes "hparry".
                    if (c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < 0) {
                        switch (newAnim) {
                            case "blockin":
                                newAnim = "hblockin";
                                break;
                            case "blockout":
                                newAnim = "hblockout";
                                break;
                            case "block":
                                newAnim = "hblock";
                                break;
                            case "blockadv":
                                newAnim = "hblockadv";
                                break;
                            case "blockret":
                                newAnim = "hblockret";
                                break;
                            case "blockabs":
                                newAnim = "hblockabs";
                                break;
                            case "parry":
                                newAnim = "hparry";
                                break;
                        }
                    } else {
                        switch (newAnim) {
                            case "blockin":
                                newAnim = "rblockin";
                                break;
                            case "blockout":
                                newAnim = "rblockout";
                                break;
                            case "block":
                                newAnim = "rblock";
                                break;
                            case "blockadv":
                                newAnim = "rblockadv";
                                break;
                            case "blockret":
                                newAnim = "rblockret";
                                break;
                            case "blockabs":
                                newAnim = "rblockabs";
                                break;
                        }
                    }
                    break;
                // Type 4 shares its twoHanded movement, block, jump, fly, stagger and parry
                // targets with types 5, 13, 7 and 12. Its "attack" and "fatk" targets match type
                // 13's.
                case 4:
                    if (c.equipment.twoHanded[c.equipment.loadoutIdx]) {
                        switch (newAnim) {
                            case "execute":
                                newAnim = "pexecute";
                                break;
                            case "attack":
                                newAnim = "pdattack";
                                break;
                            case "fatk":
                                newAnim = "fdpatk";
                                break;
                            case "fstrong":
                                newAnim = "fdpstrong";
                                break;
                            case "strong":
                                newAnim = "dpstrong";
                                break;
                            case "run":
                                newAnim = "hrun";
                                break;
                            case "runstart":
                                newAnim = "hrunstart";
                                break;
                            case "runend":
                                newAnim = "hrunend";
                                break;
                            case "idle":
                                newAnim = "hidle";
                                break;
                            case "blockin":
                                newAnim = "hblockin";
                                break;
                            case "blockout":
                                newAnim = "hblockout";
                                break;
                            case "block":
                                newAnim = "hblock";
                                break;
                            case "blockadv":
                                newAnim = "hblockadv";
                                break;
                            case "blockret":
                                newAnim = "hblockret";
                                break;
                            case "blockabs":
                                newAnim = "hblockabs";
                                break;
                            case "jump":
                                newAnim = "hjump";
                                break;
                            case "fly":
                                newAnim = "hfly";
                                break;
                            case "stagger":
                                newAnim = "hstagger";
                                break;
                            case "parry":
                                newAnim = "hparry";
                                break;
                        }
                    } else {
                        // "execute" becomes "pexecute" in both branches, so that result does not
                        // depend on twoHanded.
                        switch (newAnim) {
                            case "execute":
                                newAnim = "pexecute";
                                break;
                            case "attack":
                                newAnim = "pattack";
                                break;
                            case "fatk":
                                newAnim = "fpatk";
                                break;
                            case "fstrong":
                                newAnim = "fpstrong";
                                break;
                            case "strong":
                                newAnim = "pstrong";
                                break;
                        }
                    }
                    // This case has only the negative arm. When catalogIdx is 0 or more, the case
                    // ends with stage one's result, so one-handed block names and "parry" stay
                    // bare. Example: twoHanded false, catalogIdx -1, "block" becomes "hblock";
                    // with catalogIdx 7 it stays "block".
                    if (c.equipment.loadout[c.equipment.loadoutIdx, 1].catalogIdx < 0) {
                        switch (newAnim) {
                            case "blockin":
                                newAnim = "hblockin";
                                break;
                            case "blockout":
                                newAnim = "hblockout";
                                break;
                            case "block":
                                newAnim = "hblock";
                                break;
                            case "blockadv":
                                newAnim = "hblockadv";
                                break;
                            case "blockret":
                                newAnim = "hblockret";
                                break;
                            case "blockabs":
                                newAnim = "hblockabs";
                                break;
                            case "parry":
                                newAnim = "hparry";
                                break;
                        }
                    }
                    break;
                // Type 8 reads neither twoHanded nor the loadout, so c is never dereferenced and
                // its equipment need not be valid. Jump, fly, execute and stagger are not listed
                // and pass through.
                case 8:
                    switch (newAnim) {
                        // The light and strong swings collapse. "attack" and "strong" both give
                        // "battack", and "fatk" and "fstrong" both give "fbatk".
                        case "attack":
                            newAnim = "battack";
                            break;
                        case "strong":
                            newAnim = "battack";
                            break;
                        case "run":
                            newAnim = "brun";
                            break;
                        case "runstart":
                            newAnim = "brunstart";
                            break;
                        case "runend":
                            newAnim = "brunend";
                            break;
                        case "idle":
                            newAnim = "bidle";
                            break;
                        case "fatk":
                            newAnim = "fbatk";
                            break;
                        case "fstrong":
                            newAnim = "fbatk";
                            break;
                        // Block and parry names use the d-prefixed set directly, with no
                        // catalogIdx test. They come out the same as a twoHanded type 20 or 3
                        // would produce.
                        case "blockin":
                            newAnim = "dblockin";
                            break;
                        case "blockout":
                            newAnim = "dblockout";
                            break;
                        case "block":
                            newAnim = "dblock";
                            break;
                        case "blockadv":
                            newAnim = "dblockadv";
                            break;
                        case "blockret":
                            newAnim = "dblockret";
                            break;
                        case "blockabs":
                            newAnim = "dblockabs";
                            break;
                        case "parry":
                            newAnim = "dparry";
                            break;
                    }
                    // End of the last listed type. Like every other case, it breaks straight out
                    // of the outer switch, and the method returns with newAnim holding its final
                    // value.
                    break;
            }
        }
    }
}
