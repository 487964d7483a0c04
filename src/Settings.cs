/*
 * Saves game settings and level progress in Unity PlayerPrefs, each through a get/set pair that
 * falls back to a fixed default when its key is absent. Level progress is kept as a JSON object.
 * The score-based setManifest overload checks the score against levelTargetScores and merges the
 * best level and star rating into the stored manifest. It then saves the manifest and either sends
 * the score to the leaderboard when logged in to Facebook or appends it to a comma-separated local
 * list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;

public static class Settings {

	//lower values reduce initial volumes to set (0) Mute, ( 1) full volume
	private static float _initVolume = 0.8f;

	/// <summary>
	/// Holds the last manifest written by the dictionary overload of setManifest. getManifest reads
	/// PlayerPrefs and never fills this field, so it stays null until a manifest is saved.
	/// </summary>
	public static Dictionary<string, object> manifest;

	#region keys for level data fetch

	static string key_difficulty = "difficulty";

	static string key_musicVolume = "musicVolume";

	static string key_soundVolume = "soundVolume";

	static string key_isMute = "isMute";

	static string key_isFirstRun = "isFirstRun";

	static string key_level = "level";
	
	static string key_manifest = "manifest";

	static string key_localPushScore = "localPushScore";

	#endregion

	#region level target scores per level
	/// <summary>
	/// Indexed by zero-based level, so level 0 needs 2500 and level 9 needs 15000. isWon throws
	/// IndexOutOfRangeException for any level outside 0 to 9.
	/// </summary>
	public static int[] levelTargetScores = new int[] {2500, 5000, 6000, 7000, 8000, 9000, 10000, 11000,12500,15000};
	#endregion

	#region difficulty manipulation
	public static int getDifficulty() {
		int val = 0;
		if(PlayerPrefs.HasKey(key_difficulty)) {
			val = PlayerPrefs.GetInt(key_difficulty);
		}
		return val;
	}

	public static void setDifficulty(int difficulty) {
		PlayerPrefs.SetInt(key_difficulty, difficulty);
	}
	#endregion

	#region music manipulation
	public static float getMusicVolume() {
		float val = _initVolume;
		if(PlayerPrefs.HasKey(key_musicVolume)) {
			val = PlayerPrefs.GetFloat(key_musicVolume);
		}
		return val;
	}

	public static void setMusicVolume(float volume) {
		PlayerPrefs.SetFloat(key_musicVolume, volume);
	}

	#endregion
	
	#region sound manipulation
	public static float getSoundVolume() {
		float val = _initVolume;
		if(PlayerPrefs.HasKey(key_soundVolume)) {
			val = PlayerPrefs.GetFloat(key_soundVolume);
		}
		return val;
	}
	
	public static void setSoundVolume(float volume) {
		PlayerPrefs.SetFloat(key_soundVolume, volume);
	}
	#endregion
	
	#region mute manipulation
	public static bool getIsMute() {
		bool val = false;
		if(PlayerPrefs.HasKey(key_isMute)) {
			// Stored as an int; only 1 reads as muted.
			val = PlayerPrefs.GetInt(key_isMute) == 1;
		}
		return val;
	}
	
	public static void setIsMute(bool isMute) {
		PlayerPrefs.SetInt(key_isMute, isMute ? 1 : 0);
	}
	#endregion
	
	#region first run manipulation
	public static bool getIsFirstRun() {
		// Defaults to true, so a device that has never saved this key counts as a first run.
		bool val = true;
		if(PlayerPrefs.HasKey(key_isFirstRun)) {
			val = PlayerPrefs.GetInt(key_isFirstRun) == 1;
		}
		return val;
	}
	
	public static void setIsFirstRun(bool isFirstRun) {
		PlayerPrefs.SetInt(key_isFirstRun, isFirstRun ? 1 : 0);
	}
	#endregion
	
	#region level rating manipulation
	public static int getLevel() {
		int val = 0;
		if(PlayerPrefs.HasKey(key_level)) {
			val = PlayerPrefs.GetInt(key_level);
		}
		return val;
	}
	
	public static void setLevel(int level) {
		PlayerPrefs.SetInt(key_level, level);
	}
	#endregion
	
	#region manifest manipulation
	public static Dictionary<string, object> getManifest() {
		 Dictionary<string, object> levelData = null;
		string levelDataStr = string.Empty;
		if(PlayerPrefs.HasKey(key_manifest)) {
			levelDataStr = PlayerPrefs.GetString(key_manifest);
			// The result stays null when the key is missing, the string is empty, parsing throws,
			// or the JSON root is not an object, so callers must handle null.
			if(!string.IsNullOrEmpty(levelDataStr)){
				try {
					levelData = Json.Deserialize(levelDataStr) as Dictionary<string, object>;
				}
				catch {
				}
			}
		}
		return levelData;
	}
	
	public static void setManifest(Dictionary<string, object> levelData) {
		// A null dictionary leaves both the stored string and the cached field unchanged.
		if(levelData != null) {
			string levelDataStr = Json.Serialize(levelData);
			if(levelDataStr != string.Empty) {
				PlayerPrefs.SetString(key_manifest, levelDataStr);
			}
			manifest = levelData;
		}
	}

	public static void setManifest(int currLevel, int levelScore, int livesLost) {
		// A losing score changes nothing. The "level" key holds the highest won level, and each
		// "levelN" key holds a levelRating with the best star count, so replaying a level can
		// raise either value but never lower it.
		if(isWon(levelScore, currLevel)) {
			Dictionary<string, object> levelData = getManifest();
			if(levelData == null) {
				levelData = new Dictionary<string, object>();
			}
			int prevLevel = 0;
			if(levelData.ContainsKey("level")) {
				prevLevel = int.Parse(levelData["level"].ToString());
				if(currLevel > prevLevel) {
					levelData["level"] = currLevel;
				}
			} else {
				levelData.Add("level", currLevel);
			}
			// Zero lives lost gives 3 stars, one or two gives 2, and three or more gives 1.
			int stars = (livesLost == 0 ? 3 : (livesLost <= 2 ? 2 : 1));
			if(levelData.ContainsKey("level" + currLevel)) {
				Dictionary<string, object> levelInfo = levelData["level" + currLevel] as Dictionary<string, object>;
				int prevStars = int.Parse(levelInfo["levelRating"].ToString());
				if(prevStars < stars) {
					levelInfo["levelRating"] = stars;
				}
			} else {
				Dictionary<string, object> levelInfo = new Dictionary<string, object>();
				levelInfo.Add("levelRating", stars);
				levelData.Add("level" + currLevel, levelInfo);
			}
			// The manifest is saved locally before the score is sent on, so progress is kept on
			// either branch.
			setManifest(levelData);
			if(FB.IsLoggedIn) {
				LeaderBoardConnector.SaveScoreAndState(levelScore, levelData);
			}
			else {
				setLocalPushScore(levelScore);
			}
		}
	}

	public static bool isWon(int score, int level) {
		return (score >= levelTargetScores[level]);
	}
	#endregion

	#region local push scores

	public static void setLocalPushScore(int score) {
		string str = getLocalPushScore();
		// Builds a comma-separated history: with "2500" stored, a score of 3000 gives "2500,3000",
		// and with nothing stored no leading comma is added.
		if(!string.IsNullOrEmpty(str.Trim())) {str += ",";}
		str += score.ToString();
		PlayerPrefs.SetString(key_localPushScore, str);
	}

	public static string getLocalPushScore() {
		string str = PlayerPrefs.GetString(key_localPushScore);
		// A missing key reads as an empty string, which setLocalPushScore treats as an empty list.
		return (!string.IsNullOrEmpty(str))?str:string.Empty;
	}
	#endregion
}
