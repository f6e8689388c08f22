/*
 * Keeps numbered game slots and the best fame score in binary files under
 * Application.persistentDataPath. Save first rewrites the shared score file, then writes a slot as
 * a version short, a GameSaveInfo header and the GameManager body. Load reads the score file, then
 * reads the slot in that same order and passes the version to GameManager.Load. Each public save
 * or load catches and logs its own exceptions and reports failure through its return value.
 */
using UnityEngine;
using System.IO;
using System;

// Saving and Loading will have multiple files
// <PATH>/Data.hgdata: Stores the TopScore
// <PATH>/SavedGame(i).hgsave: Each game's save info
public static class SaveLoadManager
{
	/// <summary>
	/// Written as an Int16 at the start of both the slot file and Data.hgdata; Load passes the
	/// value read back to GameManager.Load.
	/// </summary>
	public const short SAVE_FILE_VERSION = 2;

	public static bool SaveFileExists(int slotIndex)
	{
        return File.Exists(SaveSlotPath(slotIndex));
    }

	public static void DeleteSaveFile(int slotIndex)
	{
		var path = SaveSlotPath(slotIndex);
		try
		{
			if (File.Exists(path))
			{
				File.Delete(path);
			}
		}
		catch (Exception ex)
		{
			Debug.LogError("Delete Game file Failed");
			Debug.LogException(ex);
		}
	}

	public static bool Save(GameManager gameManager, int slotIndex)
	{
        var success = false;
		var startTime = Time.realtimeSinceStartup;

		FileStream fileStream = null;

		try
		{
			// The top-score file is rewritten before the slot file is created, so it is updated
			// even when the slot save fails afterwards.
			SaveData(gameManager.FamePanel.TopFame);

            var saveFilePath = SaveSlotPath(slotIndex);
			fileStream = File.Create(saveFilePath);

            Debug.Log("Saving Path: " + saveFilePath);
            BinaryWriter writer = new BinaryWriter(fileStream);

            // This write order is the file layout: version, then the GameSaveInfo header, then the
            // game body. Load and LoadGameSaveInfo(int) read in exactly this order.
            writer.Write(SAVE_FILE_VERSION);

			SaveGameSaveInfo(gameManager, writer);

			gameManager.Save(writer);

			success = true;
		}
		catch (Exception ex)
		{
			Debug.LogError("Save Game Failed");
			Debug.LogException(ex, gameManager);
		}
		finally
		{
			if (fileStream != null)
                fileStream.Close();

			// Deleting the slot on any failure makes SaveFileExists report false instead of
			// pointing at a partly written file.
			if (!success)
				DeleteSaveFile(slotIndex);
		}

		var saveElapsedTime = Time.realtimeSinceStartup - startTime;
		// realtimeSinceStartup is in seconds, so it is scaled by 1000 here, while Load logs plain
		// seconds.
		Debug.Log(string.Format("Save complete in {0:F2}ms.", saveElapsedTime * 1000));

		return success;
	}

    public static bool Load(GameManager gameManager, int slotIndex)
	{
		var startTime = Time.realtimeSinceStartup;
		var success = false;

		FileStream fileStream = null;

		try
		{
            // This runs before the slot check, so the top score is restored even when the slot is
            // missing and Load returns false.
            gameManager.FamePanel.TopFame = SaveLoadManager.LoadData();

            if (File.Exists(SaveSlotPath(slotIndex)))
			{
                fileStream = GetFileStream(slotIndex);

                BinaryReader reader = new BinaryReader(fileStream);
                var saveFileVersion = reader.ReadInt16();
				var gameSaveInfo = LoadGameSaveInfo(reader);

                gameManager.Load(reader, saveFileVersion);
                // The totals are copied from the header after gameManager.Load runs, so they
                // replace any values Load assigned to these fields.
                gameManager.TotalFame = gameSaveInfo.TotalFame;
                gameManager.TotalMoney = gameSaveInfo.TotalMoney;
                gameManager.TotalKills = gameSaveInfo.TotalKills;
                gameManager.TotalBuilt = gameSaveInfo.TotalBuilt;
                gameManager.TotalQuests = gameSaveInfo.TotalQuests;
                success = true;
			}
		} 
		catch (Exception ex)
		{
			success = false;
			Debug.LogError("Load Game Failed");
			Debug.LogException(ex, gameManager);
		}
		finally 
		{
			if (fileStream != null)
                fileStream.Close();
		}

		var loadElapsedTime = Time.realtimeSinceStartup - startTime;

		Debug.Log(string.Format("Load complete in {0:F3}s.", loadElapsedTime));
		return success;
	}

	public static bool SaveData(int topScore)
	{
		var success = false;
		FileStream fileStream = null;

		var path = DataPath();
		try
		{
			fileStream = File.Create(path);

			var writer = new BinaryWriter(fileStream);

			writer.Write(SAVE_FILE_VERSION);

			writer.Write(topScore);

			success = true;
		}
		catch (Exception ex)
		{
			Debug.LogError("Save Top Score Failed");
			Debug.LogException(ex);
		}
		finally
		{
			if (fileStream != null)
                fileStream.Close();

			// After a failed write the file is removed, and LoadData then returns 0.
			if (!success)
				File.Delete(path);
		}

		return success;
	}

	public static int LoadData()
	{
		// Stays 0 when the file is missing or reading throws, for example on a file shorter than 2
		// version bytes plus 4 score bytes.
		var topScore = 0;
        FileStream fileStream = null;

		var path = DataPath();
		try
		{
			if (File.Exists(path))
			{
                fileStream = File.OpenRead(path);
                var reader = new BinaryReader(fileStream);

                var saveVersion = reader.ReadInt16();
				// We could validate the file verison here, but there's a good chance that this is empty the first time we
				// run.

				topScore = reader.ReadInt32();
			}
		}
		catch (Exception ex)
		{
			Debug.LogError("Load Top Score Failed");
			Debug.LogException(ex);
		}
		finally
		{
			if (fileStream != null)
                fileStream.Close();
		}

        return topScore;
	}

	private static FileStream GetFileStream(int slotIndex)
	{
        var saveFilePath = SaveSlotPath(slotIndex);
        Debug.Log("Loading Path: " + saveFilePath);
		// FileMode.Open throws on a missing file; Load checks first, but LoadGameSaveInfo(int)
		// does not and lets the exception through.
		return File.Open(saveFilePath, FileMode.Open);
    }

    private static void SaveGameSaveInfo(GameManager gameManager, BinaryWriter writer)
    {
        var saveInfo = new GameSaveInfo();
        saveInfo.SetValues(gameManager);
        saveInfo.Save(writer);
    }

    public static GameSaveInfo LoadGameSaveInfo(int slotIndex)
	{
		var saveFile = GetFileStream(slotIndex);
		// Only the version and header are read, not the game body; disposing the reader also
		// closes the file stream.
		using (var reader = new BinaryReader(saveFile))
		{
			var version = reader.ReadInt16();
			return LoadGameSaveInfo(reader);
		}
    }

    private static GameSaveInfo LoadGameSaveInfo(BinaryReader reader)
    {
        var saveInfo = new GameSaveInfo();
        saveInfo.Load(reader);
        return saveInfo;
    }

	private static string SaveSlotPath(int index)
	{
		// Slot 3, for example, maps to SavedGame3.hgsave in the persistent data folder.
		return string.Format("{0}/SavedGame{1}.hgsave", Application.persistentDataPath, index);
	}

	private static string DataPath()
	{
		return string.Format("{0}/Data.hgdata", Application.persistentDataPath);
	}

    // Extensions method, since Unity didn't bother to add these Writes/Reads.
    public static void Write(this BinaryWriter writer, Color32 color, bool includeAlpha = true)
    {
        // Writes 3 bytes, or 4 when includeAlpha is true.
        writer.Write(color.r);
        writer.Write(color.g);
        writer.Write(color.b);

        if (includeAlpha)
            writer.Write(color.a);
    }

    /// <summary>
    /// Must be called with the same includeAlpha as the matching Write. Without alpha the colour
    /// comes back opaque: (10, 20, 30, 128) written with includeAlpha false reads as (10, 20, 30,
    /// 255).
    /// </summary>
    public static Color32 ReadColor32(this BinaryReader reader, bool includeAlpha = true)
    {
        // C# evaluates arguments left to right, so the bytes are read as r, g, b, matching the
        // write order.
        Color32 color = new Color32(reader.ReadByte(), reader.ReadByte(), reader.ReadByte(), byte.MaxValue);
        if (includeAlpha)
            color.a = reader.ReadByte();
        return color;
    }
}
