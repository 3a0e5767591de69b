/*
 * Converts between experience points and player level, and computes shop and upgrade prices.
 * GetRequiredXP gives 5 * ((L+5)^2 - 36), and GetLevelByXP inverts it with a floor and a minimum
 * of 1. For example, level 3 needs 5 * (64 - 36) = 140 XP, and 140 XP gives sqrt(28 + 36) - 5 = 3.
 */
using System;
using UnityEngine;

public static class GameMath
{
    public static int GetLevelByXP(long xp) {
        return (int)Math.Max(1, Math.Floor(Math.Sqrt(xp / 5d + 36) - 5));
    }
    public static long GetRequiredXP(int forLevel) {
        return (long)((Math.Pow(forLevel + 5, 2) - 36) * 5) ;
    }




    /// <summary>
    /// Any item that is not a Weapon must be a GenericItem for the cast to work.
    /// </summary>
    public static int GetPrice(InventoryItemBase item, bool buy) {
        if (item.ItemType == InventoryItemType.Weapon) {
            return GetWeaponPrice((Weapon)item, buy);
        } else {
            return GetItemPrice(((GenericItem)item).item, buy);
        }
    }



    public static int GetItemPrice(GenericItems type, bool buy) {
        int price = 50;

        if (type == GenericItems.Blood_Preservation) {
            price = 100;
        } else if (type == GenericItems.Good_Medikit) {
            price = 250;
        } else if (type == GenericItems.Normal_Medikit) {
            price = 120;
        } else if (type == GenericItems.Compass) {
            price = 175;
        } else if (type == GenericItems.Map) {
            price = 500;
        } else if (type == GenericItems.Radio) {
            price = 75;
        } else if (type == GenericItems.Canned_Food) {
            price = 5;
        } else if (type == GenericItems.Tinned_Fish) {
            price = 8;
        } else if (type == GenericItems.Flashlight) {
            price = 125;
        } else if (type == GenericItems.Cell_Phone) {
            price = 55;
        } else if (type == GenericItems.Pistol_Ammo) {
            price = 150;
        } else if (type == GenericItems.Shotgun_Shells) {
            price = 325;
        } else if (type == GenericItems.Rifle_Ammo) {
            price = 475;
        } else {
            // Items not listed cost 30 plus their enum value.
            price = 30 + (int)type;
        }

        // The selling price is half the buying price with integer division, so Canned_Food sells
        // for 2.
        if (buy) {
            return price;
        } else {
            return price / 2;
        }
    }

    public static int GetWeaponPrice(Weapon weapon, bool buy) {
        // Weapons are priced from maxDamage; 20 damage buys for 100 and sells for 40.
        if (buy) {
            return weapon.maxDamage * 5;
        } else {
            return weapon.maxDamage * 2;
        }
    }

    public static int GetWeaponUpgradePrice(Weapon weapon) {
        // Cost rises with the square of the next upgrade step; maxDamage 20 at upgradeLevel 1
        // costs 20 * 2 * 4 = 160.
        return weapon.maxDamage * (int)(2 * Mathf.Pow(weapon.upgradeLevel + 1, 2));
    }
}
