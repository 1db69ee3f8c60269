/*
 * Top-level container for the loaded configuration sections. Its limit properties read through to
 * settings.global_settings and settings.wheel_settings, so settings must be filled before any of
 * them is read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameModel {

    public SettingsModel settings;
    public ContentModel content;
    public BeautyContestModel beautycontest;
    public ItemLevelModel itemlevel;
    public GiftsModel gifts;
    public PricesModel prices;
    public MinigameModel minigame;

    public int spin_cost = 1;
    public int max_spin_number{
		get{
			return settings.wheel_settings.max_spin_number;
		}
	}

    public List<fakefriend> fakepets;

    //returns limits
    public float start_feeling_sad
    {
        get
        {
            return settings.global_settings.start_feeling_sad;
        }
    }
    public float start_animation_hunger
    {
        get
        {
            return settings.global_settings.start_animation_hunger;
        }
    }
    public float start_animation_bored
    {
        get
        {
            return settings.global_settings.start_animation_bored;
        }
    }
    /// <summary>
    /// Converts the percentage threshold to a fraction, so 30 becomes 0.3; the hungry variant below
    /// does the same.
    /// </summary>
    public float GetAnimationBoredProc()
    {
        return start_animation_bored / 100;
    }
    public float GetAnimationHungryProc()
    {
        return start_animation_hunger / 100;
    }
    /// <summary>
    /// Each read draws a fresh random float between play_animation.min and max, both ends included,
    /// so two reads usually differ.
    /// </summary>
    public float idle_animation_time
    {
        get
        {
            return UnityEngine.Random.Range(
                settings.global_settings.play_animation.min,
                settings.global_settings.play_animation.max
                );
        }
    }
    public SpeechModel speech;
    public GameModel() { }
}
