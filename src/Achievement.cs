using UnityEngine;
using System.Collections.Generic;
using Facebook.Unity;

public enum AchievementState {
	NotAchieved, //Default
	Achieved, //Met the requirements, but hasnt been shown on screen
	AchievedButNotSeen, //Saved for after run-time notification
}

public class Achievement {
	//To be loaded in from CSV
	public string id;
	public int requiredAmount;
	public int rewardValue;
	public int savedAmount;
	public bool isAccumulative;
	protected AchievementState achievementState;
	public LocIDs localisationID;
	protected float achievementRequirementMultiplier = 1f;	// used when upgrade has increased the requirement but the CSV/Remote setting hasn't been updated

	public Achievement() {
		
	}

	public AchievementState AchievementState {
		get {
			return achievementState;
		}
	}
	//Create an enum to get the column index for easier (and readable) access
	public enum BaseCSVColumns {
		AchievementType,
		ID,
		RequiredAmount,
		RewardValue,
		Accumulative,
		LocType,
	}

	public virtual void Init(string[] _csvData) {
		//Initialise our data here
		//Will need to adjust the basecsv data read out if adding more colmns
		string data = _csvData[(int)BaseCSVColumns.ID];
		id = data;

		data = _csvData[(int)BaseCSVColumns.RequiredAmount];
		requiredAmount = data.ParseInt();

		data = _csvData[(int)BaseCSVColumns.RewardValue];
		rewardValue = data.ParseInt();

		data = _csvData[(int)BaseCSVColumns.Accumulative];
		isAccumulative = data.ToLower() == "y";

		localisationID = _csvData[(int)BaseCSVColumns.LocType].ParseEnum<LocIDs>();
		UpdateRemoteVariables();
	}

	public virtual void Refresh(bool _showHeader = true) {
		if (achievementState == AchievementState.NotAchieved) {
			if (savedAmount >= requiredAmount) {
				SetComplete(_showHeader);
			}
		}
	}

	/// <returns>The description.</returns>
	public virtual string DisplayString {
		get {
			string data = LocManager.instance.Get(localisationID);
			return data.Replace("#", requiredAmount.ToString());
		}
	}
	//Formula for the UI bar, saved amount / required amount
	public virtual float FillProgress {
		get {
			if (isAccumulative) {
				return (float)savedAmount / requiredAmount;
			}
			else {
				return AchievementState == AchievementState.NotAchieved ? 0f : 1f;
			}
		}
	}
	#region save data loading and saving
	//So wierd, but this allows us to send the BaseData struct along with any other derived classes data in one big json string
	public virtual void ReadSaveData(string _serializedData) {
		AchievementSaveData data = JsonUtility.FromJson<AchievementSaveData>(_serializedData);
		//Read and process all of the base data first
		achievementState = data.achievementState.ParseEnum<AchievementState>();
		savedAmount = data.savedAmount;
	}

	public virtual string Serialize() {
		AchievementSaveData data = new AchievementSaveData();
		data.RegisterBaseSaveData(this);
		return JsonUtility.ToJson(data);
	}
	#endregion
	public virtual void UpdateRemoteVariables() {

	}

	public virtual void SetComplete(bool _showHeader = true) {
		achievementState = AchievementState.AchievedButNotSeen;
		savedAmount = requiredAmount;
		Dictionary<string, object> eventParameters = new Dictionary<string, object>();
		eventParameters.Add("Achievement Name", DisplayString);
		AnalyticsManager.PayloadCustomEvent("Achievement Unlocked", eventParameters);
		if (_showHeader) {
			UIManager.UI_AchievementsUnlock.UnlockAchievemnt(this);
		}
		if (GameManager.IsCurrentGameState (GameState.Menu)) {
			UIManager.UI_MainMenu.CheckForAchievementAlert();
		}
	}

	public void SetAchievementState(AchievementState _state) {
		achievementState = _state;
	}

	public void ReadSaveData(AchievementSaveData _saveData) {
		achievementState = _saveData.achievementState.ParseEnum<AchievementState>();
	}
}

public class AchievementSaveData {
	public string achievementState;
	public int savedAmount;
	//Prepare the save data, similar to the chip data but less to serialize
	public AchievementSaveData() {
		
	}

	public void RegisterBaseSaveData(Achievement _achievement) {
		achievementState = _achievement.AchievementState.ToString();
		savedAmount = _achievement.savedAmount;
	}
}
