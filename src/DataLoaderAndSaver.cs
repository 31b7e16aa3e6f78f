/*
 * Loads character, torch and milestone definitions from Resources into static lookup tables, then
 * seeds first-run save values and copies each item's unlock state from the save. Awake runs the
 * loaders in this order because LoadSaveData reads the first character, torch and milestone
 * entries. MilestoneAvailable and GetMilestoneData are the lookups other managers use to walk the
 * milestones by index.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using MeldaRia;

public class MilestoneData {
	private enum CSVCols {
		MilestoneTarget,
		CharacterUnlock,
		UnlockType,
	}

	public int milestoneTarget;
	public string[] unlockIDs;

	public MilestoneData(string[] _data) {
		// Reads one CSV row: the target distance and a comma-separated list of unlock ids. The
		// UnlockType column is not read.
		milestoneTarget = _data[(int)CSVCols.MilestoneTarget].ParseInt();
		unlockIDs = _data[(int)CSVCols.CharacterUnlock].Split(',');
	}
}

public class DataManager : MonoBehaviour {

	#region static variables
	public static DataManager Instance = null;

	//Character entry data
	public static Dictionary<string, CharacterLoaderScriptable> characterData = new Dictionary<string, CharacterLoaderScriptable>();
	/// <summary>
	/// Index-to-id and id-to-index maps built from the list order, so both refer to the same
	/// positions.
	/// </summary>
	public static Dictionary<int, string> characterStrings = new Dictionary<int, string>();
	public static Dictionary<string, int> characterIDs = new Dictionary<string, int>();
	//Torch entry data
	public static Dictionary<string, TorchLoadScriptable> torchData = new Dictionary<string, TorchLoadScriptable>();
	public static Dictionary<int, string> torchStrings = new Dictionary<int, string>();
	public static Dictionary<string, int> torchIDs = new Dictionary<string, int>();
	
	//Milestone and prize data
	public static Dictionary<int, MilestoneData> allMilestoneData = new Dictionary<int, MilestoneData>();
	/// <summary>
	/// Maps each unlock id to the target of the milestone that grants it.
	/// </summary>
	public static Dictionary<string, int> charMilestones = new Dictionary<string, int>();
	#endregion

	#region private variables
	//Character data storers
	private CharacterLoadOrderScriptable allCharacterData;
	private TorchLoadOrderScriptable allTorchData;
	#endregion

	private void Awake() {
		if (Instance == null) {
			Instance = this;
		}

		LoadCharacterData();
		LoadTorchData();
		LoadMilestoneData();
		LoadSaveData();
	}

	private void LoadCharacterData() {
		allCharacterData = Resources.Load("CharacterList") as CharacterLoadOrderScriptable;
		for (int i = 0; i < allCharacterData.charList.Count; i++) {
			// Assigns by indexer, so a repeated store_id keeps the last entry instead of throwing.
			characterData[allCharacterData.charList[i].store_id] = allCharacterData.charList[i];
			characterStrings[i] = allCharacterData.charList[i].store_id;
			characterIDs[allCharacterData.charList[i].store_id] = i;
		}
	}

	private void LoadTorchData() {
		allTorchData = Resources.Load("TorchList") as TorchLoadOrderScriptable;
		for (int i = 0; i < allTorchData.torchList.Count; i++) {
			torchData[allTorchData.torchList[i].store_id] = allTorchData.torchList[i];
			torchStrings[i] = allTorchData.torchList[i].store_id;
			torchIDs[allTorchData.torchList[i].store_id] = i;
		}
	}

	private void LoadMilestoneData() {
		TextAsset milestoneData = Resources.Load("CSV/Milestones") as TextAsset;
		List<string[]> data = CSV.PopulateFromCSV(milestoneData, true);
		int listCount = data.Count;

		for (int i = 0; i < listCount; i++) {
			MilestoneData toAdd = new MilestoneData(data[i]);
			// Rows are keyed by their position, 0 to count - 1, which MilestoneAvailable relies
			// on. An id listed in two milestones keeps the later milestone's target.
			allMilestoneData[i] = toAdd;
			for (int uID = 0; uID < toAdd.unlockIDs.Length; uID++) {
				charMilestones[toAdd.unlockIDs[uID]] = toAdd.milestoneTarget;
			}
		}
	}

	public void LoadSaveData() {
		// First-run defaults: the first character and torch are selected and unlocked, difficulty
		// index starts at 1, kit difficulty at 0, and milestone at 0 with the first milestone's
		// target. Sound and haptics also start at 0.
		if (!PlayerPrefs.HasKey(SaveData.CURRENT_CHARACTER_STRING)) {
			SaveData.SetCurrentCharacterString(allCharacterData.charList[0].store_id);
			SaveData.SetCurrentCharacterIndex(0);

			SaveData.SetCurrentTorchString(allTorchData.torchList[0].store_id);
			SaveData.SetCurrentTorchIndex(0);
		}

		if (!PlayerPrefs.HasKey(SaveData.UNLOCKED_CHARACTERS_STRING)) {
			SaveData.UnlockCharacter(allCharacterData.charList[0].store_id);
		}

		if (!PlayerPrefs.HasKey(SaveData.UNLOCKED_TORCH_STRING)) {
			SaveData.UnlockTorch(allTorchData.torchList[0].store_id);
		}

		if (!PlayerPrefs.HasKey(SaveData.DIFFICULTY_INDEX)) {
			SaveData.SetCurrentDifficultyIndex(1);
		}

		if (!PlayerPrefs.HasKey(SaveData.DIFFICULTY_KIT)) {
			SaveData.SetCurrentKitDifficulty(0);
		}

		if (!PlayerPrefs.HasKey(SaveData.CURRENT_MILESTONE)) {
			SaveData.SetCurrentMilestone(0);
			SaveData.SetCurrentMilestoneValue(allMilestoneData[0].milestoneTarget);
		}

		if (!PlayerPrefs.HasKey(SaveData.GAME_MUTED)) {
			SaveData.SetMutedState(0);
			SaveData.SetHapticState(0);
		}

		// The unlocked lists must be loaded before each entry's lockState is refreshed from them
		// below.
		SaveData.LoadUnlockedCharacters();
		SaveData.LoadUnlockedTorches();

		//hook up the character data
		int length = allCharacterData.charList.Length;
		for (int i = 0; i < length; i++) {
			allCharacterData.charList[i].lockState = SaveData.IsCharacterUnlocked(allCharacterData.charList[i].store_id);
		}

		length = allTorchData.torchList.Length;
		for (int i = 0; i < length; i++) {
			allTorchData.torchList[i].lockState = SaveData.IsTorchUnlocked(allTorchData.torchList[i].store_id);
		}
	}

	public static bool MilestoneAvailable(int _index) {
		// True only for 0 to Count - 1. GetMilestoneData does no check of its own, and a
		// Dictionary throws on a missing key.
		if (_index < 0) {
			return false;
		}
		if (_index < allMilestoneData.Count) {
			return true;
		}
		else {
			return false;
		}
	}

	public static MilestoneData GetMilestoneData(int _index) {
		return allMilestoneData[_index];
	}
}
