/*
 * Saves a bridge as two protobuf messages, a header marked valid and then the bridge data, each
 * with a fixed 32-bit length prefix. Loading reads them in the same order and rejects files whose
 * header is not valid. Both methods catch and log exceptions, returning false. BridgeLinkCounter
 * starts with a zero for every BridgeLinkType.
 */
using System;

using System.IO;

using ProtoBuf;
using ProtoBuf.Meta;


public class BridgeLinkCounter : System.Collections.Generic.Dictionary<BridgeLinkType, Int32>
{
	public BridgeLinkCounter()	{ SetZero(); }
	/// <summary>
	/// Uses indexer assignment, so calling it on a filled counter resets counts without a
	/// duplicate-key error.
	/// </summary>
	public void SetZero()
	{
		foreach(BridgeLinkType linkType in Enum.GetValues(typeof(BridgeLinkType)))
			this[linkType]=0;
	}
}



public class BridgeSerializer
{
	public static bool SerializeBridge(string fileName, BridgeSaveData bridgeData)
	{
		try
		{
			// FileMode.Create replaces any existing file of this name.
			using (Stream file = File.Open(fileName, FileMode.Create))
			{
				if (file == null)
				{
					UnityEngine.Debug.LogError("Can not create bridge file:" + fileName);
					return false;
				}
				
				if (bridgeData == null)
				{
					UnityEngine.Debug.LogError("Can not save NULL bridge:" + fileName);
					return false;
				}
				
				
				BridgeSaveDataHeader header = new BridgeSaveDataHeader();
				header.SetValid();

				BridgeConstructorSerializer serializer = new BridgeConstructorSerializer();

				// The 4-byte length before each message is what lets DeSerializeBridge split the
				// header from the data.
				serializer.SerializeWithLengthPrefix(file, header, header.GetType(), PrefixStyle.Fixed32, 0);
				serializer.SerializeWithLengthPrefix(file, bridgeData, bridgeData.GetType(), PrefixStyle.Fixed32, 0);

				file.Close();
			}
		}
		catch(Exception e)
		{
			UnityEngine.Debug.LogError("Exception during SerializeBridge: " + e.Message);
			return false;
		}

		return true;
	}
	
	public static bool DeSerializeBridge(string fileName, out BridgeSaveData bridgeData)
	{
		bridgeData = null;
		
		try
		{
			using (Stream file = File.Open(fileName, FileMode.Open))
			{
				if (file == null)
				{
					UnityEngine.Debug.LogError("Can not open bridge file:" + fileName);
					return false;
				}

				BridgeSaveDataHeader header = null;
				BridgeConstructorSerializer serializer = new BridgeConstructorSerializer();
				header = (BridgeSaveDataHeader)serializer.DeserializeWithLengthPrefix(file, header, typeof(BridgeSaveDataHeader), PrefixStyle.Fixed32, 0);

				if (!header.IsValid)
				{
					UnityEngine.Debug.Log("Invalid BridgeSaveDataHeader");
					return false;
				}

				bridgeData = (BridgeSaveData)serializer.DeserializeWithLengthPrefix(file, bridgeData, typeof(BridgeSaveData), PrefixStyle.Fixed32, 0);
			}
		}
		catch(Exception e)
		{
			UnityEngine.Debug.LogError("Exception during DeSerializeBridge: " + e.Message);
		}
		// An exception while reading the data leaves bridgeData null, so this returns false.
		return bridgeData != null;
	}
}
