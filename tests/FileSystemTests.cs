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

		FileSystem.WriteAllBytes("saves/bridge.dat", saved, result =>
		{
			written = result;
			FileSystem.ReadAllBytes("saves/bridge.dat", (bytes, result2) => read = bytes);
		});

		Assert.True(Host.RunUntil(() => read != null));
		Assert.Equal(RentaTixActionResult.Ok, written);
		Assert.Equal(saved, read);
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "saves/bridge.dat")));
	}
}
