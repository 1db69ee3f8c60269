/*
 * Holds the configured minigame patterns and tuning values. getAllPatterns calls toList on each
 * pattern_model, and toList calls toSpawnInfo on each spawn, so configured order is kept at both
 * levels. The read-only properties at the end each return one minigame_settings field, so
 * minigame_settings must be set before they are read.
 */
using System.Collections.Generic;
using UnityEngine;

public class MinigameModel {

    public List<pattern_model> patterns;

    public minigame_settings_model minigame_settings;

    /// <summary>
    /// Builds new lists on every call; a null patterns list, or a null spawns list inside one,
    /// throws NullReferenceException.
    /// </summary>
    public List<List<PatternGenerator.SpawnInformation>> getAllPatterns()
    {
        List<List<PatternGenerator.SpawnInformation>> totalPatterns = new List<List<PatternGenerator.SpawnInformation>>();

        foreach(pattern_model pattern in patterns)
        {
            totalPatterns.Add(pattern.toList());
        }

        return totalPatterns;
    }

    public class pattern_model
    {
        public List<spawn_model> spawns;

        public List<PatternGenerator.SpawnInformation> toList()
        {
            List<PatternGenerator.SpawnInformation> list = new List<PatternGenerator.SpawnInformation>();

            foreach (spawn_model spawn in spawns)
            {
                list.Add(spawn.toSpawnInfo());
            }

            return list;
        }
    }

    public class spawn_model
    {
        public int lane;
        public float time;

        public PatternGenerator.SpawnInformation toSpawnInfo()
        {
            // Data counts lanes from 1; subtracting one makes them zero-based, so lane 1 becomes
            // 0.
            return new PatternGenerator.SpawnInformation(lane - 1, time);
        }
    }

    public class minigame_settings_model
    {
        public int need_for_next_combo;
        public float minigame_speed;
        public float minigame_duration;
        public float miss_cost;
        public float good_hit_value;
        public float great_hit_value;
        public float perfect_hit_value;
        public float good_range_down;
        public float good_range_up;
        public float great_range_down;
        public float great_range_up;
        public float perfect_range_down;
        public float perfect_range_up;
    }

    /// <summary>
    /// This property and the music_game_* ones below each return the matching minigame_settings
    /// field unchanged.
    /// </summary>
    public int need_for_next_combo {
		get{
			return minigame_settings.need_for_next_combo;
		}
	}

    public float music_game_miss_cost {
		get{
			return minigame_settings.miss_cost;
		}
	}

    public float music_game_good_hit_value {
		get{
			return minigame_settings.good_hit_value;
		}
	}

    public float music_game_great_hit_value {
		get{
			return minigame_settings.great_hit_value;
		}
	}

    public float music_game_perfect_hit_value {
		get{
			return minigame_settings.perfect_hit_value;
		}
	}

    public float music_game_good_range_down {
		get{
			return minigame_settings.good_range_down;
		}
	}

	public float music_game_good_range_up {
		get{
			return minigame_settings.good_range_up;
		}
	}

    public float music_game_perfect_range_down {
		get{
			return minigame_settings.perfect_range_down;
		}
	}

	public float music_game_perfect_range_up {
		get{
			return minigame_settings.perfect_range_up;
		}
	}

    public float music_game_great_range_down {
		get{
			return minigame_settings.great_range_down;
		}
	}

	public float music_game_great_range_up {
		get{
			return minigame_settings.great_range_up;
		}
	}

}
