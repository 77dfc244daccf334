/*
 * Declares the protobuf-net contracts of a saved bridge file: a header carrying a magic number and
 * a version, joints as 2D points, and links that name two joints by their index in joints, plus a
 * material type. BridgeConstructorSerializer sends every length-prefixed read and write through
 * one static RuntimeTypeModel shared by all of its instances.
 */
using System.Collections.Generic;
using System.IO;
using ProtoBuf;
using ProtoBuf.Meta;

public enum BridgeLinkType
{
	Road,
	Wood,
	Steel,
	Cable
}

[ProtoContract]
public class BridgeSaveDataHeader
{
	const int magic = 0x42524447;
	const int version = 1;

	[ProtoMember(1)]
	public int fileMagic;

	[ProtoMember(2)]
	public int fileVersion;

	public void SetValid()
	{
		fileMagic = magic;
		fileVersion = version;
	}

	/// <summary>
	/// Both values must match exactly, so a header of any other version, older or newer, is
	/// rejected rather than converted.
	/// </summary>
	public bool IsValid
	{
		get { return fileMagic == magic && fileVersion == version; }
	}
}

[ProtoContract]
public class BridgeJointData
{
	[ProtoMember(1)]
	public float x;

	[ProtoMember(2)]
	public float y;
}

[ProtoContract]
public class BridgeLinkData
{
	[ProtoMember(1)]
	public int jointA;

	[ProtoMember(2)]
	public int jointB;

	[ProtoMember(3)]
	public BridgeLinkType type;
}

/// <summary>
/// A saved bridge: its joints, and the links between them by joint index.
/// </summary>
[ProtoContract]
public class BridgeSaveData
{
	[ProtoMember(1)]
	public List<BridgeJointData> joints = new List<BridgeJointData>();

	[ProtoMember(2)]
	public List<BridgeLinkData> links = new List<BridgeLinkData>();
}

/// <summary>
/// The protobuf model of the bridge files.
/// </summary>
public class BridgeConstructorSerializer
{
	static readonly RuntimeTypeModel model = RuntimeTypeModel.Create();

	public void SerializeWithLengthPrefix(Stream dest, object value, System.Type type, PrefixStyle style, int fieldNumber)
	{
		model.SerializeWithLengthPrefix(dest, value, type, style, fieldNumber);
	}

	public object DeserializeWithLengthPrefix(Stream source, object value, System.Type type, PrefixStyle style, int fieldNumber)
	{
		return model.DeserializeWithLengthPrefix(source, value, type, style, fieldNumber);
	}
}
