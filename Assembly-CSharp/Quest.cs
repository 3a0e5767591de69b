/*
 * Describes one quest and builds random quests for an NPC: Generate picks a type, reward and
 * target, and findLevel searches nearby city chunks for a matching place. A quest leads to its
 * target sub-level while questStep is 0 and back to the giver's level afterwards; the destination
 * methods turn that into a sub-level, an address or world coordinates for the player's arrows.
 * Quests with id 0 use their fixed story text instead of generated wording.
 */
using System;
using System.Linq;
using UnityEngine;

public class Quest
{
    public QuestType type;
    public string story = string.Empty;
    public string title;
    public int questStep;
    public int id;

    public int storyStep;
    public int questParameterInt;
    public string questParameterString;

    public int ownerLevel;
    public int targetLevel;
    public Weapon rewardWeapon;
    public int rewardMoney;

    /// <summary>
    /// Random.Range with ints excludes the maximum, so the type is one of 0 to 3 and quest items
    /// come from 3 to 29.
    /// </summary>
    public static Quest Generate(NpcScript owner, PlayerProfile player)
    {
        var quest = new Quest();

        quest.id = owner.GetID();

        quest.type = (QuestType)UnityEngine.Random.Range(0, 4);

        quest.rewardWeapon = Weapon.generate(player.playerLevel);
        // The reward weapon's level requirement is capped at the player's level so it can be used
        // at once.
        quest.rewardWeapon.minLevel = Mathf.Min(quest.rewardWeapon.minLevel, player.playerLevel);
        // Money is 125 per player level, so a level 4 player is offered 500.
        quest.rewardMoney = player.playerLevel * 125;

        // Records the level the quest was taken in, so the return leg leads back there.
        quest.ownerLevel = player.worldLevel;

        if (quest.type == QuestType.FindItem)
        {
            GenericItems questItem = (GenericItems)UnityEngine.Random.Range(3, 30);
            quest.questParameterInt = (int)questItem;
            quest.questParameterString = Localizer.GetItemName(questItem);
            quest.title = Localizer.Quest_GenerateTitle_FindItem(owner, questItem);
            quest.targetLevel = findLevel((int)POIType.Town);
        }
        else if (quest.type == QuestType.FindPerson)
        {
            CharacterGender gender = UnityEngine.Random.Range(0, 2) == 0 ? CharacterGender.Male : CharacterGender.Female;
            string targetName = NpcScript.GetRandomName(gender);

            quest.questParameterInt = (int)gender;
            quest.questParameterString = targetName;
            quest.title = Localizer.Quest_GenerateTitle_FindPerson(owner, targetName);
            quest.targetLevel = findLevel((int)POIType.Town);
        }
        else if (quest.type == QuestType.BringItem)
        {
            GenericItems questItem = (GenericItems)UnityEngine.Random.Range(3, 30);
            quest.questParameterInt = (int)questItem;
            quest.questParameterString = Localizer.GetItemName(questItem);
            quest.title = Localizer.Quest_GenerateTitle_BringItem(owner, questItem);
            quest.targetLevel = findLevel((int)POIType.Factory);
        }
        else if (quest.type == QuestType.KillZombie)
        {
            CharacterGender gender = UnityEngine.Random.Range(0, 2) == 0 ? CharacterGender.Male : CharacterGender.Female;
            string targetName = NpcScript.GetRandomName(gender);

            quest.questParameterInt = (int)gender;
            quest.questParameterString = targetName;
            quest.title = Localizer.Quest_GenerateTitle_KillPerson(owner, targetName);

            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                quest.targetLevel = findLevel((int)POIType.Arena);
            }
            else
            {
                quest.targetLevel = findLevel((int)POIType.Town);
            }
        }
        else
        {
            GenericItems questItem = (GenericItems)UnityEngine.Random.Range(3, 30);
            quest.questParameterInt = (int)questItem;
            quest.questParameterString = Localizer.GetItemName(questItem);
            quest.title = Localizer.Quest_GenerateTitle_FindItem(owner, questItem);
            quest.targetLevel = findLevel((int)POIType.Town);
        }

        return quest;
    }

    /// <summary>
    /// Returns the id of a field of the given type in a random city chunk near the player's current
    /// level, never in that level's own chunk. Chunks are 60 units wide, so x 3630 lies in chunk
    /// 60. The first ten tries look within -5 to 4 chunks, the next ten within -15 to 14, and later
    /// ones within -30 to 29, all clamped to the map. A negative id means the chunk had no such
    /// field, and the search goes on.
    /// </summary>
    private static int findLevel(int fieldType)
    {
        var citymap = GameScript.current.level_city.GetComponent<ChunkedCityScript>();

        Vector3 pos = LevelGateScript.worldPositionByLevelID(PlayerProfile.current.worldLevel);
        int posX = Mathf.FloorToInt(pos.x / 60);
        int posZ = Mathf.FloorToInt(pos.z / 60);

        int cX = Mathf.Clamp(posX + UnityEngine.Random.Range(-5, 5), 0, ChunkedCityScript.SIZE);
        int cZ = Mathf.Clamp(posZ + UnityEngine.Random.Range(-5, 5), 0, ChunkedCityScript.SIZE);

        Chunk chunk = citymap.getChunk(cX, cZ);
        int poiID = -1;
        if (cX != posX || cZ != posZ)
        {
            poiID = chunk.GetFieldIDByType(fieldType);
        }

        int k = 0;
        while (poiID < 0)
        {
            if (k < 10)
            {
                cX = Mathf.Clamp(posX + UnityEngine.Random.Range(-5, 5), 0, ChunkedCityScript.SIZE);
                cZ = Mathf.Clamp(posZ + UnityEngine.Random.Range(-5, 5), 0, ChunkedCityScript.SIZE);
            }
            else if (k < 20)
            {
                cX = Mathf.Clamp(posX + UnityEngine.Random.Range(-15, 15), 0, ChunkedCityScript.SIZE);
                cZ = Mathf.Clamp(posZ + UnityEngine.Random.Range(-15, 15), 0, ChunkedCityScript.SIZE);
            }
            else
            {
                cX = Mathf.Clamp(posX + UnityEngine.Random.Range(-30, 30), 0, ChunkedCityScript.SIZE);
                cZ = Mathf.Clamp(posZ + UnityEngine.Random.Range(-30, 30), 0, ChunkedCityScript.SIZE);
            }

            chunk = citymap.getChunk(cX, cZ);
            if ((cX != posX || cZ != posZ))
            {
                poiID = chunk.GetFieldIDByType(fieldType);
            }
            k += 1;
        }

        return poiID;
    }

    /// <summary>
    /// Generated quests combine type-specific text with a reward block listing the weapon name and
    /// money amount.
    /// </summary>
    public string CreateDescription()
    {
        if (id == 0)
            return story;

        string result = string.Empty;

        if (type == QuestType.FindItem)
        {
            result = Localizer.Quest_GenerateText_FindItem((GenericItems)questParameterInt);
        }
        else if (type == QuestType.FindPerson)
        {
            result = Localizer.Quest_GenerateText_FindPerson(questParameterString);
        }
        else if (type == QuestType.BringItem)
        {
            result = Localizer.Quest_GenerateText_BringItem((GenericItems)questParameterInt);
        }
        else if (type == QuestType.KillZombie)
        {
            result = Localizer.Quest_GenerateText_KillPerson(questParameterString);
        }
        else
        {
            result = Localizer.Quest_GenerateText_FindItem((GenericItems)questParameterInt);
        }

        result += ("\n\n" + Localizer.label_reward + ":\n" + rewardWeapon.name + "\n" + rewardMoney.ToString() + "$");

        return result;
    }

    /// <summary>
    /// Puts the destination address first, followed by the story or the reward.
    /// </summary>
    public string CreateInventoryDescription()
    {
        if (id == 0)
            return Localizer.label_destination + ": " + GetDestinationAddress() + "\n\n" + story;

        return Localizer.label_destination + ": " + GetDestinationAddress() + "\n\n" + Localizer.label_reward + ":\n" + rewardWeapon.name + "\n" + rewardMoney.ToString() + "$";
    }


    /// <summary>
    /// The sub-level index is the target until the first step is done, then the giver's level.
    /// </summary>
    public SubLevel GetDestinationLevel()
    {
        var citymap = GameScript.current.level_city.GetComponent<ChunkedCityScript>();

        int levelid = 0;

        if (questStep == 0)
            levelid = targetLevel;
        else
            levelid = ownerLevel;

        return citymap.getSubLevels()[levelid];
    }

    public string GetDestinationAddress()
    {
        // The church (666) is no sub-level: its address is that of the church's chunk.
        if (targetLevel == 666)
            return MapScript.GetChunkAddress(60, 60);

        SubLevel destLevel = GetDestinationLevel();
        
        return MapScript.GetChunkAddress(destLevel.cX, destLevel.cZ);
    }

    /// <summary>
    /// Sub-level points lie 20 units back on both axes from the chunk centre, turned by a quarter
    /// turn per cF. For chunk (2, 3) the centre is (150, 210); with cF 0 the point is (130, 190),
    /// and with cF 1 the offset turns to (-20, 20), giving (130, 230).
    /// </summary>
    public Vector3 GetDestinationCityCoords()
    {
        if (targetLevel == 666)
            return new Vector3(3630f, 0f, 3651f);

        var level = GetDestinationLevel();

        Vector3 subLevelPos = new Vector3(level.cX * 60 + 30, 0, level.cZ * 60 + 30);

        Vector3 posOffset = new Vector3(-20f, 0, -20f);
        posOffset = Matrix4x4.Rotate(Quaternion.Euler(0, 90 * level.cF, 0)).MultiplyPoint(posOffset);

        subLevelPos.x += posOffset.x;
        subLevelPos.z += posOffset.z;

        return subLevelPos;
    }
}
