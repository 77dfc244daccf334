/*
 * Gives each leaderboard an ID equal to the name of the field that holds it. MemberNames.Set uses
 * reflection to write every public IMemberName field's name into the object stored there.
 * MemberList gathers the values of public fields assignable to a requested type.
 */
using System;
using TordeRel.GamersNetwork;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class BridgeLeaderboard : IMemberName
{
	public string MemberName  { get; set; }
		
	public string leaderboardID
	{
		get { return MemberName; }
	}
	
	public void Report(long score)
	{
		GamersNetwork.ReportLeaderboardScore(leaderboardID, score);
	}
}

public static class MemberNames
{
	public static void Set<T>(T obj)
	{
		// Reads the fields of the compile-time type T, so every matching field must already hold
		// an object before this runs.
		foreach( var field in typeof(T).GetFields(BindingFlags.GetField | BindingFlags.Public | BindingFlags.Instance))
		{
			if(typeof(IMemberName).IsAssignableFrom(field.FieldType))
			{
				((IMemberName) field.GetValue(obj)).MemberName = field.Name;
			}
		}
	}
}


public static class MemberList
{
	public static List<T> GetPublicMembersOfType<T>(object obj)
	{
		List<T> list = new List<T>();
		// Unlike Set, this reads the fields of the object's runtime type.
		foreach( var field in obj.GetType().GetFields(BindingFlags.GetField | BindingFlags.Public | BindingFlags.Instance))
		{
			if(typeof(T).IsAssignableFrom(field.FieldType))
			{
				list.Add ((T) field.GetValue(obj));
			}
		}
		return list;
	}
}
