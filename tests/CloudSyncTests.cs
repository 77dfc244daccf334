/*
 * Checks the cloud sync handler end to end, using temporary folders for each device's local
 * storage and for the cloud container. StartDevice resets Host onto a device folder and builds the
 * handler, plug-in and dialog on one object. The static iCloudContainer.path decides whether a
 * cloud is present, and tests change it between frames. Write and Call read the Async_Call result
 * as soon as the call returns. The last tests check the tail format and CloudHistory directly.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using RentaTix;
using UnityEngine;
using Xunit;

public class CloudSyncTests
{
	static string NewFolder()
	{
		// The "N" format gives 32 hex digits with no hyphens, so each call returns a fresh folder
		// and tests never share files.
		string path = Path.Combine(Path.GetTempPath(), "cloud-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(path);
		return path;
	}

	static byte[] Bytes(string text) { return Encoding.UTF8.GetBytes(text); }

	static string Content(string file)
	{
		// The tail is stripped before decoding, so assertions compare only the saved text, whether
		// or not the file carries a tail.
		return Encoding.UTF8.GetString(ContentWithTail.GetContentWithTailOrWithout(File.ReadAllBytes(file)).content);
	}

	/// <summary>
	/// Starts one device: a new player over its own folder, with the handler, the plug-in and the
	/// dialog on one object, initialized as FileSystem would.
	/// </summary>
	static iCloudFileSystemHandler StartDevice(string folder)
	{
		// Passing the folder makes it this device's local storage, as the later reads of
		// folder/save.dat show; the cloud path is static and is not reset here.
		Host.Reset(folder);
		var go = new GameObject("Cloud");
		go.AddComponent<Prime31ICloud>();
		go.AddComponent<iCloudDialog>();
		// The JSON fills the handler's serialized masterFile field, which names the file the sync
		// works on.
		var handler = Inspector.Add<iCloudFileSystemHandler>(go, "{\"masterFile\": \"save.dat\"}");
		handler.Initialize(new Async_Call());
		return handler;
	}

	static RentaTixActionResult Write(iCloudFileSystemHandler handler, string text)
	{
		return Call(c => handler.WriteAllBytes("save.dat", Bytes(text), c));
	}

	static RentaTixActionResult Call(Action<Async_Call> call)
	{
		// The result is read right after the call returns, so this helper suits only calls that
		// answer before they return.
		var container = new Async_Call();
		call(container);
		return container.result;
	}

	[Fact]
	public void TheSecondDeviceKeepsTheCloudSaveThroughTheDialog()
	{
		string cloud = NewFolder();
		// The cloud path is set before any device starts, so both devices see the same container
		// from their first frame.
		iCloudContainer.path = cloud;
		var first = StartDevice(NewFolder());
		Host.RunUntil(() => first.IsInitialized());
		Assert.Equal(RentaTixActionResult.Ok, Write(first, "first device"));
		// A write through the handler stores a tail after the content in the cloud copy, while
		// Content still reads back only the text.
		Assert.NotNull(ContentWithTail.GetContentWithTailOrWithout(File.ReadAllBytes(Path.Combine(cloud, "save.dat"))).tail);
		Assert.Equal("first device", Content(Path.Combine(cloud, "save.dat")));

		string second = NewFolder();
		// This local file is written without a tail and differs from the cloud save, so the second
		// device has a conflict to settle.
		File.WriteAllBytes(Path.Combine(second, "save.dat"), Bytes("second"));
		StartDevice(second);
		Assert.True(Host.RunUntil(() => Host.controls.Any(c => c.text == "Keep the cloud save")));
		// "second" is 6 UTF-8 bytes, which is the size the dialog shows for this device's copy.
		Assert.Contains(Host.controls, c => c.text == "This device: ? ? ? 6 bytes");

		Assert.True(Host.Click("Keep the cloud save"));
		// The extra frame lets the choice take effect before both copies are read.
		Host.Frame();

		Assert.Equal("first device", Content(Path.Combine(second, "save.dat")));
		Assert.Equal("first device", Content(Path.Combine(cloud, "save.dat")));
	}

	[Fact]
	public void ACloudSaveInTheHistoryIsOverwrittenWithoutADialog()
	{
		string cloud = NewFolder();
		iCloudContainer.path = cloud;
		string folder = NewFolder();
		var device = StartDevice(folder);
		Host.Frame();
		// This write by the device itself is what puts the cloud save into the history.
		Write(device, "saved");
		var newer = new ContentWithTail { content = Bytes("newer") };
		// The replacement local file gets a tail of its own, so it counts as a newer save from
		// this device rather than a plain file.
		newer.SetLocalTail();
		File.WriteAllBytes(Path.Combine(folder, "save.dat"), newer.contentWithTail);

		device.CloudChanged();
		Host.Frames(3);

		// The cloud copy now holds the newer local text, and no conflict dialog was raised.
		Assert.Equal("newer", Content(Path.Combine(cloud, "save.dat")));
		Assert.DoesNotContain(Host.controls, c => c.text == "Keep the cloud save");
		// Writing again after the sync still reaches the local file.
		Write(device, "saved");
		Assert.Equal("saved", Content(Path.Combine(folder, "save.dat")));
	}

	[Fact]
	public void EachFileCallAnswersAndTheContainerIsLeftAloneWhileTheCloudIsAway()
	{
		string cloud = NewFolder();
		iCloudContainer.path = cloud;
		string folder = NewFolder();
		var device = StartDevice(folder);
		Host.RunUntil(() => device.IsInitialized());
		Write(device, "saved");

		// A second write of the same text still answers Ok.
		Assert.Equal(RentaTixActionResult.Ok, Write(device, "saved"));
		var read = new Async_Get();
		device.ReadAllBytes("save.dat", read);
		Assert.Equal(Bytes("saved"), read.bytes);
		var missing = new Async_Get();
		device.ReadAllBytes("missing.dat", missing);
		Assert.Equal(RentaTixActionResult.Error, missing.result);
		Assert.Equal(RentaTixActionResult.Ok, Call(c => device.WriteAllBytes("copy.dat", Bytes("saved"), c)));
		Assert.True(File.Exists(Path.Combine(folder, "copy.dat")));
		// Deleting and then rewriting copy.dat checks that a delete does not stop the name being
		// created again.
		Call(c => device.Delete("copy.dat", c));
		Call(c => device.WriteAllBytes("copy.dat", Bytes("saved"), c));
		Assert.True(File.Exists(Path.Combine(folder, "copy.dat")));
		// Deleting a file that does not exist still answers Ok.
		Assert.Equal(RentaTixActionResult.Ok, Call(c => device.Delete("missing.dat", c)));
		Directory.CreateDirectory(Path.Combine(folder, "levels"));
		Assert.Equal(RentaTixActionResult.Ok, Call(c => device.DirectoryDelete("levels", c)));

		Directory.CreateDirectory(Path.Combine(folder, "levels"));
		File.WriteAllBytes(Path.Combine(folder, "levels", "a.dat"), Bytes("local only"));
		// With the cloud path cleared, the next directory delete must act only on local storage.
		iCloudContainer.path = null;
		Host.Frame();
		Assert.Equal(RentaTixActionResult.Ok, Call(c => device.DirectoryDelete("levels", c)));
		Assert.False(Directory.Exists(Path.Combine(folder, "levels")));
		// The cloud save is untouched even though a local delete ran while the cloud was away.
		Assert.True(File.Exists(Path.Combine(cloud, "save.dat")));

		// An empty master file name is passed to a sync that is started now, and writes must keep
		// answering Ok afterwards.
		device.masterFile = "";
		device.StartSyncronization(TordeRel.Coroutines.CustomCoroutines.SyncMode.StartNowSkipIfAlreadyRunning);
		Host.Frame();
		Assert.Equal(RentaTixActionResult.Ok, Write(device, "after a sync"));
	}

	[Fact]
	public void ACloudSaveThatAppearsAfterStartIsTakenWhenNoLocalCopyExists()
	{
		// The device starts with no cloud at all, so it has no cloud save to compare against.
		iCloudContainer.path = null;
		string folder = NewFolder();
		var device = StartDevice(folder);
		Host.RunUntil(() => device.IsInitialized());
		string cloud = NewFolder();
		var saved = new ContentWithTail { content = Bytes("from the cloud") };
		saved.SetLocalTail();
		File.WriteAllBytes(Path.Combine(cloud, "save.dat"), saved.contentWithTail);

		// The cloud appears only after start, holding a tailed save, and the device has no local
		// save.dat, so it takes the cloud copy.
		iCloudContainer.path = cloud;
		Host.Frames(3);

		Assert.Equal("from the cloud", Content(Path.Combine(folder, "save.dat")));
	}

	[Fact]
	public void TailsRoundTripAndAFileWithoutOneIsContentOnly()
	{
		var saved = new ContentWithTail { content = Bytes("bridge"), tail = new Tail { contentChecksum = 7, timestamp = DateTime.UtcNow, deviceName = new string('d', 100) } };

		var read = ContentWithTail.GetContentWithTailOrWithout(saved.contentWithTail);
		// Bytes with no tail must come back as content only, with a null tail.
		var plain = ContentWithTail.GetContentWithTailOrWithout(Bytes("bridge"));

		Assert.Equal(Bytes("bridge"), read.content);
		Assert.Equal(7u, read.tail.contentChecksum);
		Assert.Equal(saved.tail.timestamp, read.tail.timestamp);
		Assert.Equal(new string('d', 64), read.tail.deviceName);
		Assert.Null(plain.tail);
		Assert.Equal(Bytes("bridge"), plain.content);
	}

	[Fact]
	public void TheHistoryFindsUpdatedChecksumsAndForgetsTheOldestPastTwenty()
	{
		// Host is reset without a folder so the history starts empty, as the first assertion
		// confirms.
		Host.Reset();
		var start = new DateTime(2026, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		// Every tail has checksum 99 and differs only in timestamp, so entries are told apart by
		// more than the checksum.
		Tail TailAt(int minute) { return new Tail { contentChecksum = 99, timestamp = start.AddMinutes(minute), deviceName = "d" }; }

		Assert.False(CloudHistory.ContainsChecksum("save.dat", TailAt(0)));
		// Minutes 0 to 20 make 21 updates; with a limit of twenty, the entry for minute 0 is
		// dropped and minutes 1 to 20 stay.
		for (int i = 0; i <= 20; i++)
			CloudHistory.UpdateChecksum("save.dat", TailAt(i));

		Assert.False(CloudHistory.ContainsChecksum("save.dat", TailAt(0)));
		Assert.True(CloudHistory.ContainsChecksum("save.dat", TailAt(1)));
		Assert.True(CloudHistory.ContainsChecksum("save.dat", TailAt(20)));
		// The history is kept per file name, so the same tail is not found under other.dat.
		Assert.False(CloudHistory.ContainsChecksum("other.dat", TailAt(20)));
	}
}
