/*
 * Stores match settings and converts them to and from a dictionary keyed by the FieldName enum.
 * ToDictionary writes every field, with gameMode as its name string. MergeFromDictionary reads
 * back only the keys present, so a partial dictionary updates just those fields. Copy chains the
 * two to build a separate instance.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class GameSettingsModel {

    /// <summary>
    /// Weapon bit flags tested against allowedWeapons; the default -1 has every bit set, so BOMB
    /// and MISSILE are both allowed.
    /// </summary>
    public static readonly long BOMB = 0x1;
    public static readonly long MISSILE = 0x2;


    public GameMode gameMode;
    public long numberOfLives = 5;
    public bool livesShared = true;
    public double health = 100;
    public double primaryAmmo = 100;
    public double secondaryAmmo = 100;
    public double fuel = 100;
    public double reloadSpeed = 100;
    public long allowedWeapons = -1; // Bit-coded weapons allowed

    public enum FieldName {
        numberOfLives,
        livesShared,
        health,
        primaryAmmo,
        secondaryAmmo,
        fuel,
        reloadSpeed,
        allowedWeapons,
        gameMode
    }

    /// <summary>
    /// gameMode is stored as its enum name rather than the enum value, and MergeFromDictionary
    /// expects that string form back.
    /// </summary>
    public Dictionary<FieldName, object> ToDictionary() {
        return new Dictionary<FieldName, object>{
            {FieldName.numberOfLives, numberOfLives},
            {FieldName.livesShared, livesShared},
            {FieldName.health, health},
            {FieldName.primaryAmmo, primaryAmmo},
            {FieldName.secondaryAmmo, secondaryAmmo},
            {FieldName.fuel, fuel},
            {FieldName.reloadSpeed, reloadSpeed},
            {FieldName.allowedWeapons, allowedWeapons},
            {FieldName.gameMode, gameMode.ToString()}
        };
    }

    public void MergeFromDictionary(Dictionary<FieldName, object> data) {
        if (data.ContainsKey(FieldName.numberOfLives)) {
            // Unboxing with a cast needs an exact boxed long; a boxed int or double here throws
            // InvalidCastException, unlike the Convert calls below.
            this.numberOfLives = (long)data[FieldName.numberOfLives];
        }
        if (data.ContainsKey(FieldName.livesShared)) {
            this.livesShared = (bool)data[FieldName.livesShared];
        }
        if (data.ContainsKey(FieldName.health)) {
            this.health = Convert.ToDouble(data[FieldName.health]);
        }
        if (data.ContainsKey(FieldName.primaryAmmo)) {
            this.primaryAmmo = Convert.ToDouble(data[FieldName.primaryAmmo]);
        }
        if (data.ContainsKey(FieldName.secondaryAmmo)) {
            this.secondaryAmmo = Convert.ToDouble(data[FieldName.secondaryAmmo]);
        }
        if (data.ContainsKey(FieldName.fuel)) {
            this.fuel = Convert.ToDouble(data[FieldName.fuel]);
        }
        if (data.ContainsKey(FieldName.reloadSpeed)) {
            this.reloadSpeed = Convert.ToDouble(data[FieldName.reloadSpeed]);
        }
        if (data.ContainsKey(FieldName.allowedWeapons)) {
            Debug.Log("Reading allowedWeapons, expecting a long; was "+data[FieldName.allowedWeapons].GetType());
            this.allowedWeapons = Convert.ToInt64(data[FieldName.allowedWeapons]);
        }
        if (data.ContainsKey(FieldName.gameMode)) {
            // Enum.Parse throws if the string names no GameMode member.
            this.gameMode = (GameMode)System.Enum.Parse(typeof(GameMode), (string)data[FieldName.gameMode]);
        }
    }

    /// <summary>
    /// Create a copy of this instance.
    /// </summary>
    /// <returns>The new instance, a copy of this instance</returns>
    public GameSettingsModel Copy() {
        // ToDictionary supplies all nine keys, so every field of the new instance is overwritten.
        GameSettingsModel newInstance = new GameSettingsModel();
        newInstance.MergeFromDictionary(this.ToDictionary());
        return newInstance;
    }
}
