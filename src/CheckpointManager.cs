/*
 * Spawns checkpoint markers along the run and moves the player's progression on when one is
 * reached. CheckForDifficultyIncrease is the entry point. It either raises the saved difficulty
 * index or steps up the kit difficulty, then grants the current milestone's unlocks, then calls
 * UpdateCheckpoint, which moves the saved milestone on and places the next marker. Spawned markers
 * are kept in a list so that ClearCheckpoints can destroy them together, and
 * bossesFoughtThisCheckpoint goes back to 0 each time a new checkpoint is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CheckpointManager : MonoBehaviour {

	[Header("Checkpoint Prefab")]
	[SerializeField] private GameObject checkpointPrefab;

	private List<GameObject> activeCheckpoints = new List<GameObject>();

	[HideInInspector] public int bossesFoughtThisCheckpoint;

	public static CheckpointManager Instance = null;

	/// <summary>
	/// Keeps the first instance as the shared one; a later instance leaves Instance unchanged.
	/// </summary>
	private void Awake() {
		if (Instance == null) {
			Instance = this;
		}
	}

	public void AddCheckpoint(int _position) {
		GameObject checkpoint = Instantiate(checkpointPrefab);
		checkpoint.GetComponent<Checkpoint>().Init(_position);
		activeCheckpoints.Add(checkpoint);
	}

	public void ClearCheckpoints() {
		if (activeCheckpoints.Count <= 0) {
			return;
		}

		// Walks backwards over the list; Destroy only queues each object for removal, and Clear
		// afterwards drops the references.
		for (int i = activeCheckpoints.Count - 1; i > -1; i--) {
			Destroy(activeCheckpoints[i].gameObject);
		}
		activeCheckpoints.Clear();
	}

	public void CheckForDifficultyIncrease() {
		// Target is the difficulty index times 1000, and at least 1000. Example: index 3 gives
		// 3000, and with the player at z 2800 the ratio is about 1.07, which is at most 1.1, so
		// the index rises to 4 and kit difficulty is set to 2. At z 2000 the ratio is 1.5, so kit
		// difficulty steps up instead. A z of 0 gives infinity, which takes the else branch.
		int target = SaveData.GetCurrentDifficultyIndex() * 1000;
		if (target <= 1000) {
			target = 1000;
		}

		float differenceInTargetToFurthestZ = target / Player.Instance.GetNodePositon().z;
		if (differenceInTargetToFurthestZ <= 1.1f) {
			int nextDifficultyIndex = SaveData.GetCurrentDifficultyIndex() + 1;
			SaveData.SetCurrentDifficultyIndex(nextDifficultyIndex);
			// SetKitDifficulty only saves on wrap-around, so the new kit level is saved on the
			// next line.
			DesignManager.Instance.SetKitDifficulty(2);
			SaveData.SetCurrentKitDifficulty(2);
		}
		else {
			SetCurrentKitDifficulty();
		}

		//Then we check if there's any free characters to unlock
		int currentIndex = SaveData.GetCurrentMilestone();

		if (DataManager.MilestoneAvailable(currentIndex)) {
			MilestoneData currentMilestone = DataManager.GetMilestoneData(currentIndex);
			for (int i = 0; i < currentMilestone.unlockIDs.Length; i++) {
				//Then check if the unlockID contains "char" or "torch" in the string
				string charId = currentMilestone.unlockIDs[i];
				MilestoneUnlockType mType = MilestoneUnlockType.Character;
				if (charId.Contains("char")) {
					mType = MilestoneUnlockType.Character;
				}
				else if (charId.Contains("torch")) {
					mType = MilestoneUnlockType.Torch;
				}
				else {
					// An id with neither substring returns from the whole method, so the milestone
					// is not advanced and no new checkpoint is placed.
					Debug.Log("Didnt get a correct milesteon type");
					return;
				}

				//Check for renting data
				bool isUnlocked = false;
				// An empty rent entry ("rentCharacter" or "rentTorch" plus the id) means the item
				// was never rented, and an item already unlocked is then skipped. An existing rent
				// entry is overwritten with a time one second in the past, and the item is then
				// unlocked outright, added to this run and counted for the unlock achievement.
				if (mType == MilestoneUnlockType.Character) {
					//Check if there is a renting time
					if (string.IsNullOrEmpty(PlayerPrefs.GetString("rentCharacter" + charId))) {
						//Check if already unlocked (CATCHES NORMAL PURCHASING)
						if (DataManager.characterData[charId].lockState == CharacterLockState.Unlocked) {
							isUnlocked = true;
						}
						else {
							isUnlocked = false;
						}
					}
					else {
						//Remove that character from rental and unlock it
						PlayerPrefs.SetString("rentCharacter" + charId, DateTime.Now.AddSeconds(-1).ToString());
						UIManager.UI_Store.RemoveRentedItems();
						isUnlocked = false;
					}

					if (!isUnlocked) {
						SaveData.UnlockCharacter(charId);
						GameManager.AddCharacterThisRun(charId);
						AchievementManager.RegisterAchievement(AchievementType.UnlockCharacter, 0, 1);
					}
				}
				else {
					//Check if there is a renting time
					if (string.IsNullOrEmpty(PlayerPrefs.GetString("rentTorch" + charId))) {
						//Check if already unlocked (CATCHES NORMAL PURCHASING)
						if (DataManager.torchData[charId].lockState == CharacterLockState.Unlocked) {
							isUnlocked = true;
						}
						else {
							isUnlocked = false;
						}
					}
					else {
						//Remove that torch from rental and unlock it
						PlayerPrefs.SetString("rentTorch" + charId, DateTime.Now.AddSeconds(-1).ToString());
						UIManager.UI_Store.RemoveRentedItems();
						isUnlocked = false;
					}

					if (!isUnlocked) {
						SaveData.UnlockTorch(charId);
						GameManager.AddCharacterThisRun(charId);
						AchievementManager.RegisterAchievement(AchievementType.UnlockTorch, 0, 1);
					}
				}
				// Set after each processed unlock id, including ids that were already unlocked.
				if (!SaveData.IsFirstCharacterUnlocked()) {
					SaveData.SetFirstCharacterUnlocked();
				}
			}
		}

		UpdateCheckpoint(currentIndex);
	}

	private void UpdateCheckpoint(int _currentMilestone) {
		// The saved milestone index moves to the next one. If that milestone exists, its target
		// becomes the next checkpoint; otherwise checkpoints continue every 200, so a saved value
		// of 1500 gives 1700.
		_currentMilestone += 1;
		SaveData.SetCurrentMilestone(_currentMilestone);
		
		EnemyManager.Instance.CalculateGlobalDifficultyIncrease();
		if (DataManager.MilestoneAvailable(_currentMilestone)) {
			AddCheckpoint(DataManager.GetMilestoneData(_currentMilestone).milestoneTarget);
			SaveData.SetCurrentMilestoneValue(DataManager.GetMilestoneData(_currentMilestone).milestoneTarget);
		}
		else {
			//Else it'll be the regular checkpoint
			int target = SaveData.GetCurrentMilestoneValue() + 200;
			SaveData.SetCurrentMilestoneValue(target);
			AddCheckpoint(target);
		}

		bossesFoughtThisCheckpoint = 0;
		UIManager.UI_Distance.UpdateMilestones();
		GameManager.Instance.UpdateMilestone();
	}

	public void SetCurrentKitDifficulty() {
		int difficultyIndex = SaveData.GetCurrentKitDifficulty();
		difficultyIndex++;
		// Clamped to COUNT - 1, so from Four it stays at Four.
		if (difficultyIndex >= (int)ObsKitDifficulty.COUNT) {
			difficultyIndex = (int)ObsKitDifficulty.COUNT - 1;
		}
		DesignManager.Instance.SetKitDifficulty(difficultyIndex);
		SaveData.SetCurrentKitDifficulty(difficultyIndex);
	}
}
