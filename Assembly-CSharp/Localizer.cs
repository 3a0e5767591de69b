/*
 * Turns game data into player-facing text. It uses German wording when Application.systemLanguage
 * reports German and English for every other system language. Every member is static and reads the
 * system language on each call, so nothing is cached and a language change shows on the next call.
 * The shop part builds weapon names and stat blocks from Weapon fields, and item names from
 * GenericItems values. The quest part builds titles and dialogue lines, many of them picked at
 * random with UnityEngine.Random.Range. Some methods build on others: seq_myItem and the item
 * quest titles call GetItemName, and Quest_GenerateText_FindItem calls seq_myItem, so changing one
 * item name changes all of these texts.
 */
using System;
using UnityEngine;

/// <summary>
/// Holds no instance state; all text comes from static members, so callers never need an instance.
/// </summary>
public class Localizer
{
    public const bool	LOCALIZATION_ENABLED	= true;

    public Localizer() { }

    // SHOP STUFF ////////////////////////////////////////////////////////////////////////////////////////////////////
    // weapons
    public static string GetWeaponName(Weapons wType, WeaponConditions wContidion)
    {
        // German gets its own lookup tables. Any other language takes the English branch at the
        // end, which builds the name straight from the two enum names.
        if (Application.systemLanguage == SystemLanguage.German)
        {
            // Both parts start empty, but every branch of the two chains below assigns them, so
            // neither stays empty in the German result.
            string typeName = string.Empty;
            string conditionName = string.Empty;

            // Maps each weapon type to a German noun. Any Weapons value not listed here shows as
            // the generic word for weapon rather than its enum name.
            if (wType == Weapons.Assault_Rifle)
                typeName = "Sturmgewehr";
            else if (wType == Weapons.Baseball_Bat)
                typeName = "Baseballschläger";
            else if (wType == Weapons.Batton)
                typeName = "Knüppel";
            else if (wType == Weapons.Cleaver)
                typeName = "Hackmesser";
            else if (wType == Weapons.Club)
                typeName = "Totschläger";
            else if (wType == Weapons.Crowbar)
                typeName = "Brecheisen";
            else if (wType == Weapons.Fire_Axe)
                typeName = "Feueraxt";
            else if (wType == Weapons.Flipknife)
                typeName = "Klappmesser";
            else if (wType == Weapons.Hammer)
                typeName = "Hammer";
            else if (wType == Weapons.Handgun)
                typeName = "Pistole";
            else if (wType == Weapons.Hatchet)
                typeName = "Beil";
            else if (wType == Weapons.Katana)
                typeName = "Katana";
            else if (wType == Weapons.Knife)
                typeName = "Messer";
            else if (wType == Weapons.Machete)
                typeName = "Machete";
            else if (wType == Weapons.Maul)
                typeName = "Schlegel";
            else if (wType == Weapons.MP)
                typeName = "Maschinenpistole";
            else if (wType == Weapons.Pick)
                typeName = "Pickel";
            else if (wType == Weapons.Pipe_Wrench)
                typeName = "Rohrzange";
            else if (wType == Weapons.Pitchfork)
                typeName = "Mistgabel";
            else if (wType == Weapons.Police_Batton)
                typeName = "Polizeiknüppel";
            else if (wType == Weapons.Revolver)
                typeName = "Revolver";
            else if (wType == Weapons.Shotgun)
                typeName = "Schrotflinte";
            else if (wType == Weapons.Two_Barrel)
                typeName = "Doppelflinte";
            else if (wType == Weapons.Wrench)
                typeName = "Schraubenschlüssel";
            else
                typeName = "Waffe";

            // Condition words are lower case because they follow the dash after the noun. Any
            // WeaponConditions value not listed gets the word for unknown.
            if (wContidion == WeaponConditions.Unfeasible)
                conditionName = "unbrauchbar";
            else if (wContidion == WeaponConditions.Bad)
                conditionName = "schlecht";
            else if (wContidion == WeaponConditions.Scruffy)
                conditionName = "lumpig";
            else if (wContidion == WeaponConditions.Used)
                conditionName = "abgenutzt";
            else if (wContidion == WeaponConditions.Dirty)
                conditionName = "dreckig";
            else if (wContidion == WeaponConditions.Good)
                conditionName = "gut";
            else if (wContidion == WeaponConditions.Awesome)
                conditionName = "toll";
            else if (wContidion == WeaponConditions.Excellent)
                conditionName = "exzellent";
            else if (wContidion == WeaponConditions.Perfect)
                conditionName = "perfekt";
            else if (wContidion == WeaponConditions.Brutal)
                conditionName = "brutal";
            else
                conditionName = "unbekannt";

            // German result is noun, dash, condition: Fire_Axe with Good gives "Feueraxt - gut".
            // The English branch below puts the condition first and replaces underscores only in
            // the type name, so Good with Fire_Axe gives "Good Fire Axe", while the condition enum
            // name is printed as it stands.
            return string.Format("{0} - {1}", typeName, conditionName);
        }
        else
            return string.Format("{0} {1}", wContidion, wType.ToString().Replace('_', ' '));
    }

    /// <summary>
    /// Builds the multi-line stat text for weapon w as if it had upgrade level upgrLvl. The caller
    /// supplies the level, so the same weapon can be shown at any level. Each level adds 10 percent
    /// of maxDamage to the damage line, 2 points to the knock-out chance and 1 point to the
    /// critical chance. minDamage, minLevel and the base values are printed unchanged.
    /// </summary>
    public static string GetWeaponDescription(Weapon w, int upgrLvl)
    {
        // Both language branches share the same layout and formulas and differ only in their
        // labels, so a change to a formula has to be made in both.
        if (Application.systemLanguage == SystemLanguage.German)
        {
            // Level 0 prints the base values with no bonus part; any other level value takes the
            // bonus branch.
            if (upgrLvl == 0)
                return "Schaden: " + w.minDamage.ToString() + "-" + w.maxDamage + "\n" +
                       "Betäubung: " + w.chance_KnockOut + "%" + "\n" +
                       "Kritisch: " + w.chance_Critical + "%" + "\n" +
                       "Benötigter Level: " + w.minLevel.ToString();
            else
                return "Schaden: " + w.minDamage.ToString() + "-" + w.maxDamage + " +" + (w.maxDamage * (upgrLvl*0.1f)).ToString() + "\n" +
                       "Betäubung: " + w.chance_KnockOut + " +" + (upgrLvl*2) + " %" + "\n" +
                       "Kritisch: " + w.chance_Critical + " +" + upgrLvl + " %" + "\n" +
                       "Benötigter Level: " + w.minLevel.ToString();
        }
        else
        {
            // Example with maxDamage 20 and upgrLvl 3: the damage line shows the range followed by
            // about +6 (20 times 0.3 in float), the knock-out line adds +6 % and the critical line
            // +3 %. The English text shows chance_KnockOut under the label Block, where the German
            // text uses the word for stun.
            if (upgrLvl == 0)
                return "Damage: " + w.minDamage.ToString() + "-" + w.maxDamage + "\n" +
                       "Block: " + w.chance_KnockOut + "%" + "\n" +
                       "Critical: " + w.chance_Critical + "%" + "\n" +
                       "Required Level: " + w.minLevel.ToString();
            else
                return "Damage: " + w.minDamage.ToString() + "-" + w.maxDamage + " +" + (w.maxDamage * (upgrLvl*0.1f)).ToString() + "\n" +
                       "Block: " + w.chance_KnockOut + " +" + (upgrLvl*2) + " %" + "\n" +
                       "Critical: " + w.chance_Critical + " +" + upgrLvl + " %" + "\n" +
                       "Required Level: " + w.minLevel.ToString();
        }
    }

    /// <summary>
    /// Builds the shop preview for upgrading w by one level: the stats at its current upgradeLevel,
    /// plus in brackets what the next level adds. The step per level is fixed at 10 percent of
    /// maxDamage, 2 knock-out points and 1 critical point. This is the same linear rule
    /// GetWeaponDescription uses, so the bracketed figures match the bonus that text shows one
    /// level higher.
    /// </summary>
    public static string GetWeaponUpgradeDescription(Weapon w)
    {
        if (Application.systemLanguage == SystemLanguage.German)
        {
            // Reads the level from the weapon itself rather than taking it as an argument, so the
            // text follows whatever level w holds at call time.
            int currentUpgrLvl = w.upgradeLevel;
            // When the current level is 0, nextUpgrLvl is 1, so the bracketed preview in that
            // branch equals exactly one step.
            int nextUpgrLvl = w.upgradeLevel + 1;

            // Level 0 shows only the base values with the preview in brackets; higher levels also
            // show the bonus already earned. Example with maxDamage 20 at level 2: damage shows
            // about +4 earned and (+ 2) next, knock-out +4% with (+ 2 %), critical +2% with (+ 1
            // %).
            if (currentUpgrLvl == 0)
                return "Schaden: " + w.minDamage.ToString() + "-" + w.maxDamage + "   (+ " + (w.maxDamage * (nextUpgrLvl*0.1f)).ToString() + ")" + "\n" +
                       "Betäubung: " + w.chance_KnockOut + "%" + "   (+ " + (nextUpgrLvl*2) + " %)" + "\n" +
                       "Kritisch: " + w.chance_Critical + "%" + "   (+ " + nextUpgrLvl + " %)" + "\n" +
                       "Benötigter Level: " + w.minLevel.ToString();
            else
                return "Schaden: " + w.minDamage.ToString() + "-" + w.maxDamage + " +" + (w.maxDamage * (currentUpgrLvl*0.1f)).ToString() + "   (+ " + (w.maxDamage * 0.1f).ToString() + ")" + "\n" +
                       "Betäubung: " + w.chance_KnockOut + " +" + (currentUpgrLvl*2) + "%" + "   (+ " + (2) + " %)" + "\n" +
                       "Kritisch: " + w.chance_Critical + " +" + currentUpgrLvl + "%" + "   (+ " + (1) + " %)" + "\n" +
                       "Benötigter Level: " + w.minLevel.ToString();
        }
        else
        {
            // Same derivation as the German branch above, with English labels; both branches must
            // change together to keep the numbers in step.
            int currentUpgrLvl = w.upgradeLevel;
            int nextUpgrLvl = w.upgradeLevel + 1;

            // As in the German text, chance_KnockOut appears here under the label Block.
            if (currentUpgrLvl == 0)
                return "Damage: " + w.minDamage.ToString() + "-" + w.maxDamage + "   (+ " + (w.maxDamage * (nextUpgrLvl*0.1f)).ToString() + ")" + "\n" +
                    "Block: " + w.chance_KnockOut + "%" + "   (+ " + (nextUpgrLvl*2) + " %)" + "\n" +
                    "Critical: " + w.chance_Critical + "%" + "   (+ " + nextUpgrLvl + " %)" + "\n" +
                    "Required Level: " + w.minLevel.ToString();
            else
                return "Damage: " + w.minDamage.ToString() + "-" + w.maxDamage + " +" + (w.maxDamage * (currentUpgrLvl*0.1f)).ToString() + "   (+ " + (w.maxDamage * 0.1f).ToString() + ")" + "\n" +
                    "Block: " + w.chance_KnockOut + " +" + (currentUpgrLvl*2) + "%" + "   (+ " + (2) + " %)" + "\n" +
                    "Critical: " + w.chance_Critical + " +" + currentUpgrLvl + "%" + "   (+ " + (1) + " %)" + "\n" +
                    "Required Level: " + w.minLevel.ToString();
        }
    }


    // items
    public static string GetItemName(GenericItems type)
    {
        // Only German has translations. Every other language, and any German item without an
        // entry, falls back to the enum name with underscores turned into spaces, so Good_Medikit
        // becomes "Good Medikit".
        if (Application.systemLanguage == SystemLanguage.German)
        {
            // Each match returns at once, and no value is tested twice, so the order of the checks
            // does not change the result.
            if (type == GenericItems.Bandage)
                return "Bandagen";
            else if (type == GenericItems.Battery)
                return "Batterie";
            else if (type == GenericItems.Blood_Preservation)
                return "Blutkonserve";
            else if (type == GenericItems.Cable)
                return "Kabel";
            else if (type == GenericItems.Canned_Food)
                return "Dosengericht";
            else if (type == GenericItems.Cell_Phone)
                return "Handy";
            else if (type == GenericItems.Compass)
                return "Kompass";
            else if (type == GenericItems.Flashlight)
                return "Taschenlampe";
            else if (type == GenericItems.Goggles)
                return "Fernglas";
            else if (type == GenericItems.Good_Medikit)
                return "Guter Verbandskasten";
            else if (type == GenericItems.Key)
                return "Schlüssel";
            else if (type == GenericItems.Large_Battery)
                return "Große Batterie";
            else if (type == GenericItems.Lemonade)
                return "Limo";
            else if (type == GenericItems.Letter)
                return "Brief";
            else if (type == GenericItems.Liquor)
                return "Schnaps";
            else if (type == GenericItems.Map)
                return "Karte";
            else if (type == GenericItems.Medicine)
                return "Medizin";
            else if (type == GenericItems.Normal_Medikit)
                return "Verbandskasten";
            else if (type == GenericItems.Picklock)
                return "Dietrich";
            else if (type == GenericItems.Pills)
                return "Pillen";
            else if (type == GenericItems.Pistol_Ammo)
                return "Pistolenmunition";
            else if (type == GenericItems.Pocket_Knife)
                return "Taschenmesser";
            else if (type == GenericItems.Pocket_Lighter)
                return "Feuerzeug";
            else if (type == GenericItems.Radio)
                return "Funkgerät";
            else if (type == GenericItems.Rifle_Ammo)
                return "Gewehrmunition";
            else if (type == GenericItems.Screwdriver)
                return "Schraubendreher";
            else if (type == GenericItems.Shotgun_Shells)
                return "Schrotflintenmunition";
            else if (type == GenericItems.Sticky_Tape)
                return "Klebeband";
            else if (type == GenericItems.Syringe)
                return "Spritze";
            else if (type == GenericItems.Thermos_Bottle)
                return "Thermosflasche";
            else if (type == GenericItems.Tinned_Fish)
                return "Dosenfisch";
            else if (type == GenericItems.Toolbox)
                return "Werkzeugkasten";
            else if (type == GenericItems.Water_Bottle)
                return "Wasser";
            else
                return type.ToString().Replace('_', ' ');
        }
        else
            return type.ToString().Replace('_', ' ');
    }

    /// <summary>
    /// Puts a possessive in front of an item name for quest sentences where the item is the object
    /// of the verb. German needs the accusative form that fits the noun's gender and number, so the
    /// items are split into three groups; English always uses my. The noun comes from GetItemName,
    /// so these groups have to match the German names it returns.
    /// </summary>
    public static string seq_myItem(GenericItems type)
    {
        // Any non-German language takes the English branch at the bottom, which only prefixes "my
        // ".
        if (Application.systemLanguage == SystemLanguage.German)
        {
            // Feminine and plural nouns take meine, so Bandage gives "meine Bandagen". The second
            // group, neuter nouns such as Cable, takes mein. Every other value, including items
            // missing from both lists, takes the masculine accusative meinen, as in "meinen
            // Schlüssel".
            if (	type == GenericItems.Bandage			||
                    type == GenericItems.Battery			||
                    type == GenericItems.Blood_Preservation	||
                    type == GenericItems.Flashlight			||
                    type == GenericItems.Large_Battery		||
                    type == GenericItems.Lemonade			||
                    type == GenericItems.Map				||
                    type == GenericItems.Medicine			||
                    type == GenericItems.Pills				||
                    type == GenericItems.Pistol_Ammo		||
                    type == GenericItems.Rifle_Ammo			||
                    type == GenericItems.Shotgun_Shells		||
                    type == GenericItems.Syringe			||
                    type == GenericItems.Thermos_Bottle)
                return "meine " + GetItemName(type);
            else if (	type == GenericItems.Cable				||
                         type == GenericItems.Canned_Food		||
                         type == GenericItems.Cell_Phone			||
                         type == GenericItems.Goggles			||
                         type == GenericItems.Pocket_Knife		||
                         type == GenericItems.Pocket_Lighter		||
                         type == GenericItems.Radio				||
                         type == GenericItems.Sticky_Tape		||
                         type == GenericItems.Water_Bottle)
                return "mein " + GetItemName(type);
            else
                return "meinen " + GetItemName(type);
        }
        else
            return "my " + GetItemName(type);
    }


    // GUI TEXT ///////////////////////////////////////////////////////////////////////////////////////////////////////
    public static string label_gamesavailable
    { get { return (Application.systemLanguage == SystemLanguage.German ? "Spiele verfügbar: {0}" : "{0} games available"); } }
    /// <summary>
    /// Like the label above, each GUI property below re-reads the system language on every get and
    /// returns one of two fixed strings. The games-available label carries a {0} placeholder for
    /// string.Format; these labels have none and can be shown as they are.
    /// </summary>
    public static string label_connected
    { get { return (Application.systemLanguage == SystemLanguage.German ? "verbunden" : "connected"); } }
    /// <summary>
    /// Connection-lost, price, available, reward and destination texts are upper case in both
    /// languages, while connected and the level-up label are not.
    /// </summary>
    public static string label_connectionlost
    { get { return (Application.systemLanguage == SystemLanguage.German ? "VERBINDUNG UNTERBROCHEN" : "CONNECTION LOST"); } }
    public static string label_price
    { get { return (Application.systemLanguage == SystemLanguage.German ? "PREIS" : "PRICE"); } }
    public static string label_available
    { get { return (Application.systemLanguage == SystemLanguage.German ? "VERFÜGBAR" : "AVAILABLE"); } }
    public static string label_nextlevel
    { get { return (Application.systemLanguage == SystemLanguage.German ? "Aufstieg" : "Level Up"); } }
    public static string label_reward
    { get { return (Application.systemLanguage == SystemLanguage.German ? "BELOHNUNG" : "REWARD"); } }
    public static string label_destination
	{ get { return (Application.systemLanguage == SystemLanguage.German ? "ZIELORT" : "DESTINATION"); } }

    /// <summary>
    /// Button captions; as with the labels, nothing is cached, so a caption read once and stored
    /// keeps the language of that moment.
    /// </summary>
    public static string btn_equip
    { get { return (Application.systemLanguage == SystemLanguage.German ? "AUSRÜSTEN" : "EQUIP"); } }
    public static string btn_use
    { get { return (Application.systemLanguage == SystemLanguage.German ? "BENUTZEN" : "USE"); } }

    /// <summary>
    /// Dialogue choices shown to the player. These are fixed; the NPC lines below are the ones
    /// picked at random.
    /// </summary>
    public static string btn_dialog_goodbye
    { get { return Application.systemLanguage == SystemLanguage.German ? "Auf wiedersehen." : "Good bye."; } }
    public static string btn_dialog_request
    { get { return Application.systemLanguage == SystemLanguage.German ? "Kann ich helfen?" : "Can I help?"; } }
    public static string btn_dialog_acceptquest
    { get { return Application.systemLanguage == SystemLanguage.German ? "Ok, ich mach's." : "Ok, I'll do it."; } }
    public static string btn_dialog_declinequest
    { get { return Application.systemLanguage == SystemLanguage.German ? "Nein, danke." : "No, thanks."; } }


    /// <summary>
    /// Quest status messages; like the other properties they contain no placeholders.
    /// </summary>
    public static string msg_newquest
    { get { return Application.systemLanguage == SystemLanguage.German ? "Du hast einen neuen Auftrag." : "You have a new mission."; } }
    public static string msg_questsolved
    { get { return Application.systemLanguage == SystemLanguage.German ? "Hol deine Belohnung!" : "Get your reward!"; } }
    public static string msg_questcompleted
    { get { return Application.systemLanguage == SystemLanguage.German ? "Quest abgeschlossen." : "Quest completed."; } }


    // QUESTS /////////////////////////////////////////////////////////////////////////////////////////////////////////
    public static string Quest_GenerateSolvedQuestHello(string playerName)
    {
        // Each language branch makes its own draw, so exactly one random number is taken per call.
        if (Application.systemLanguage == SystemLanguage.German)
        {
            // Random.Range with int bounds excludes the upper bound, so helloChance is 0 to 3 and
            // each of the four greetings comes up a quarter of the time.
            int helloChance = UnityEngine.Random.Range(0, 4);

            // The last greeting sits in the else, so it covers 3. playerName fills {0} as given;
            // string.Format writes a null argument as empty text.
            if (helloChance == 0)
                return string.Format("Hi {0}, freut mich, dich zu sehen.", playerName);
            else if (helloChance == 1)
                return string.Format("Hey {0}, schön, dass du hier bist.", playerName);
            else if (helloChance == 2)
                return string.Format("Hey {0}, immer schön, wenn du da bist.", playerName);
            else
                return string.Format("Hallo {0}, es ist mir immer wieder eine Ehre.", playerName);
        }
        else
        {
            int helloChance = UnityEngine.Random.Range(0, 4);

            if (helloChance == 0)
                return string.Format("Hi {0}, nice to see you.", playerName);
            else if (helloChance == 1)
                return string.Format("Hey {0}, I'm glad you're here.", playerName);
            else if (helloChance == 2)
                return string.Format("Hey {0}, always great when you're around.", playerName);
            else
                return string.Format("Hello {0}, it's always an honor.", playerName);
        }
    }

    /// <summary>
    /// Works like Quest_GenerateSolvedQuestHello, with one draw from 0 to 3 and four equally likely
    /// lines, but these lines ask about progress instead of welcoming.
    /// </summary>
    public static string Quest_GenerateOpenQuestHello(string playerName)
    {
        if (Application.systemLanguage == SystemLanguage.German)
        {
            int helloChance = UnityEngine.Random.Range(0, 4);

            if (helloChance == 0)
                return string.Format("Hi {0}, was gibt's neues?", playerName);
            else if (helloChance == 1)
                return string.Format("Hey {0}, schon wieder zurück?", playerName);
            else if (helloChance == 2)
                return string.Format("Hey {0}, hast du was erreicht?", playerName);
            else
                return string.Format("Hallo {0}. Hast du nichts zu tun?", playerName);
        }
        else
        {
            int helloChance = UnityEngine.Random.Range(0, 4);

            if (helloChance == 0)
                return string.Format("Hi {0}, what's news?", playerName);
            else if (helloChance == 1)
                return string.Format("Hey {0}, back again?", playerName);
            else if (helloChance == 2)
                return string.Format("Hey {0}. Did you achieve anything??", playerName);
            else
                return string.Format("Hello {0}. Don't you have something to do?", playerName);
        }
    }

    /// <summary>
    /// Builds the NPC's thank-you after the player accepts, with the destination address in single
    /// quotes. Both values are passed to every format, but three of the four variants use only {1}.
    /// string.Format simply leaves out an argument whose placeholder is absent, so the player's
    /// name appears only when thanksChance is 1.
    /// </summary>
    public static string Quest_GenerateAcceptAnswer(string playerName, string address)
    {
        if (Application.systemLanguage == SystemLanguage.German)
        {
            // Bound 4 is exclusive, giving 0 to 3, one value per line.
            int thanksChance = UnityEngine.Random.Range(0, 4);

            if (thanksChance == 0)
                return string.Format("Danke, du bist ein Held. Du musst nach '{1}' auf deiner Karte.", playerName, address);
            else if (thanksChance == 1)
                return string.Format("Vielen Dank, {0}. Da musst du hin: '{1}'", playerName, address);
            else if (thanksChance == 2)
                return string.Format("Du bist klasse. Am besten versuchst du es in '{1}'.", playerName, address);
            else
                return string.Format("Großartig. Dann geh nach '{1}' auf deiner Karte.", playerName, address);
        }
        else
        {
            int thanksChance = UnityEngine.Random.Range(0, 4);

            if (thanksChance == 0)
                return string.Format("Thanks, you are my hero. You have to go to '{1}' on your map.", playerName, address);
            else if (thanksChance == 1)
                return string.Format("Thank you very much, {0}. There you have to go: '{1}'", playerName, address);
            else if (thanksChance == 2)
                return string.Format("You are awesome. You should try it in '{1}'", playerName, address);
            else
                return string.Format("Great. Then go to '{1}' on your map.", playerName, address);
        }
    }

    /// <summary>
    /// Returns a reply to a declined quest. The German branch draws 0 to 4 and has five lines, each
    /// with a one-in-five chance. The English branch draws 0 to 3 and has four lines, each one in
    /// four, so the two languages do not offer the same set of replies.
    /// </summary>
    public static string Quest_GenerateDeclineAnswer()
    {
        if (Application.systemLanguage == SystemLanguage.German)
        {
            // Upper bound 5 is exclusive, giving answerChance 0 to 4; the else covers 4.
            int answerChance = UnityEngine.Random.Range(0, 5);

            if (answerChance == 0)
                return "Das ist sehr schade.";
            else if (answerChance == 1)
                return "Wenn du nicht willst, ich kann dich nicht zwingen.";
            else if (answerChance == 2)
                return "Vielleicht ja ein anderes mal.";
            else if (answerChance == 3)
                return "Du bist ein Feigling!";
            else
                return "Naja, ein Versuch war's wert.";
        }
        else
        {
            // Bound 4 gives 0 to 3 here, and the else covers 3.
            int answerChance = UnityEngine.Random.Range(0, 4);

			if (answerChance == 0)
				return "That's a pity, really.";
			else if (answerChance == 1)
				return "If you don't want to... I can't force you.";
			else if (answerChance == 2)
				return "Maybe another time.";
			else
				return "Well, it was worth a try.";
        }
    }

    /// <summary>
    /// Builds an NPC's self-introduction with npcName as {0} and playerName as {1}. Variants 0 and
    /// 1 mention only the NPC, variant 2 names both, and the last one greets the player by name.
    /// Whether the player's name appears therefore depends on the draw.
    /// </summary>
    public static string Quest_GenerateFirstHello(string npcName, string playerName)
    {
        if (Application.systemLanguage == SystemLanguage.German)
        {
            // Every branch of the chain below assigns message before it is returned, so it is
            // always set.
            string message;
            // One draw from 0 to 3 picks among four lines with equal chance.
            int randChance = UnityEngine.Random.Range(0, 4);

            if (randChance == 0)
                message = string.Format("Hi, ich bin {0}.", npcName, playerName);
            else if (randChance == 1)
                message = string.Format("Hey, mein Name ist {0}.", npcName, playerName);
            else if (randChance == 2)
                message = string.Format("Hey, ich bin {0}. Dein Name ist {1}, richtig?", npcName, playerName);
            else
                message = string.Format("Hello {1}, bitte nenn mich einfach {0}.", npcName, playerName);

            return message;
        }
        else
        {
            // Same draw and variant order as the German branch, so the same randChance gives
            // matching lines in both languages.
            string message;
            int randChance = UnityEngine.Random.Range(0, 4);

            if (randChance == 0)
                message = string.Format("Hi, I am {0}.", npcName, playerName);
            else if (randChance == 1)
                message = string.Format("Hey, my name is {0}.", npcName, playerName);
            else if (randChance == 2)
                message = string.Format("Hey, I am {0}. You're name is {1}, right?", npcName, playerName);
            else
                message = string.Format("Hello {1}, please call me {0}.", npcName, playerName);

            return message;
        }
    }

    /// <summary>
    /// Greeting for an NPC the player has met before; one draw from 0 to 3 picks one of four lines,
    /// each with the player's name as {0}.
    /// </summary>
    public static string	Quest_GenerateKnownHello(string playerName)
    {
        if (Application.systemLanguage == SystemLanguage.German)
        {
            int smalltalkChance = UnityEngine.Random.Range(0, 4);

            if (smalltalkChance == 0)
                return string.Format("Hi {0}, schön dich zu sehen.", playerName);
            else if (smalltalkChance == 1)
                return string.Format("Hey {0}, alles klar soweit?.", playerName);
            else if (smalltalkChance == 2)
                return string.Format("Hey {0}, wie läuft's?", playerName);
            else
                return string.Format("Hallo {0}.", playerName);
        }
        else
        {
            int smalltalkChance = UnityEngine.Random.Range(0, 4);

            if (smalltalkChance == 0)
                return string.Format("Hi {0}.", playerName);
            else if (smalltalkChance == 1)
                return string.Format("Hey {0}.", playerName);
            else if (smalltalkChance == 2)
                return string.Format("Hey {0}. How is it going?", playerName);
            else
                return string.Format("Hello {0}. How are you doing?", playerName);
        }
    }

    /// <summary>
    /// Composes small talk from two independent draws: an opening line, then a second sentence
    /// appended to it. That gives 16 combinations per language. Each appended part starts with a
    /// space, so the sentences join without the caller adding separators.
    /// </summary>
    public static string	Quest_GenerateSmalltalk()
    {
        if (Application.systemLanguage == SystemLanguage.German)
        {
            string answer;
            int smalltalkChance = UnityEngine.Random.Range(0, 4);

            if (smalltalkChance == 0)
                answer = "Schon ein riesen Haufen Mist, in dem wir hier sitzen, nicht wahr?";
            else if (smalltalkChance == 1)
                answer = "Wäre ich doch nur zu Hause geblieben.";
            else if (smalltalkChance == 2)
                answer = "Ich hoffe, das alles ist bald vorbei.";
            else
                answer = "Da draußen ist ja die Hölle los.";

            // Reuses the variable for a fresh draw, so the second sentence does not depend on the
            // first.
            smalltalkChance = UnityEngine.Random.Range(0, 4);

            if (smalltalkChance == 0)
                answer += " Ich hab viel zu viel Angst da raus zu gehen.";
            else if (smalltalkChance == 1)
                answer += " Aber was soll's, hier drinnen bin ich erstmal sicher.";
            else if (smalltalkChance == 2)
                answer += " Manche sagen ja, das ist das Ende.";
            else
                answer += " Man sollte in diesen Tagen gut bewaffnet sein.";

            return answer;
        }
        else
        {
            string answer;
            int smalltalkChance = UnityEngine.Random.Range(0, 4);

            if (smalltalkChance == 0)
                answer = "It's a big pile of crap we're sitting in, isn't it?";
            else if (smalltalkChance == 1)
                answer = "I wish I'd stayed home.";
            else if (smalltalkChance == 2)
                answer = "I hope this will all be over soon.";
            else
                answer = "Hell's breaking loose out there.";

            // English uses the same two draws with the same bounds, again 16 combinations.
            smalltalkChance = UnityEngine.Random.Range(0, 4);

            if (smalltalkChance == 0)
                answer += " I'm too scared to go out there.";
            else if (smalltalkChance == 1)
                answer += " But what the hell, I'm safe in here for now.";
            else if (smalltalkChance == 2)
                answer += " Some say, it's all over.";
            else
                answer += " You should be well armed these days.";

            return answer;
        }
    }

    /// <summary>
    /// Reward line for a finished quest. The draw yields 0 to 3 but there are three lines: 0 and 1
    /// pick the first two, and both 2 and 3 fall to the else. The last line therefore comes up half
    /// the time and the others a quarter each.
    /// </summary>
    public static string Quest_GenerateText_Completed()
    {
        if (Application.systemLanguage == SystemLanguage.German)
        {
            int textChance = UnityEngine.Random.Range(0, 4);
            if (textChance == 0)
                return "Gute Arbeit! Hier ist deine Belohnung.";
            else if (textChance == 1)
                return "Du bist mein Held! Hier, das hast du dir verdient.";
            else
                return "Gut gemacht. Du hast dir deine Belohnung wirklich verdient.";
        }
        else
        {
            // English uses the same bound and the same three-way split.
            int textChance = UnityEngine.Random.Range(0, 4);
            if (textChance == 0)
                return "Good work! Here's your reward.";
            else if (textChance == 1)
                return "You're my hero! Here's your reward.";
            else
                return "Well done. You really deserve your reward.";
        }
    }

    /// <summary>
    /// Quest title from the owner's name and the item name; reading name on a null owner throws a
    /// NullReferenceException. German puts the verb after the noun; English puts "Find my" before
    /// it.
    /// </summary>
    public static string	Quest_GenerateTitle_FindItem(NpcScript owner, GenericItems item)
    {
        if (Application.systemLanguage == SystemLanguage.German)
            return owner.name + ": " + GetItemName(item) + " finden";
        else
            return owner.name + ": Find my " + GetItemName(item);
    }

    /// <summary>
    /// Quest text for finding an item. The possessive phrase comes from seq_myItem, which does its
    /// own language check, so it can be computed before the branch here.
    /// </summary>
    public static string	Quest_GenerateText_FindItem(GenericItems item)
    {
        string	itemName = seq_myItem(item);

        if (Application.systemLanguage == SystemLanguage.German)
        {
            int textChance = UnityEngine.Random.Range(0, 4);
            // Same split as the other quest texts: 0 and 1 pick their own lines, and 2 and 3 share
            // the last. Some lines use {0} twice, so the phrase appears twice; for Key in German
            // that is "meinen Schlüssel" in both places.
            if (textChance == 0)
                return string.Format("Als ich geflohen bin, habe ich {0} vergessen. Es ist wirklich wichtig. Gehst du für mich auf die Suche?", itemName);
            else if (textChance == 1)
                return string.Format("In der ganzen Eile habe ich {0} vergessen mitzunehmen. Wärst du so nett und gehst für mich zurück und holst {0}?", itemName);
            else
                return string.Format("Ich habe {0} zu Hause vergessen. Ich kann nicht wieder zurück. Würdest du das für eine kleine Belohnung übernehmen?", itemName);
        }
        else
        {
            int textChance = UnityEngine.Random.Range(0, 4);
            if (textChance == 0)
                return string.Format("When I escaped, I forgot {0}. I really need it. Could you go and get {0}, please?", itemName);
            else if (textChance == 1)
                return string.Format("In all the hurry, I lost {0}. Would you be so kind as to get it for me?", itemName);
            else
                return string.Format("I forgot {0} at home. I can't go back. Would you do that for a little reward?", itemName);
        }
    }

    /// <summary>
    /// Delivery quest title, built from the owner's name and GetItemName in the same pattern as the
    /// find-item title.
    /// </summary>
    public static string	Quest_GenerateTitle_BringItem(NpcScript owner, GenericItems item)
    {
        if (Application.systemLanguage == SystemLanguage.German)
            return owner.name + ": " + GetItemName(item) + " ausliefern";
        else
            return owner.name + ": Deliver " + GetItemName(item);
    }

    /// <summary>
    /// Delivery quest description. None of its six lines contains a placeholder, so the text is the
    /// same whatever item is passed.
    /// </summary>
    public static string	Quest_GenerateText_BringItem(GenericItems item)
    {
        string	itemName = GetItemName(item);

        if (Application.systemLanguage == SystemLanguage.German)
        {
            int textChance = UnityEngine.Random.Range(0, 4);
            // Bound 4 against three lines: the last line covers both 2 and 3.
            if (textChance == 0)
                return "Du musst etwas für mich zu einem anderen Unterschlupf bringen. Es ist wirklich wichtig.";
            else if (textChance == 1)
                return "Ich habe Freunde an einem anderen Ort. Würdest du ihnen etwas für mich überbringen?";
            else
                return "Meine Freunde haben sich wo anders verbarrikadiert. Ich habe etwas, das sie brauchen. Würdest du das bitte übernehmen?";
        }
        else
        {
            int textChance = UnityEngine.Random.Range(0, 4);
            if (textChance == 0)
                return "I need you to take something to another shelter. It's really important.";
            else if (textChance == 1)
                return "I have friends in another place. Would you bring them something important for me?";
            else
                return "My friends have barricaded themselves in a different place. I have something they need. Would you please take this to them?";
        }
    }

    /// <summary>
    /// Spoken by the recipient when the item arrives. It takes no arguments, and two of its three
    /// lines send the player back for the reward.
    /// </summary>
    public static string Quest_GenerateText_BringItem_Brought()
    {
        if (Application.systemLanguage == SystemLanguage.German)
        {
            int textChance = UnityEngine.Random.Range(0, 4);
			// As with the other three-line texts, 2 and 3 both select the last line.
			if (textChance == 0)
                return "Vielen Dank, das kann ich gut brauchen.";
			else if (textChance == 1)
                return "Ich danke dir für die Lieferung. Sag schöne Grüße, wenn du deine Belohnung abholst.";
			else
                return "Herzlichen Dank. Nun geh zurück und hol dir deine Belohnung.";
        }
        else
        {
            int textChance = UnityEngine.Random.Range(0, 4);
            if (textChance == 0)
                return "Thanks a lot, I can really use this.";
            else if (textChance == 1)
                return "Thank you for the delivery. Say hello when you pick up your reward.";
            else
                return "Thank you very much. Now go back and get your reward.";
        }
    }

    /// <summary>
    /// Rescue quest title; friendName is inserted verbatim after the owner's name and a colon.
    /// </summary>
    public static string    Quest_GenerateTitle_FindPerson(NpcScript owner, string friendName)
    {
        if (Application.systemLanguage == SystemLanguage.German)
            return owner.name + ": " + friendName + " retten";
        else
            return owner.name + ": Save " + friendName;
    }

    /// <summary>
    /// Rescue quest description. friendName fills every {0}, and every line uses it twice. The draw
    /// uses 0 to 3, with 2 and 3 sharing the last line.
    /// </summary>
    public static string	Quest_GenerateText_FindPerson(string friendName)
    {
        if (Application.systemLanguage == SystemLanguage.German)
        {
            int textChance = UnityEngine.Random.Range(0, 4);
            if (textChance == 0)
                return string.Format("Als wir geflohen sind, mussten wir uns trennen. Dabei habe ich {0} verloren. Gehst du für mich auf die Suche nach {0}?", friendName);
            else if (textChance == 1)
                return string.Format("In der ganzen Eile haben {0} und ich uns verloren. Wärst du so nett und gehst für mich zurück und suchst {0}?", friendName);
            else
                return string.Format("Ich war nicht zu Hause, als das alles los ging. {0} müsste noch dort sein. Könntest du gehen und nachsehen, ob {0} in Sicherheit ist?", friendName);
        }
        else
        {
            int textChance = UnityEngine.Random.Range(0, 4);
            if (textChance == 0)
                return string.Format("When we escaped, we had to split up. I lost {0}. Would you go for me in search of {0}?", friendName);
            else if (textChance == 1)
                return string.Format("In all the hurry {0} and I have lost us. Would you be so kind and go back for me and look for {0}?", friendName);
            else
                return string.Format("I wasn't home when it all started. {0} should still be there. Could you go and see if {0} is safe?", friendName);
        }
    }

    /// <summary>
    /// Spoken by the rescued person. It takes no arguments, and the same three-way split applies,
    /// with the last line twice as likely as each of the others.
    /// </summary>
    public static string	Quest_GenerateText_FindPerson_Found()
    {
        if (Application.systemLanguage == SystemLanguage.German)
        {
            int textChance = UnityEngine.Random.Range(0, 4);
            if (textChance == 0)
                return "Vielen Dank, dass du mich gerettet hast. Ich bleibe hier. Geh ruhig alleine zurück und hol dir deine Belohnung ab.";
            else if (textChance == 1)
                return "Ich danke dir für deine Hilfe. Ich komme hier nun klar. Sag schöne Grüße, wenn du deine Belohnung abholst.";
            else
                return "Danke. Ohne dich hätte ich hier nicht mehr lange überlebt. Aber jetzt ist es hier sicher und ich werde hier bleiben.";
        }
        else
        {
            int textChance = UnityEngine.Random.Range(0, 4);
            if (textChance == 0)
                return "Thank you so much for saving me. I will stay here. Go back alone and collect your reward.";
            else if (textChance == 1)
                return "Thank you for your help. I can handle it now. Say hello when you pick up your reward.";
            else
                return "Thanks. I wouldn't have survived long without you. But now it's safe here, and I'm gonna stay here.";
        }
    }


    /// <summary>
    /// Title for a quest against a named person. Both languages place the verb phrase after the
    /// owner's name and a colon, German with the verb at the end and English with it first.
    /// </summary>
    public static string    Quest_GenerateTitle_KillPerson(NpcScript owner, string friendName)
    {
        if (Application.systemLanguage == SystemLanguage.German)
            return owner.name + ": " + friendName + " erlösen";
        else
            return owner.name + ": Kill " + friendName;
    }

    /// <summary>
    /// Description for that quest with friendName in every {0}, used two or three times per line.
    /// The draw and the sharing of 2 and 3 by the last line match the other quest texts.
    /// </summary>
    public static string	Quest_GenerateText_KillPerson(string friendName)
    {
        if (Application.systemLanguage == SystemLanguage.German)
        {
            int textChance = UnityEngine.Random.Range(0, 4);
            // Draws 0 and 1 select the first two lines; 2 and 3 select the third.
            if (textChance == 0)
                return string.Format("Als die Untoten kamen, haben sie {0} erwischt. {0} ist jetzt sicher einer von ihnen. Ich möchte, dass du {0} von diesem Dasein erlöst.", friendName);
            else if (textChance == 1)
                return string.Format("Am Anfang waren wir zu zweit, aber dann haben sie {0} gebissen. {0} ist noch da draßen. Mach dem Leiden bitte ein Ende.", friendName);
            else
                return string.Format("{0} und ich waren zusammen, als es los ging. Dann haben sie {0} zu einem von ihnen gemacht. Geh bitte hin und mach dem ein Ende.", friendName);
        }
        else
        {
            int textChance = UnityEngine.Random.Range(0, 4);
            if (textChance == 0)
                return string.Format("When the undead came, they caught {0}. {0} is probably one of them now. I want you to free {0} from this existence.", friendName);
            else if (textChance == 1)
                return string.Format("At the beginning there were two of us, but then they bit {0}. {0} is still out there. Please put an end to this suffering.", friendName);
            else
                return string.Format("{0} and I were together when it started. Then they made {0} one of them. Please go and put an end to this.", friendName);
        }
    }
}
