/*
 * Keeps the achievement entries, filled in through the inspector, on one scene-wide singleton, and
 * picks the land-completion achievement for a region and vehicle type. In demo builds that choice
 * returns the _Demo entries. BridgeAchievement.Report checks the gamers network for the
 * achievement's stored percent and sends the new value only when it is higher. After a send it
 * shows a level popup, logs an analytics event and writes a debug line. ValueBridgeAchievement
 * adds a serialized integer that code in the same assembly can read but not set.
 */
using UnityEngine;
using System.Collections.Generic;
using TordeRel;

public class Achievements : SingletonMonoBehaviour<Achievements>
{
	public ValueBridgeAchievement BCP_LandTutoriaDoneWithCar;
	public ValueBridgeAchievement BCP_LandTutoriaDoneWithTruck;
	public ValueBridgeAchievement BCP_LandNReefDoneWithCar;
	public ValueBridgeAchievement BCP_LandNReefDoneWithTruck;
	public ValueBridgeAchievement BCP_LandSReefDoneWithCar;
	public ValueBridgeAchievement BCP_LandSReefDoneWithTruck;
	public ValueBridgeAchievement BCP_LandMahootiDoneWithCar;
	public ValueBridgeAchievement BCP_LandMahootiDoneWithTruck;

	public ValueBridgeAchievement BCP_Rank1Reached;
	public ValueBridgeAchievement BCP_Rank2Reached;
	public ValueBridgeAchievement BCP_Rank3Reached;

	public ValueBridgeAchievement BCP_AllBadgesCollected;

	public ValueBridgeAchievement BCP_CloseCall;
	public ValueBridgeAchievement BCP_BigSpender;
	public ValueBridgeAchievement BCP_Monumental;
	public ValueBridgeAchievement BCP_AllLevelsWithTruckDone;

	public ValueBridgeAchievement BCP_Simulated25TimesOnSameBrdige;
	public ValueBridgeAchievement BCP_LevelDoneButAtLeastOneElementBroke;
	public ValueBridgeAchievement BCP_EmptyLevelSimulated;
	public ValueBridgeAchievement BCP_VehicleFlyingAtLeast5GridUnitsHigh;
	
	public ValueBridgeAchievement BCP_OneVehicleReachedTheGoalTheOtherFellApart;

	public ValueBridgeAchievement BCP_LevelPostedOnSocialMedia;

	//Demo
	public ValueBridgeAchievement BCP_LandTutoriaDoneWithCar_Demo;
	public ValueBridgeAchievement BCP_LandTutoriaDoneWithTruck_Demo;

	public ValueBridgeAchievement BCP_Rank1Reached_Demo;

	public ValueBridgeAchievement BCP_Simulated25TimesOnSameBrdige_Demo;
	public ValueBridgeAchievement BCP_LevelDoneButAtLeastOneElementBroke_Demo;
	public ValueBridgeAchievement BCP_EmptyLevelSimulated_Demo;
	public ValueBridgeAchievement BCP_VehicleFlyingAtLeast5GridUnitsHigh_Demo;
	
	public ValueBridgeAchievement BCP_OneVehicleReachedTheGoalTheOtherFellApart_Demo;

	public ValueBridgeAchievement BCP_LevelPostedOnSocialMedia_Demo;
	
	public ValueBridgeAchievement BCP_AllBadgesCollected_Demo;
	public ValueBridgeAchievement BCP_CloseCall_Demo;
	public ValueBridgeAchievement BCP_BigSpender_Demo;
	public ValueBridgeAchievement BCP_Monumental_Demo;

	/// <summary>
	/// base.Awake runs only when this component is enabled at wake time, so a disabled copy never
	/// reaches the singleton base setup.
	/// </summary>
	override protected void Awake ()
	{
		if(enabled)
		{
			base.Awake();

		}
	}

	void Start()
	{
	}

	/// <summary>
	/// Demo builds map only region 0, to the demo tutorial entry. Full builds map regions 0 to 3.
	/// Any other case falls through to null, so callers must null-check. For example, region 1 in a
	/// demo build or region 4 in a full build both return null.
	/// </summary>
	public ValueBridgeAchievement GetTruckLandAchievement(int region)
	{
		if(SingletonInitializationBehaviour<TordeRelApplication>.instance.isDemoVersion)
		{
			if(region == 0)
			return BCP_LandTutoriaDoneWithTruck_Demo;
		}
		else
		{
			switch(region)
			{
			case 0:
				return BCP_LandTutoriaDoneWithTruck;
			case 1:
				return BCP_LandNReefDoneWithTruck;
			case 2:
				return BCP_LandSReefDoneWithTruck;
			case 3:
				return BCP_LandMahootiDoneWithTruck;
			}
		}
		
		return null;
	}


	/// <summary>
	/// Uses the same region mapping as GetTruckLandAchievement, with the car entries, and returns
	/// null for the same unmapped cases.
	/// </summary>
	public ValueBridgeAchievement GetCarLandAchievement(int region)
	{
		if(SingletonInitializationBehaviour<TordeRelApplication>.instance.isDemoVersion)
		{
			if(region == 0)
			return BCP_LandTutoriaDoneWithCar_Demo;
		}
		else
		{
			switch(region)
			{
			case 0:
				return BCP_LandTutoriaDoneWithCar;
			case 1:
				return BCP_LandNReefDoneWithCar;
			case 2:
				return BCP_LandSReefDoneWithCar;
			case 3:
				return BCP_LandMahootiDoneWithCar;
			}
		}
		
		return null;
	}
}

[System.Serializable]
public class BridgeAchievement
{
	public string achievementID;
	
	/// <summary>
	/// The default of 100 reports the achievement as fully complete.
	/// </summary>
	public void Report(float percent = 100)
	{
		// Calls made while no gamers network instance exists are dropped silently. They are not
		// queued.
		if(!TordeRel.GamersNetwork.GamersNetwork.DoesInstanceExist())
			return;
		
		TordeRel.GamersNetwork.Achievement achievement = TordeRel.GamersNetwork.GamersNetwork.GetAchievement(achievementID);
		
		if(achievement == null)
			return;
		
		// Only an increase is sent. With 40 stored, Report(60) is sent. With 100 stored,
		// Report(100) does nothing, so the popup and analytics event fire once for each rise in
		// progress.
		if(achievement.percent < percent)
		{
			TordeRel.GamersNetwork.GamersNetwork.ReportAchievement(achievementID, percent);
		
			if(LevelController.DoesInstanceExist())
			{
				LevelController.Instance.ShowAchievementPopup(this);
			}
		
			Dictionary<string, string> dic = new Dictionary<string, string>();
			dic.Add("id", achievementID);
			
			Flurry.LogEvent("Achievement", dic, false);

			// The logged percent is rounded, so 33.6 prints as 34.
			Debug.Log(string.Format("Achievement: {0} {1}%", achievementID, Mathf.RoundToInt(percent)));
		}
	}
	
}

[System.Serializable]
public class ValueBridgeAchievement : BridgeAchievement
{
	[SerializeField]
	private int value;
	
	internal int Value
	{
		get { return value; }
	}
}
