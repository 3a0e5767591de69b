/*
 * Describes an inventory weapon: its type and sorting into gun, pistol, shotgun, rifle and blade
 * classes, and its damage, chances and upgrade level. generate builds random weapons scaled to a
 * player level, and the Get methods apply the upgrade level to name, damage and chances.
 */
using System;
using UnityEngine;

public class Weapon : InventoryItemBase
{
    public string name;
    public Weapons type;
    public int minDamage;
    public int maxDamage;
    public int minLevel;

    public int chance_Critical;
    public int chance_KnockOut;

    public int upgradeLevel;

    /// <summary>
    /// Guns are the union of the pistol, shotgun and rifle classes.
    /// </summary>
    public bool isGun
    {
        get
        {
            return (type == Weapons.Revolver) || (type == Weapons.Handgun) || (type == Weapons.MP) ||
                (type == Weapons.Two_Barrel) || (type == Weapons.Shotgun) || (type == Weapons.Assault_Rifle);
        }
    }
    public bool isShotgun
    {
        get
        {
            return (type == Weapons.Two_Barrel) || (type == Weapons.Shotgun);
        }
    }
    public bool isPistol
    {
        get
        {
            return (type == Weapons.Revolver) || (type == Weapons.Handgun) || (type == Weapons.MP);
        }
    }
    public bool isRifle
    {
        get
        {
            return (type == Weapons.Assault_Rifle);
        }
    }

    public bool isBlade
    {
        get
        {
            return (type == Weapons.Cleaver) || (type == Weapons.Flipknife) || (type == Weapons.Hatchet) ||
                (type == Weapons.Katana) || (type == Weapons.Knife) || (type == Weapons.Machete);
        }
    }

    public override InventoryItemType ItemType { get { return InventoryItemType.Weapon; } }

    /// <summary>
    /// The weapon level is 1 to playerLevel+2, and higher levels unlock higher type indices. For
    /// level 12, 12/5 rounds to 2, so the type is drawn from 0 to 5; the cap of 23 keeps the index
    /// at or below 23. Condition is 0 to 9.
    /// </summary>
    public static Weapon generate(int playerLevel)
    {
        int wLvl = UnityEngine.Random.Range(1, playerLevel + 3);
        Weapons wType = (Weapons)(UnityEngine.Random.Range(0,UnityEngine.Mathf.Clamp(3 + (int)Math.Round(wLvl / 5d),0, 23) + 1));
        WeaponConditions wCondition = (WeaponConditions)(UnityEngine.Random.Range(0, 10));
        return generate(wType, wCondition, wLvl);
    }

    public static Weapon generate(Weapons wType, WeaponConditions wContidion, int wMinLevel)
    {
        var weapon = new Weapon();

        weapon.type = wType;
        weapon.name = Localizer.GetWeaponName(wType, wContidion);
        weapon.minLevel = wMinLevel;

        // Damage grows with the type index: type 2 in condition 3 gets minimum 20 and maximum 52*3
        // plus 0 to 5, that is 156 to 161. Guns halve both with integer division.
        weapon.minDamage = (2 + (int)wType) * 5;
        weapon.maxDamage = ((4 + ((int)wType + 1) * 15) + (int)wContidion) * 3 + UnityEngine.Random.Range(0, 6);

        if (weapon.isGun)
        {
            weapon.minDamage /= 2;
            weapon.maxDamage /= 2;
        }

        // Critical and knockout chances start at 0 to 4.
        weapon.chance_Critical = UnityEngine.Random.Range(0, 5);
        weapon.chance_KnockOut = UnityEngine.Random.Range(0, 5);

        return weapon;
    }

    public override string GetDescription()
    {
        return GetDescription(upgradeLevel);
    }

    public string GetDescription(int upgrLvl)
    {
        return Localizer.GetWeaponDescription(this, upgrLvl);
    }

    public string GetUpgradeDescription()
    {
        return Localizer.GetWeaponUpgradeDescription(this);
    }

    /// <summary>
    /// Upgraded weapons show their level as a suffix, as in "(+2)".
    /// </summary>
    public string GetName()
    {
        return upgradeLevel == 0 ? name : name + " (+" + upgradeLevel + ")";
    }

    public float GetDamage()
    {
        // A maximum of 100 at upgrade level 2 becomes 120, so results range from minDamage to 120.
        float maxUpgrDamage = maxDamage * (1f + upgradeLevel * 0.1f);

        // The int Range overload excludes its maximum, so the +1 lets the truncated upgraded maximum
        // come up; each upgrade adds 10% to the maximum.
        return UnityEngine.Random.Range(minDamage, (int)(maxUpgrDamage + 1f));
    }

    /// <summary>
    /// Each upgrade level adds 1 to critical chance and 2 to knockout chance.
    /// </summary>
    public float GetChance_Critical()
    {
        return chance_Critical + upgradeLevel;
    }

    public float GetChance_KnockOut()
    {
        return chance_KnockOut + upgradeLevel * 2;
    }
}
