/*
 * Maps string keys to Unity resource paths, class names, dialog scripts and hero texts, all of
 * which the constructor fills in. Callers build a key by joining a prefix or suffix with a skill,
 * item or unit name, and GetAssetPath turns it into a path or class name. The reflection helpers
 * then add a fixed namespace to that name and create an instance of the activity model, interface
 * or controller. The object is reached through a lazily created shared instance, which the setter
 * can also replace. Dialog lookups fall back to a default script on a miss; asset,
 * default-activity and hero-text lookups throw instead.
 */
using System;
using System.Collections.Generic;
using Elrizo.Legends.Controller.Game.Units;
using Elrizo.Legends.Model.Game.Units;
using UnityEngine;
using SimpleJSON;
using Elrizo.AssetBundles;

namespace Elrizo.Legends.Model.Game
{
    /// <summary>
    /// Every lookup table is an instance field, so each new SimpleDataAccess builds its own copies
    /// from the constructor. Code that reads through the instance property sees whichever object
    /// was created or assigned last.
    /// </summary>
    public class SimpleDataAccess
    {
        /// <summary>
        /// Stays null until the first read of instance or until a value is assigned through the
        /// setter.
        /// </summary>
        private static SimpleDataAccess instanceInternal = null;

        /// <summary>
        /// The first get creates the object, which also runs the whole constructor and its table
        /// setup. Assigning null makes the next get build a fresh object with unmodified tables.
        /// Assigning another object makes every later caller use that object's tables.
        /// </summary>
        public static SimpleDataAccess instance
        {
            get
            {
                if (instanceInternal == null)
                {
                    instanceInternal = new SimpleDataAccess();
                }
                return instanceInternal;
            }
            set
            {
                instanceInternal = value;
            }
        }

        /// <summary>
        /// Only the unit-stats cache is cleared; assetsPath, dialogs and heroTexts keep their
        /// entries. Once the cache is empty again, the next ReadStatsFromGSheet call with non-null
        /// data refills it.
        /// </summary>
        public void Reset()
        {
            statsPerUnitClass.Clear();
        }

        /// <summary>
        /// These keys are mutable public static fields that the constructor reads when it adds
        /// entries. If one is reassigned after an instance exists, GetAssetPath with the new value
        /// misses, because the table still holds the old key.
        /// </summary>
        public static string WeaponPrefab = "WeaponPrefab";
        public static string WeaponIconPrefix = "WeaponIcon";

        public static string ItemPrefab = "ItemPrefab";
        public static string ItemIconPrefix = "ItemIcon";
        
        public static string SkillPrefab = "SkillPrefab";
        public static string DefaultSkillPrefab = "DefaultSkillPrefab";
        
        public static string PortraitTeamPrefab = "PortraitTeamPrefab";
        public static string PortraitGreenPrefab = "PortraitGreenPrefab";
        public static string PortraitRedPrefab = "PortraitRedPrefab";

        public static string PortraitImageKnight = "PortraitImageKnight";
        public static string PortraitImageOrc = "PortraitImageOrc";

        /// <summary>
        /// These prefixes are meant to be joined with a skill or item name. For example,
        /// "SkillControllerClass" + "Bless" gives "SkillControllerClassBless", which the
        /// constructor registers as a literal string, not through this field.
        /// </summary>
        public static string SkillControllerClassPrefix = "SkillControllerClass";
        public static string ActivityModelClassPrefix = "ActivityModelClass";

        /// <summary>
        /// These are keys for the potion icon sprite paths that the constructor registers under the
        /// Items/Icons folder.
        /// </summary>
        public static string ItemIconHealthPotion = "ItemIconHealthPotion";
        public static string ItemIconActionPotion = "ItemIconActionPotion";


        //
        // And more hardcoded information about icons and the sprites
        // 

        public static string WeaponIconSword = "WeaponIconSword";

        // unit stats in DB, but data is supposed to be immutable, I am breaching spirit by writing, but not by reading.
        Dictionary<string, JSONData> statsPerUnitClass = new Dictionary<string, JSONData>();


        // 
        // links keys and path humans
        // 
        Dictionary<string, string> assetsPath = new Dictionary<string, string>();

        /// <summary>
        /// Dictionary.Add throws ArgumentException on a repeated key, so a duplicate entry here
        /// makes construction fail, and with it the first read of instance. dialogs and heroTexts
        /// are declared further down, but field initializers run before this body, so both are
        /// already non-null here.
        /// </summary>
        public SimpleDataAccess()
        {
            // These are resource-relative paths for HUD prefabs and sprites, looked up through the
            // public static key fields above.
            assetsPath.Add(SkillPrefab, "Prefabs/HUD/Skills/Skill");
            assetsPath.Add(DefaultSkillPrefab, "Prefabs/HUD/Skills/DefaultSkill");

            assetsPath.Add(PortraitTeamPrefab, "Prefabs/HUD/Portraits/PortraitTeam");
            assetsPath.Add(PortraitGreenPrefab, "Prefabs/HUD/Portraits/PortraitSmallGreen");
            assetsPath.Add(PortraitRedPrefab, "Prefabs/HUD/Portraits/PortraitSmallRed");

            assetsPath.Add(PortraitImageKnight, "Prefabs/HUD/Portraits/Images/init_portrait_image_knight");
            assetsPath.Add(PortraitImageOrc, "Prefabs/HUD/Portraits/Images/init_portrait_image_orc");

            assetsPath.Add(ItemPrefab, "Prefabs/HUD/Items/Item");
            assetsPath.Add(ItemIconHealthPotion, "Prefabs/HUD/Items/Icons/item_icon_healthPotion");
            assetsPath.Add(ItemIconActionPotion, "Prefabs/HUD/Items/Icons/item_icon_actionPotion");

            assetsPath.Add(WeaponPrefab, "Prefabs/HUD/Weapons/Weapon");
            assetsPath.Add(WeaponIconSword, "Prefabs/HUD/Weapons/Icons/weapon_icon_sword");
            
            // Each SkillControllerClass key resolves to a controller class name. The AI entries
            // below repeat the same skill names with an "AI" suffix on the key and map to the AI
            // variant of the value.
            assetsPath.Add("SkillControllerClassSword", "MeleeAttackController");
            assetsPath.Add("SkillControllerClassAttack", "MeleeAttackController");
            assetsPath.Add("SkillControllerClassMove", "MeleeAttackController");

            assetsPath.Add("SkillControllerClassBless", "MeleeAttackController");
            assetsPath.Add("SkillControllerClassBreakArmor", "MeleeAttackController");
            assetsPath.Add("SkillControllerClassEnrage", "MeleeAttackController");
            assetsPath.Add("SkillControllerClassHeavyStrike", "MeleeAttackController");
            assetsPath.Add("SkillControllerClassWhirlAxe", "MeleeAttackController");

            assetsPath.Add("SkillControllerClassSwordAI", "MeleeAttackControllerAI");
            assetsPath.Add("SkillControllerClassAttackAI", "MeleeAttackControllerAI");
            assetsPath.Add("SkillControllerClassMoveAI", "MeleeAttackControllerAI");

            assetsPath.Add("SkillControllerClassBlessAI", "MeleeAttackControllerAI");
            assetsPath.Add("SkillControllerClassBreakArmorAI", "MeleeAttackControllerAI");
            assetsPath.Add("SkillControllerClassEnrageAI", "MeleeAttackControllerAI");
            assetsPath.Add("SkillControllerClassHeavyStrikeAI", "MeleeAttackControllerAI");
            assetsPath.Add("SkillControllerClassWhirlAxeAI", "MeleeAttackControllerAI");

            assetsPath.Add("SkillControllerClassHealthPotion", "MeleeAttackController");
            assetsPath.Add("SkillControllerClassActionPotion", "MeleeAttackController");

            // These values are class names that GetActivityModel looks up in the Activities
            // namespace. For example, "ActivityModelClassWhirlAxe" resolves to "WhirlAxeSkill", so
            // the instance is built from Elrizo.Legends.Model.Game.Units.Activities.WhirlAxeSkill.
            assetsPath.Add("ActivityModelClassSword", "MeleeAttackSkill");
            assetsPath.Add("ActivityModelClassMeleeAttack", "MeleeAttackSkill");
            assetsPath.Add("ActivityModelClassMove", "MoveSkill");
            assetsPath.Add("ActivityModelClassBless", "BlessSkill");
            assetsPath.Add("ActivityModelClassBreakArmor", "BreakArmorSkill");
            assetsPath.Add("ActivityModelClassEnrage", "EnrageSkill");
            assetsPath.Add("ActivityModelClassHeavyStrike", "HeavyStrikeSkill");
            assetsPath.Add("ActivityModelClassWhirlAxe", "WhirlAxeSkill");

            // GetDefaultActivityName reads these entries after adding the
            // "ActivityDefaultByClass_" prefix to a unit kind. For example, kind "OrcShaman" gives
            // "ActivityDefaultByClass_OrcShaman" and returns "MeleeAttack". Only the six kinds
            // listed here resolve.
            assetsPath.Add("ActivityDefaultByClass_HumanSoldier", "MeleeAttack");
            assetsPath.Add("ActivityDefaultByClass_HumanMage", "MeleeAttack");
            assetsPath.Add("ActivityDefaultByClass_HumanArcher", "MeleeAttack");
            assetsPath.Add("ActivityDefaultByClass_OrcArcher", "MeleeAttack");
            assetsPath.Add("ActivityDefaultByClass_OrcShaman", "MeleeAttack");
            assetsPath.Add("ActivityDefaultByClass_OrcWarrior", "MeleeAttack");
            
            assetsPath.Add("ActivityModelClassHealthPotion", "HealthPotionItem");
            assetsPath.Add("ActivityModelClassActionPotion", "ActionPotionItem");
            assetsPath.Add("ActivityModelClassDeath", "DeathActivity");

            // GetInterfaceInstance reads these keys after adding "Interface" to an activity class
            // name. For example, "MoveSkill" becomes "MoveSkillInterface" and resolves to
            // "MoveAndAttackInterface", while the other activities listed here resolve to
            // "MoveAndSkillInterface".
            assetsPath.Add("MoveSkillInterface", "MoveAndAttackInterface");
            assetsPath.Add("MeleeAttackSkillInterface", "MoveAndSkillInterface");
            assetsPath.Add("RangeAttackSkillInterface", "MoveAndSkillInterface");
            assetsPath.Add("BlessSkillInterface", "MoveAndSkillInterface");
            
            assetsPath.Add("ActionPotionItemInterface", "MoveAndSkillInterface");
            assetsPath.Add("BreakArmorSkillInterface", "MoveAndSkillInterface");
            assetsPath.Add("DeathActivityInterface", "MoveAndSkillInterface");
            assetsPath.Add("EnrageSkillInterface", "MoveAndSkillInterface");
            assetsPath.Add("HealthPotionItemInterface", "MoveAndSkillInterface");
            assetsPath.Add("HeavyStrikeSkillInterface", "MoveAndSkillInterface");
            assetsPath.Add("WhirlAxeSkillInterface", "MoveAndSkillInterface");

            // GetControllerInstance reads these keys after adding "Controller" to an activity
            // class name. For example, "BlessSkill" becomes "BlessSkillController" and resolves to
            // "MoveAndSkillController"; only MoveSkill maps to "MoveController".
            assetsPath.Add("MoveSkillController", "MoveController");
            assetsPath.Add("MeleeAttackSkillController", "MoveAndSkillController");
            assetsPath.Add("RangeAttackSkillController", "MoveAndSkillController");
            
            assetsPath.Add("BlessSkillController", "MoveAndSkillController");
            assetsPath.Add("ActionPotionItemController", "MoveAndSkillController");
            assetsPath.Add("BreakArmorSkillController", "MoveAndSkillController");
            assetsPath.Add("DeathActivityController", "MoveAndSkillController");
            assetsPath.Add("EnrageSkillController", "MoveAndSkillController");
            assetsPath.Add("HealthPotionItemController", "MoveAndSkillController");
            assetsPath.Add("HeavyStrikeSkillController", "MoveAndSkillController");
            assetsPath.Add("WhirlAxeSkillController", "MoveAndSkillController");

            // GetControllerInstanceAI reads these keys after adding "ControllerAI". Every activity
            // listed in this group, MoveSkill included, resolves to the same
            // "MoveAndAttackControllerAI" class.
            assetsPath.Add("MoveSkillControllerAI", "MoveAndAttackControllerAI");
            assetsPath.Add("MeleeAttackSkillControllerAI", "MoveAndAttackControllerAI");
            assetsPath.Add("RangeAttackSkillControllerAI", "MoveAndAttackControllerAI");
            
            assetsPath.Add("BlessSkillControllerAI", "MoveAndAttackControllerAI");
            assetsPath.Add("ActionPotionItemControllerAI", "MoveAndAttackControllerAI");
            assetsPath.Add("BreakArmorSkillControllerAI", "MoveAndAttackControllerAI");
            assetsPath.Add("DeathActivityControllerAI", "MoveAndAttackControllerAI");
            assetsPath.Add("EnrageSkillControllerAI", "MoveAndAttackControllerAI");
            assetsPath.Add("HealthPotionItemControllerAI", "MoveAndAttackControllerAI");
            assetsPath.Add("HeavyStrikeSkillControllerAI", "MoveAndAttackControllerAI");
            assetsPath.Add("WhirlAxeSkillControllerAI", "MoveAndAttackControllerAI");
            
            // This separator is joined into the dialog strings below to split each speech text
            // over several lines. It is a local constant, so it exists only inside this
            // constructor.
            const string NEW_LINE = "\n";

            // Each dialog key maps to an ordered list of DialogLine objects, and GetDialog returns
            // that list itself. A caller that changes the returned list changes what every later
            // lookup of the same key sees.
            dialogs.Add("TutorialQuestChat", new List<DialogLine>
            {
                new DialogLine(UnitGroup.GoodSide, "HumanWarrior", "Speak", "...and then I stabbed it" + NEW_LINE + "in the back just in"  + NEW_LINE + "time to save you...", null, false, false, -1),
                new DialogLine(UnitGroup.GoodSide, "HumanMage", "Speak", "But not before I" + NEW_LINE + "blasted it with my" + NEW_LINE + "magic missiles!", null, false, false, -1),
                new DialogLine(UnitGroup.GoodSide, "HumanArcher", "Speak", "Haha!" + NEW_LINE + "It was a good" + NEW_LINE + "thing I was...", null, false, false, -1),
            });
            
            dialogs.Add("TutorialQuest", new List<DialogLine>
            {
                new DialogLine(UnitGroup.GoodSide, "Smithy", "Speak", "I need your help" + NEW_LINE + "lads!", null, false, false, -1),
                new DialogLine(UnitGroup.GoodSide, "Smithy", "Speak", "I sent a scout to" + NEW_LINE + "old bens! and he" + NEW_LINE + "didn't return yet!", null, false, false, -1),
                new DialogLine(UnitGroup.GoodSide, "Smithy", "Speak", "I have a bad feeling" + NEW_LINE + "can you check the" + NEW_LINE + "farm?", null, false, false, -1),
            });
                
            dialogs.Add("TutorialQuestB", new List<DialogLine>
            {
                new DialogLine(UnitGroup.GoodSide, "", "Speak", "Sure thing!" + NEW_LINE + "I know the forest" + NEW_LINE + "like the back" + NEW_LINE + "of my hand", null, false, false, -1),
                new DialogLine(UnitGroup.GoodSide, "Smithy", "Speak", "Good!" + NEW_LINE + "Hurry up and" + NEW_LINE + "godspeed!", null, false, false, -1),
                new DialogLine(UnitGroup.GoodSide, "Smithy", "Speak", "We'll wait" + NEW_LINE + "at the main camp!", null, false, false, -1),
                new DialogLine(UnitGroup.GoodSide, "", "Speak", "Yeah!", null, false, false, 1),
            });

            dialogs.Add("TutorialQuestD", new List<DialogLine>
            {
                new DialogLine(UnitGroup.GoodSide, "", "Speak", "Good choice!", null, false, false, 2),
            });
            
            dialogs.Add("PreWolves", new List<DialogLine>
            {
                new DialogLine(UnitGroup.GoodSide, "", "Speak", "*Sigh* " + NEW_LINE + "I feel like I ran " + NEW_LINE + "all night long!", null, false, false, -1),
            });
            
            dialogs.Add("Wolves", new List<DialogLine>
            {
                new DialogLine(UnitGroup.GoodSide, "", "Speak", "Wait, what? " + NEW_LINE + "Who let these dogs " + NEW_LINE + "out?", null, false, false, -1),
            });
            
            dialogs.Add("TutorialQuestEnd", new List<DialogLine>
            {
                new DialogLine(UnitGroup.OwnSide, "General", "Speak", "FINALLY!" + NEW_LINE + "SO I GUESS YOU" + NEW_LINE + "LEARNED THE BASICS" + NEW_LINE + "OF COMBAT!", null, false, false, -1),
                new DialogLine(UnitGroup.OwnSide, "General", "Speak", "NOW NOW..." + NEW_LINE + "LET'S SEE IF YOU HAVE" + NEW_LINE + "WHAT IT TAKES", null, false, false, -1),
                new DialogLine(UnitGroup.OwnSide, "General", "Speak", "TO BECOME A" + NEW_LINE + "KINGDOM RUSH <color=#b73f22ff>Legend</color>!", null, false, false, -1),
                new DialogLine(UnitGroup.OwnSide, "General", "Speak", "CHOOSE THREE" + NEW_LINE + "COMPANIONS AND SEARCH" + NEW_LINE + "THE FOREST!", null, false, false, -1),
                new DialogLine(UnitGroup.OwnSide, "General", "Speak", "WE HAVE " + NEW_LINE + "REPORTS OF ORCS PILLAGING" + NEW_LINE + "THE AREA", null, false, false, -1),
            });

            dialogs.Add("TutorialQuestEndExit", new List<DialogLine>
            {
                new DialogLine(UnitGroup.OwnSide, "General", "Speak", "ALRIGHT THEN!" + NEW_LINE + "LESS TALKING AND" + NEW_LINE + "MORE ADVENTURING!", null, false, false, -1),
                new DialogLine(UnitGroup.OwnSide, "General", "Speak", "NOW GO" + NEW_LINE + "AND MAKE LINIREA" + NEW_LINE + "PROUD!", null, false, false, -1),
            });

            dialogs.Add("FarmerHelp", new List<DialogLine>
            {
                new DialogLine(UnitGroup.GoodSide, "FarmerBoy", "Speak", "Back off" + NEW_LINE + "you green devils!", null, false, false, -1),
                new DialogLine(UnitGroup.GoodSide, "Farmer", "", "Help!" + NEW_LINE + "We are being" + NEW_LINE + "overrun!", null, false, false, -1),
                new DialogLine(UnitGroup.GoodSide, "", "Speak", "Cursed Orcs!" + NEW_LINE + "Guess it's showtime!", null, false, false, -1),
            });

            dialogs.Add("FarmerThanksYou", new List<DialogLine>
            {
                new DialogLine(UnitGroup.GoodSide, "Farmer", "Crippled", "Thank you " + NEW_LINE + "stranger! You got " + NEW_LINE + "here just " + NEW_LINE + "in time!", null, false, false, -1),
                new DialogLine(UnitGroup.GoodSide, "Farmer", "Crippled", "Please hurry" + NEW_LINE + "and help Paul! He was" + NEW_LINE + "fending them off by" + NEW_LINE + "the barn!", null, false, false, -1),
                new DialogLine(UnitGroup.GoodSide, "FarmerBoy", "Angry", "Raaa!!" + NEW_LINE + "It's clobbering" + NEW_LINE + "time!", null, false, false, -1),
            });

            dialogs.Add("OrcsDialog", new List<DialogLine>
            {
                new DialogLine(UnitGroup.GoodSide, "OrcWarrior", "Speak", "Stop! Hunams!", null, false, false, -1),
                new DialogLine(UnitGroup.GoodSide, "OrcWarrior", "Speak", "Or this one" + NEW_LINE + "dies now!", null, false, false, -1),
                new DialogLine(UnitGroup.GoodSide, "",  "Speak", "Behind you!" + NEW_LINE + "A three headed" + NEW_LINE + "monkey!", null, false, false, -1),
            });
            
            dialogs.Add("OrcsDialog2", new List<DialogLine>
            {
                new DialogLine(UnitGroup.GoodSide, "OrcWarrior", "Speak", "Argh! You lying" + NEW_LINE + "little hunam!", null, false, false, -1),
                new DialogLine(UnitGroup.GoodSide, "OrcWarrior", "Speak", "You die now...", null, false, false, -1),
            });

            dialogs.Add("FarmerPaulThanks", new List<DialogLine>
            {
                new DialogLine(UnitGroup.GoodSide, "", "Speak", "Well done!", null, false, false, -1),
            });

            // GetDialog returns this entry for any key that is not registered. Renaming or
            // removing it would make those misses throw KeyNotFoundException instead.
            dialogs.Add("NoDialogDefined", new List<DialogLine>
            {
                new DialogLine(UnitGroup.GoodSide, "General", "Speak", "I'm" + NEW_LINE + "speechless.", null, true, false, 1),
                new DialogLine(UnitGroup.GoodSide, "General", "Speak", "Nice weather," + NEW_LINE + "don't you think?", null, false, false, 2),
                new DialogLine(UnitGroup.GoodSide, "General", "", "...", null, false, false, 1),
            });

            dialogs.Add("TutorialQuestWhatAreYouDoing", new List<DialogLine>
            {
                new DialogLine(UnitGroup.GoodSide, "General", "Speak", "Impressive!" + NEW_LINE + "You made it" + NEW_LINE + "back alive!", null, false, false, -1),
                new DialogLine(UnitGroup.GoodSide, "", "Speak", "General Zog is dead!" + NEW_LINE + "The Orc threat" + NEW_LINE + "is no more!", null, false, false, -1),
                new DialogLine(UnitGroup.GoodSide, "General", "Speak", "Good job!" + NEW_LINE + "You have proved" + NEW_LINE + "your worth!", null, false, false, -1),
                new DialogLine(UnitGroup.GoodSide, "General", "Speak", "More" + NEW_LINE + "adventures await you!" + NEW_LINE + "On the next sprint!", null, false, false, -1),
                new DialogLine(UnitGroup.GoodSide, "General", "Speak", "In the mean time" + NEW_LINE + "let's celebrate!" + NEW_LINE + "Woo-hoo!", null, false, false, 4),
            });

            dialogs.Add("ChooseCompanionsHUB1_General", new List<DialogLine>
            {
                new DialogLine(UnitGroup.GoodSide, "General", "Speak", "Not me... you dumb!", null, true, false, 2),
                new DialogLine(UnitGroup.GoodSide, "General", "Speak", "Oh my gosh..." + NEW_LINE + "And YOU will" + NEW_LINE + "save us?", null, false, false, 2),
                new DialogLine(UnitGroup.GoodSide, "General", "Speak", "Keep your" + NEW_LINE + "finger off me!", null, false, false, 2),
            });

            // HUB1: CHOOSE COMPANIONS  //

            dialogs.Add("ChooseCompanionsHUB1_Soldier", new List<DialogLine>
            {
                new DialogLine(UnitGroup.GoodSide, "Soldier", "", "I heard that" + NEW_LINE + "there is a secret Castle" + NEW_LINE + "in the old forest.", null, true, false, 3),
                new DialogLine(UnitGroup.GoodSide, "Soldier", "", "I had seen" + NEW_LINE + "strange creatures out" + NEW_LINE + "there that scare my" + NEW_LINE + "dreams at night!", null, false, false, 3),
                new DialogLine(UnitGroup.GoodSide, "Soldier", "", "I was an" + NEW_LINE + "adventurer like you " + NEW_LINE + "once, then I took an " + NEW_LINE + "arrow to the knee.", null, false, false, 3),
            });

            // From this entry to the last dialog, the second line of each list passes a
            // three-element string array as the fifth argument, where the other lines pass null.
            dialogs.Add("ChooseCompanionsHUB1_HumanMage", new List<DialogLine>
            {
                new DialogLine(UnitGroup.GoodSide, "HumanMage", "Speak", "I MIGHT TAG" + NEW_LINE + "ALONG!", null, false, false, -1),
                new DialogLine(UnitGroup.GoodSide, "HumanMage", "Speak", "NEED A MAGE?" + NEW_LINE + "ROOKIES LIKE YOU" + NEW_LINE + "COULD ALWAYS USE" + NEW_LINE + "SOME REAL POWER",  new string[] {"I'LL TAKE ALL" + NEW_LINE + "THE HELP I CAN" + NEW_LINE + "GET...","FINE!" + NEW_LINE + "BUT KEEP YOUR" + NEW_LINE + "REAL POWER ON A" + NEW_LINE + "LEASH!","MAYBE LATER!" + NEW_LINE + "MAGIC GIVES ME" + NEW_LINE + "THE CREEPS."}, false, false, -1),
                new DialogLine(UnitGroup.GoodSide, "HumanMage", "Speak", "A SMART" + NEW_LINE + "CHOICE!", null, false, false, -1),
                new DialogLine(UnitGroup.GoodSide, "HumanMage", "Speak", "POWER CAN'T " + NEW_LINE+ "BE LEASHED YOU FOOL!" + NEW_LINE + "GET LOST!", null, false, true, -1),
            });

            dialogs.Add("ChooseCompanionsHUB1_HumanArcher", new List<DialogLine>
            {
                new DialogLine(UnitGroup.GoodSide, "HumanArcher", "Speak", "PICK ME!" + NEW_LINE + "PICK ME!", null, false, false, -1),
                new DialogLine(UnitGroup.GoodSide, "HumanArcher", "Speak", "HEY THERE CHAMP!" + NEW_LINE + "THE NAME IS ARCHER" + NEW_LINE+ "AND THAT'S ALSO" + NEW_LINE+ "WHAT I DO!",  new string[] {"YEAH!" + NEW_LINE + "IT'S GONNA BE" + NEW_LINE + "LEGEN-WAIT" + NEW_LINE + "FOR IT...","SURE!" + NEW_LINE + "BUT DROP THE ACT," + NEW_LINE + "I RUN A TIGHT SHIP!", "MMM!" + NEW_LINE + "I'LL THINK ABOUT IT"}, false, false, -1),
                new DialogLine(UnitGroup.GoodSide, "HumanArcher", "Speak", "-DARY!" + NEW_LINE + "YEAH!", null, false, false, -1),
                new DialogLine(UnitGroup.GoodSide, "HumanArcher", "Speak", "OH! AHEM..." + NEW_LINE + "SIR, YES SIR!", null, false, false, -1),
            });

            dialogs.Add("ChooseCompanionsHUB1_HumanPaladin", new List<DialogLine>
            {
                new DialogLine(UnitGroup.GoodSide, "HumanPaladin", "Speak", "I HEAR THE" + NEW_LINE + "CALLING!", null, false, false, -1),
                new DialogLine(UnitGroup.GoodSide, "HumanPaladin", "Speak", "BY THE HOLY LIGHT!" + NEW_LINE + "LET'S JOIN FORCES" + NEW_LINE+ "AND SMITHE EVIL!",  new string[] {"BLESS YOU!" + NEW_LINE + "LET'S SHARE" + NEW_LINE + "THE LIGHT WITH" + NEW_LINE + "THE WORLD!","ALRIGHT!" + NEW_LINE + "BUT I'LL DECIDE WHO" + NEW_LINE + "NEEDS SMITHING!", "NOT SURE YET!" + NEW_LINE + "LET ME THINK MY" + NEW_LINE + "OPTIONS."}, false, false, -1),
                new DialogLine(UnitGroup.GoodSide, "HumanPaladin", "Speak", "WE'LL LIGHT EM UP!" + NEW_LINE + "HAHA!", null, false, false, -1),
                new DialogLine(UnitGroup.GoodSide, "HumanPaladin", "Speak", "LEAD ON!" + NEW_LINE + "AND FOLLOW THE" + NEW_LINE + "LIGHT'S TRUE PATH!", null, false, false, -1),
            });

            dialogs.Add("ChooseCompanionsHUB1_HumanKnight", new List<DialogLine>
            {
                new DialogLine(UnitGroup.GoodSide, "HumanKnight", "Speak", "I'M A" + NEW_LINE + "SOLDIER!", null, false, false, -1),
                new DialogLine(UnitGroup.GoodSide, "HumanKnight", "Speak", "I'M A" + NEW_LINE + "SOLDIER!", new string[] { "OK! YOU'RE A" + NEW_LINE + "SOLDIER!", "ALRIGHT!" + NEW_LINE + "BUT ARE YOU A" + NEW_LINE + "SOLDIER?","NOT SURE  YET!" + NEW_LINE + "LET ME THINK MY" + NEW_LINE + "OPTIONS."}, false, false, -1),
                new DialogLine(UnitGroup.GoodSide, "HumanKnight", "Speak", "YEAH! I'M A" + NEW_LINE + "SOLDIER!", null, false, false, -1),
                new DialogLine(UnitGroup.GoodSide, "HumanKnight", "Speak", "OK..." + NEW_LINE + "I'M A" + NEW_LINE + "SOLDIER!", null, false, false, -1),
            });

            dialogs.Add("ChooseCompanionsHUB1_HumanWarrior", new List<DialogLine>
            {
                new DialogLine(UnitGroup.GoodSide, "HumanWarrior", "Speak", "I'M READY" + NEW_LINE + "FOR COMBAT!", null, false, false, -1),
                new DialogLine(UnitGroup.GoodSide, "HumanWarrior", "Speak", "I'M AN " + NEW_LINE+ "EXPERIENCED WARRIOR," + NEW_LINE+ "I CAN LEAD YOU TO" + NEW_LINE+ "VICTORY!",  new string[] {"AWESOME!" + NEW_LINE + "COME ABOARD PAL!" ,"I LIKE " + NEW_LINE + "YOUR STYLE!" + NEW_LINE + "BUT LET'S TAKE IT" + NEW_LINE + "EASY!","NOT SURE YET!" + NEW_LINE + "LET ME THINK MY" + NEW_LINE + "OPTIONS."}, false, false, -1),
                new DialogLine(UnitGroup.GoodSide, "HumanWarrior", "Speak", "IT'S SIR TO YOU!" + NEW_LINE + "...PAL!", null, false, false, -1),
                new DialogLine(UnitGroup.GoodSide, "HumanWarrior", "Speak", "WHAT WE DO IN LIFE" + NEW_LINE + "ECHOES IN ETERNITY!", null, false, false, -1),
            });

            dialogs.Add("ChooseCompanionsHUB1_HumanBarbarian", new List<DialogLine>
            {
                new DialogLine(UnitGroup.GoodSide, "HumanBarbarian", "Speak", "MY AXE" + NEW_LINE + "THIRSTS!", null, false, false, -1),
                new DialogLine(UnitGroup.GoodSide, "HumanBarbarian", "Speak", "I'M READY" + NEW_LINE + "TO PROVE MYSELF" + NEW_LINE + "IN GLORIOUS COMBAT!",  new string[] {"COME ABOARD!" + NEW_LINE + "I CAN ALWAYS USE" + NEW_LINE + "THE EXTRA MUSCLE!" ,"YEAH!" + NEW_LINE + "THERE'S GLORY" + NEW_LINE + "TO BE WON!","NOT SURE YET!" + NEW_LINE + "LET ME THINK MY" + NEW_LINE + "OPTIONS."}, false, false, -1),
                new DialogLine(UnitGroup.GoodSide, "HumanBarbarian", "Speak", "FOR HONOR" + NEW_LINE + "AND GLORY!", null, false, false, -1),
                new DialogLine(UnitGroup.GoodSide, "HumanBarbarian", "Speak", "LET ME SHOW YOU" + NEW_LINE + "HOW IT'S DONE!", null, false, false, -1),
            });

            // Each hero id maps to a two-element list: index 0 is read by GetHeroTitle and index 1
            // by GetHeroDesc. Only the three ids added here resolve.
            heroTexts.Add("HumanArcher", new List<string>
            {
                "Ranger",
                "Rangers are deadly with the bow, experts in wilderness survival and command the favor of nature to defend the outskirts of civilization."
            });

            heroTexts.Add("HumanMage", new List<string>
            {
                "Sorceress",
                "The sorceress are masters of all elemental and arcane magic, they excel at dealing massive damage in a spectacular fashion."
            });

            heroTexts.Add("HumanWarrior", new List<string>
            {
                "Warrior",
                "Warriors combine strength, leadership, and a vast knowledge of arms and armor to wreak havoc in glorious combat."
            });

        }

        /// <summary>
        /// The indexer throws KeyNotFoundException for a kind with no "ActivityDefaultByClass_"
        /// entry, not the generic Exception that GetAssetPath raises. For example, passing
        /// "HumanKnight" throws, because only six kinds are registered.
        /// </summary>
        public string GetDefaultActivityName(string kind)
        {
            return assetsPath["ActivityDefaultByClass_" + kind];
        }

        /// <summary>
        /// The "" initial value is never returned, because TryGetValue overwrites path and the
        /// method returns it only on a hit. A miss throws a plain Exception whose message does not
        /// include the key. A null key makes TryGetValue throw ArgumentNullException first.
        /// </summary>
        public string GetAssetPath(string key)
        {
            string path = "";

            if (assetsPath.TryGetValue(key, out path))
            {
                return path;
            }
            else
            {
                throw new Exception("GetAssetPath doesn't have the required key!");
            }

        }

        /// <summary>
        /// Unlike the three helpers below, this one uses the key exactly as given, so callers pass
        /// the full "ActivityModelClass..." key. Any miss surfaces as the Exception from
        /// GetAssetPath.
        /// </summary>
        public Activity GetActivityModel(string key)
        {
            string path = GetAssetPath(key);
            // Type.GetType with a bare namespace-qualified name only searches the calling assembly
            // and mscorlib. If the name is not found it returns null, and Activator.CreateInstance
            // then throws ArgumentNullException. The class also needs a public parameterless
            // constructor. For example, "ActivityModelClassMove" maps to "MoveSkill", so this
            // builds "Elrizo.Legends.Model.Game.Units.Activities.MoveSkill".
            return (Activity) Activator.CreateInstance(Type.GetType("Elrizo.Legends.Model.Game.Units.Activities." + path));
        }

        /// <summary>
        /// The key is an activity class name such as "EnrageSkill". Adding "Interface" gives
        /// "EnrageSkillInterface", which resolves to "MoveAndSkillInterface" and is created from
        /// the ActivityInterfaces namespace. The same Type.GetType and constructor requirements as
        /// in GetActivityModel apply.
        /// </summary>
        public ActivityInterface GetInterfaceInstance(string key)
        {
            string path = GetAssetPath(key + "Interface");
            return (ActivityInterface)Activator.CreateInstance(Type.GetType("Elrizo.Legends.Model.Game.Units.ActivityInterfaces." + path));
        }

        /// <summary>
        /// For example, "HeavyStrikeSkill" becomes "HeavyStrikeSkillController", which resolves to
        /// "MoveAndSkillController". The instance is created as
        /// Elrizo.Legends.Controller.Game.Activities.MoveAndSkillController and cast to
        /// ActivityController, so a resolved class that does not derive from it throws
        /// InvalidCastException.
        /// </summary>
        public ActivityController GetControllerInstance(string key)
        {
            string path = GetAssetPath(key + "Controller");
            return (ActivityController)Activator.CreateInstance(Type.GetType("Elrizo.Legends.Controller.Game.Activities." + path));
        }

        /// <summary>
        /// This mirrors GetControllerInstance, but adds "ControllerAI" and uses the same namespace.
        /// For example, "WhirlAxeSkill" resolves to "MoveAndAttackControllerAI".
        /// </summary>
        public ActivityController GetControllerInstanceAI(string key)
        {
            string path = GetAssetPath(key + "ControllerAI");
            return (ActivityController)Activator.CreateInstance(Type.GetType("Elrizo.Legends.Controller.Game.Activities." + path));
        }

        /// <summary>
        /// The stats cache is filled only while it is empty and the array is not null, keyed by
        /// each element's "Class" field. After that step, any non-empty cache makes the call throw.
        /// It returns normally only when the cache is still empty and the input is null or has zero
        /// length. Reset empties the cache again.
        /// </summary>
        public void ReadStatsFromGSheet(Unit unit, JSONData[] jsonDatas)
        {
            if (statsPerUnitClass.Count == 0 && jsonDatas != null)
            {
                for (int i = 0; i < jsonDatas.Length; i++)
                {
                    // A repeated "Class" value makes Add throw ArgumentException, and the entries
                    // added before it stay in the cache. Later calls then skip filling because the
                    // count is no longer zero.
                    statsPerUnitClass.Add(jsonDatas[i]["Class"].ToString(), jsonDatas[i]);
                }
            }

            if (statsPerUnitClass.Count > 0)
            {
                throw new Exception("Not Used Anymore");
            }
        }

        /// <summary>
        /// This sprite path is hardcoded here instead of being registered in assetsPath, so
        /// GetAssetPath cannot resolve it.
        /// </summary>
        public Sprite GetDefaultConfirmButtonMoveIcon()
        {
            return ResourcesWrapper.Load<Sprite>("Prefabs/HUD/ConfirmButtons/Icons/default_action_move");
        }

        public Sprite GetDefaultConfirmButtonAttackIcon()
        {
            return ResourcesWrapper.Load<Sprite>("Prefabs/HUD/ConfirmButtons/Icons/default_action_meleeAttack");
        }

        /// <summary>
        /// The prefab is loaded from the "templates" asset bundle, using the encounter name as the
        /// asset name.
        /// </summary>
        public GameObject GetEncounterTemplatePrefab(string encounterName)
        {
            return AssetBundleManager.LoadAsset<GameObject>("templates", encounterName);
        }

        /// <summary>
        /// This field is declared after the constructor but initialized before the constructor body
        /// runs, so the dialogs.Add calls there work.
        /// </summary>
        Dictionary<string, List<DialogLine>> dialogs = new Dictionary<string, List<DialogLine>>();
        public List<DialogLine> GetDialog(string key)
        {
            List<DialogLine> lines;
            // On a miss, TryGetValue sets lines to null, so the null check below covers unknown
            // keys. A null key throws ArgumentNullException instead of falling back.
            dialogs.TryGetValue(key, out lines);
            
            if (lines == null)
            {
                return dialogs["NoDialogDefined"];
            }
            
            return lines;
        }

        
        Dictionary<string, List<string>> heroTexts = new Dictionary<string, List<string>>();
        /// <summary>
        /// The indexer throws KeyNotFoundException for any id other than the three registered in
        /// the constructor. For example, "HumanArcher" returns "Ranger".
        /// </summary>
        public string GetHeroTitle(string unitId)
        {
            return heroTexts[unitId][0];
        }

        /// <summary>
        /// Index 1 holds the description string, so this relies on every heroTexts entry having
        /// exactly the title and then the description, as the constructor adds them.
        /// </summary>
        public string GetHeroDesc(string unitId)
        {
            return heroTexts[unitId][1];
        }
    }
}
