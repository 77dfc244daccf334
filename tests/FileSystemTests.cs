/*
 * Drives the static FileSystem API through Host frames and checks that its callback, Sync and
 * Async forms agree on real files. The assembly attribute turns off xUnit parallel runs for every
 * test class, because Host and FileSystem state is static and shared. StartFileSystem sets the
 * component's fields before Unity runs Awake on it.
 */
using System.IO;
using System.Text;
using System.Threading.Tasks;
using RentaTix;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class FileSystemTests
{
	/// <summary>
	/// A scene object holding a FileSystem whose initializeOnAwake is set the engine's way.
	/// </summary>
	internal static FileSystem StartFileSystem()
	{
		// The object is kept inactive while the component is added, so Awake waits until
		// initializeOnAwake has been set from JSON.
		var go = new GameObject("FileSystem");
		go.SetActive(false);
		var fileSystem = go.AddComponent<FileSystem>();
		JsonUtility.FromJsonOverwrite("{\"initializeOnAwake\": true}", fileSystem);
		go.SetActive(true);
		return fileSystem;
	}

	[Fact]
	public void WrittenBytesReadBackThroughThePlayerLoop()
	{
		Host.Reset();
		StartFileSystem();
		byte[] saved = Encoding.UTF8.GetBytes("bridge 42");
		RentaTixActionResult written = RentaTixActionResult.Working;
		byte[] read = null;

		// The read is issued from inside the write callback, so it can only start after the write
		// has reported its result.
		FileSystem.WriteAllBytes("saves/bridge.dat", saved, result =>
		{
			written = result;
			FileSystem.ReadAllBytes("saves/bridge.dat", (bytes, result2) => read = bytes);
		});

		// The loop runs frames until the read callback supplies bytes; a false result means the
		// limit was reached first.
		Assert.True(Host.RunUntil(() => read != null));
		Assert.Equal(RentaTixActionResult.Ok, written);
		Assert.Equal(saved, read);
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "saves/bridge.dat")));
	}

	static T Await<T>(Task<T> task)
	{
		// Frames are run until the task finishes, so reading Result afterwards does not block the
		// test thread.
		Assert.True(Host.RunUntil(() => task.IsCompleted));
		return task.Result;
	}

	[Fact]
	public void EachOperationWorksInItsForms()
	{
		Host.Reset();
		StartFileSystem();
		Host.Frame();
		var result = RentaTixActionResult.Working;
		byte[] bridge = Encoding.UTF8.GetBytes("bridge");

		FileSystem.DirectoryCreate("levels", r => result = r);
		Assert.True(Host.RunUntil(() => result != RentaTixActionResult.Working));
		Assert.Equal(RentaTixActionResult.Ok, result);
		Assert.Equal(RentaTixActionResult.Ok, FileSystem.DirectoryExistsSync("levels"));
		Assert.Equal(RentaTixActionResult.Ok, FileSystem.WriteAllBytesSync("levels/a.dat", bridge));
		Assert.Equal(RentaTixActionResult.Ok, Await(FileSystem.ExistsAsync("levels/a.dat")));

		Assert.Equal(RentaTixActionResult.Ok, Await(FileSystemExtensions.CopyFileAsync("levels/a.dat", "levels/b.dat")));
		// After the move, b.dat must be gone and c.dat must hold the original bytes.
		Assert.Equal(RentaTixActionResult.Ok, Await(FileSystemExtensions.MoveFileAsync("levels/b.dat", "levels/c.dat")));
		Assert.Equal(RentaTixActionResult.Error, FileSystem.ExistsSync("levels/b.dat"));
		Assert.Equal(RentaTixActionResult.Ok, FileSystem.ReadAllBytesSync("levels/c.dat", out byte[] moved));
		Assert.Equal(bridge, moved);

		Assert.Equal(RentaTixActionResult.Ok, Await(FileSystem.DeleteAsync("levels/a.dat")));
		Assert.Equal(RentaTixActionResult.Error, FileSystem.ExistsSync("levels/a.dat"));
		// levels still holds c.dat at this point, so a successful delete shows that non-empty
		// directories are removed along with their files.
		Assert.Equal(RentaTixActionResult.Ok, FileSystem.DirectoryDeleteSync("levels"));
		Assert.Equal(RentaTixActionResult.Error, Await(FileSystem.DirectoryExistsAsync("levels")));
		// The Async read of the removed file reports Error in its result field.
		Assert.Equal(RentaTixActionResult.Error, Await(FileSystem.ReadAllBytesAsync("levels/c.dat")).result);
	}
}
