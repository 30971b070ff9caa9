using System;
using System.IO;
#if UNITY_IOS
#endif
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

public class PTCloudFile
{
    static private PTModuleLog s_Log = PTModuleLog.Create("PTCloudFile");

    public enum State
    {
        Unknown,
        NoData,
        DataExists,
    }

    public const ConflictResolutionStrategy c_conflictResolutionStrategy = ConflictResolutionStrategy.UseUnmerged;

    public static State StateOnBoot { get; set; }

    public static bool CanLoad
    {
        get
        {
            return true;
        }
    }

    public static bool IsSignedIn
    {
        get
        {
            return true;
        }
    }

    #region Cross-platform
    public static void Init()
    {
    }

    public static void Save(string fileName, MemoryStream ms, System.Action callback = null)
    {
        Save(fileName, ms.ToArray(), callback);
    }

    public static void Save(string fileName, byte[] data, System.Action callback = null)
    {
        MemoryStream encryptedResult = PTDataEncryption.Encrypt(data, ref s_header) as MemoryStream;
        Platform_Specific_Save(fileName, encryptedResult, callback);
    }

    public static MemoryStream LoadToMemoryStream(string fileName)
    {
        MemoryStream loaded = Platform_Specific_Load(fileName);
        return PTDataEncryption.Decrypt(loaded, ref s_header) as MemoryStream;
    }

    public static void SetMigrated()
    {
        s_header.m_origin = PTFile.Header.SavedataOrigin.Migrated;
    }

    public static void Delete(string fileName)
    {
        Platform_Specific_Delete(fileName);
    }
    #endregion
    #region Platform Specific
    private static void Platform_Specific_Save(string fileName, MemoryStream ms, System.Action cb = null)
    {
        s_queuedCloudSaveData = ms.ToArray();
        RequestCloudSaveWrite();
        if ( cb != null )
            cb();
    }

    private static MemoryStream Platform_Specific_Load(string fileName)
    {
        byte[] savedData = s_retrievedCloudSaveData;

        if ( savedData != null && savedData.Length > 0 )
        {
            return new MemoryStream( s_retrievedCloudSaveData );
        }

        return null;
    }

    private static void Platform_Specific_Delete(string fileName)
    {
        RequestCloudSaveDelete();
    }
    #endregion

    static byte[] s_queuedCloudSaveData = null;

    public static void SetRetrievedCloudSave(byte[] data)
    {
        s_retrievedCloudSaveData = data;
    }

    static byte[] s_retrievedCloudSaveData = null;

    public static void RequestCloudSaveWrite()
    {
        try
        {
#if UNITY_ANDROID
            if ( PlayGamesPlatform.Instance.SavedGame != null && GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
            {
                PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution("savedata.dat", DataSource.ReadCacheOrNetwork, c_conflictResolutionStrategy, CloudSaveOpenedForSave );
            }
#endif
        }
        catch (System.Exception)
        {
        }
    }

    private static void CloudSaveOpenedForSave(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        try
        {
#if UNITY_ANDROID
            if(status == SavedGameRequestStatus.Success && PlayGamesPlatform.Instance.SavedGame != null)
            {
                byte[] data = s_queuedCloudSaveData;

                SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder()
                    .WithUpdatedDescription("Saved Game at " + DateTime.Now);

                SavedGameMetadataUpdate updatedMetadata = builder.Build();
                PlayGamesPlatform.Instance.SavedGame.CommitUpdate(game, updatedMetadata, data, CloudSaveWritten);
            }
            else
            {
            }
#endif
        }
        catch (System.Exception)
        {
        }
    }

    private static void CloudSaveWritten(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        if(status == SavedGameRequestStatus.Success)
        {
        }
        else
        {
        }
    }

    public static void RequestCloudSaveDelete()
    {
#if UNITY_ANDROID
        if(GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated() == true)
        {
            PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution("savedata.dat", DataSource.ReadCacheOrNetwork, c_conflictResolutionStrategy, CloudSaveOpenedForDelete);
        }
#endif
    }

    private static void CloudSaveOpenedForDelete(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            #if UNITY_ANDROID
            GooglePlayGames.PlayGamesPlatform.Instance.SavedGame.Delete(game);
            #endif
        }
        else
        {
        }
    }

    private static PTFile.Header s_header = new PTFile.Header();

    private static System.Action OnSignInComplete;
}
