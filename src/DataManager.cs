/*
 * Persists goals, high scores, player color assignments and level tips as binary blobs. It uses
 * Google Play Games saved games when the local user is authenticated, and files under
 * persistentDataPath otherwise. The static Save methods only raise flags, and LateUpdate writes
 * each flagged set once and clears its flag, so many requests in one frame cause one write. Start
 * waits for Goals.Instance and for social authentication to finish, picks the storage backend,
 * then loads everything.
 */
using System;
using System.Collections;
using System.IO;
using GooglePlayGames.BasicApi.SavedGame;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;

public class DataManager : MonoBehaviour {
	private const string FILENAME_SUFFIX = ".dat";

	/// <summary>
	/// Set by the matching Save method from anywhere and consumed in LateUpdate, so writes happen
	/// only while a DataManager is running.
	/// </summary>
	private static bool needToSaveGoals = false;
	public static void SaveGoals() {
		needToSaveGoals = true;
	}

	private static bool needToSaveScores;
	public static void SaveScores() {
		needToSaveScores = true;
	}

	private static bool needToSaveColors;
	public static void SaveColors() {
		needToSaveColors = true;
	}

	private static bool needToSaveTips;
	public static void SaveTips() {
		needToSaveTips = true;
	}

	private delegate void Deserialize (BinaryReader reader);
	private delegate void Serialize (BinaryWriter writer);
	public static bool DataLoaded { get; private set; }
	public static event Action DataReloaded;

	private const string GOALS_FILENAME = "Goals.dat";
	private const string SCORES_FILENAME = "Scores.dat";
	private const string COLORS_FILENAME = "Colors.dat";
	private const string TIPS_FILENAME = "Tips.dat";

	/// <summary>
	/// Stays null unless the user was authenticated when Start ran; Save and Load choose local
	/// files whenever it is null.
	/// </summary>
	private static ISavedGameClient savedGameClient;
	/// <summary>
	/// The waits must come first: LoadAll reads Goals.Instance, and the backend choice depends on
	/// the result of authentication.
	/// </summary>
	private IEnumerator Start () {
		while (Goals.Instance == null)
			yield return null;
		while (!SocialManager.AuthenticationFinished)
			yield return null;
		if (Social.localUser.authenticated) {
			savedGameClient = PlayGamesPlatform.Instance.SavedGame;
		}
		LoadAll();
	}
	
	void LoadAll () {
		Load (GOALS_FILENAME, Goals.Instance.Deserialize);
		Load (SCORES_FILENAME, HighScores.Deserialize);
		Load (COLORS_FILENAME, LocalPlayerColorAssignments.Deserialize);
		Load (TIPS_FILENAME, LevelTips.Deserialize);
		// With saved games, the reads finish after this line runs, so DataLoaded only means
		// loading has been started; later arrivals raise DataReloaded.
		DataLoaded = true;
	}
	
	private void LateUpdate () {
		if (needToSaveGoals) {
			Save (GOALS_FILENAME, Goals.Instance.Serialize);
			needToSaveGoals = false;
		}
		if (needToSaveScores) {
			Save (SCORES_FILENAME, HighScores.Serialize);
			needToSaveScores = false;
		}
		if (needToSaveColors) {
			Save (COLORS_FILENAME, LocalPlayerColorAssignments.Serialize);
			needToSaveColors = false;
		}
		if (needToSaveTips) {
			Save (TIPS_FILENAME, LevelTips.Serialize);
			needToSaveTips = false;
		}
	}

	/// <summary>
	/// The serializer writes into memory first, and the callback below captures the finished byte
	/// array for the commit.
	/// </summary>
	private static void Save (string filename, Serialize serializer) {
		MemoryStream memoryStream = new MemoryStream();
		serializer (new BinaryWriter(memoryStream));
		byte[] bytes = memoryStream.ToArray();
		if (savedGameClient != null) {
			savedGameClient.OpenWithAutomaticConflictResolution (filename, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseUnmerged, delegate(SavedGameRequestStatus openStatus, ISavedGameMetadata openMetadata) {
				// A failed open gives no metadata, and the save is dropped; neither request status
				// is checked.
				if (openMetadata == null)
					return;
				// The description is the file name without ".dat", for example "Goals".
				savedGameClient.CommitUpdate (openMetadata, new SavedGameMetadataUpdate.Builder().WithUpdatedDescription (filename.Replace (FILENAME_SUFFIX, string.Empty)).Build(), bytes, delegate(SavedGameRequestStatus commitStatus, ISavedGameMetadata commitMetadata) {});
			});
		} else {
			string path = GetLocalFilename (filename);
			try {
				// An IOException is ignored; because the caller clears the flag anyway, the data
				// is written again only after the next Save call.
				File.WriteAllBytes (path, bytes);
			} catch (IOException) {}
		}
	}

	/// <summary>
	/// In the saved-game path each file is opened and read asynchronously, and DataReloaded fires
	/// after every blob that deserializes. In the local path, a missing file or an IOException
	/// leaves the current data untouched.
	/// </summary>
	private static void Load (string filename, Deserialize deserializer) {
		if (savedGameClient != null) {
			savedGameClient.OpenWithAutomaticConflictResolution (filename, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseUnmerged, delegate(SavedGameRequestStatus openStatus, ISavedGameMetadata metadata) {
				if (metadata == null)
					return;
				savedGameClient.ReadBinaryData (metadata, delegate(SavedGameRequestStatus readStatus, byte[] savedBytes) {
					// An empty saved game is skipped, so the deserializer never receives an empty
					// stream.
					if (savedBytes.Length == 0)
						return;
					deserializer (new BinaryReader (new MemoryStream (savedBytes, false)));
					// Saved games arrive after LoadAll has returned.
					if (DataReloaded != null)
						DataReloaded ();
				});
			});
		} else {
			string path = GetLocalFilename (filename);
			if (!File.Exists (path))
				return;
			byte[] loadedData;
			try {
				loadedData = File.ReadAllBytes (path);
			} catch (IOException) {
				return;
			}
			deserializer (new BinaryReader (new MemoryStream (loadedData, false)));
		}
	}

	private static string GetLocalFilename (string filename) {
		return Path.Combine (Application.persistentDataPath, filename);
	}
}
