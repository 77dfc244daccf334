/*
 * Holds leaderboard fields on a scene-wide singleton. In Awake each leaderboard's ID is set to its
 * field name. The getters choose the demo or full leaderboards by build type, finding region
 * leaderboards by building the field name from the region number.
 */
using TordeRel;
using UnityEngine;
using System.Collections.Generic;
using TordeRel.GamersNetwork;
using System;
using System.Reflection;

public class Leaderboards : SingletonMonoBehaviour<Leaderboards>
{

	public BridgeLeaderboard BCP_Region0Total;
	public BridgeLeaderboard BCP_Region1Total;
	public BridgeLeaderboard BCP_Region2Total;
	public BridgeLeaderboard BCP_Region3Total;
	public BridgeLeaderboard BCP_OverallHighscore;
	
	public BridgeLeaderboard BCP_Region0Total_Demo;
	public BridgeLeaderboard BCP_Region1Total_Demo;
	public BridgeLeaderboard BCP_OverallHighscore_Demo;
	
	public BridgeLeaderboard GetOverallLeadeboard()
	{
		if(SingletonInitializationBehaviour<TordeRelApplication>.instance.isDemoVersion)
		{
			return BCP_OverallHighscore_Demo;
		}
		else
		{
			return BCP_OverallHighscore;
		}
	}
	
	public BridgeLeaderboard GetRegionLevelLeaderboard(int region)
	{
		Type t = GetType();
		FieldInfo fieldInfo;
		
		if(SingletonInitializationBehaviour<TordeRelApplication>.instance.isDemoVersion)
		{
			// Only regions 0 and 1 have demo fields. Region 2 in a demo build builds the name
			// "BCP_Region2Total_Demo", finds no field and returns null. Full builds cover regions
			// 0 to 3.
			fieldInfo = t.GetField(string.Format("BCP_Region{0}Total_Demo", region));
			
		}
		else
		{

			fieldInfo = t.GetField(string.Format("BCP_Region{0}Total", region));
		}
		
		if(fieldInfo == null)
			return null;
		
		return (BridgeLeaderboard)fieldInfo.GetValue(this);
	}

	override protected void Awake ()
	{
		if(enabled)
		{
			base.Awake();

			// The IDs are assigned only when the component is enabled at wake time; otherwise each
			// MemberName stays unset.
			MemberNames.Set(this);
		}
	}

	public List<BridgeLeaderboard> GetLeaderboardList()
	{
		// Returns every public leaderboard field, demo and full entries alike.
		return MemberList.GetPublicMembersOfType<BridgeLeaderboard>(this);
	}
}
