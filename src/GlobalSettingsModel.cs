/*
 * Holds global tuning values as public fields, with nested types grouping depletion, push
 * thresholds and idle-animation timing. GetCostByRarity derives a card cost from the base, step
 * and limit values of one rarity.
 */
using UnityEngine;

public class GlobalSettingsModel
{
    public int commercial_energy;
    public int commercials_per_day;
    public int spin_prompt;
    public float deplenish_time_food;
    public float start_animation_hunger;
    public float start_animation_bored;
    public float deplenish_value_food;
    public float start_feeling_sad;
    public float deplenish_time_sc_sad;
    public float play_fun;
    public float stroke_fun;
    public int fb_connect_sc;
    public int fb_connect_energy;
    public int fb_connect_stars;
    public int fb_invite_energy;
    public int other_invite_energi;
    public int bc_reward;
    public float bc_time_between;
    public int pretty_card_cost;
    public int beautiful_card_cost;
    public int gorgeous_card_cost;
    public int next_pretty_card;
    public int next_beautiful_card;
    public int next_gorgeous_card;
    public int pretty_card_limit;
    public int beautiful_card_limit;
    public int gorgeous_card_limit;

    public Deplenish deplenish_food;
    public Deplenish deplenish_fun;
    public PushThreshold push_threshold;
    public PlayAnimation play_animation;


    public class Deplenish
    {
        public float time;
        public float value;
    }

    public class PushThreshold
    {
        public float food;
        public float fun;
    }

    public class PlayAnimation
    {
        public float min;
        public float max;
    }


    /// <summary>
    /// Cost is base + (limit - order) * step, so with a positive step it falls as order nears
    /// limit. Example: base 100, step 10, limit 5 and order 2 give 100 + 3 * 10 = 130. Rarity
    /// matching is case-sensitive; any other string leaves all three values at zero and returns 0.
    /// An order above limit gives less than base.
    /// </summary>
    public int GetCostByRarity(string rarity, int order)
    {
        int initialValue = 0;
        int incrementValue = 0;
        int limit = 0;

        switch (rarity)
        {
            case "pretty":
                initialValue = pretty_card_cost;
                incrementValue = next_pretty_card;
                limit = pretty_card_limit;
                break;
            case "beautiful":
                initialValue = beautiful_card_cost;
                incrementValue = next_beautiful_card;
                limit = beautiful_card_limit;
                break;
            case "gorgeous":
                initialValue = gorgeous_card_cost;
                incrementValue = next_gorgeous_card;
                limit = gorgeous_card_limit;
                break;
        }

        return initialValue + ((limit - order) * incrementValue);
    }

}
