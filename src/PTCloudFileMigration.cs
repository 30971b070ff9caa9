/*
 * Loads a cloud save file once the backend and analytics services are ready, and reports the
 * result through a single stored callback. LoadCloudFile polls each frame through PTGameUpdate,
 * first for the service start and valid server settings, then for an enrollment reply, waiting up
 * to two seconds at each stage. It then queues loadData on the main thread. loadData claims
 * s_onLoaded and runs LoadPhase3, which records an analytics event and reports whether s_cloudData
 * holds the file. Conflict data is kept per filename in s_cloudConflictData until ResolveConflict
 * removes it.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections.Generic;
using System.Security.Cryptography;
using DeltaDNA;

public class PTCloudFileMigration
{
    static private PTModuleLog s_Log = PTModuleLog.Create("PTCloudFileMigration");

    const float sk_saveGraceTimer = 0.5f;
    static System.Action<bool> s_onLoaded;
    const int sk_arbitraryMinimumFileSize = 10 * 1024; // 10kb

    private static float s_saveTimer = 0.0f;
    private static MemoryStream s_saveData = null;
    private static bool s_isSaving = false;

    // This represents how far into the migration this particular device has moved
    public enum MigrationPhase
    {
        NotEnrolled,    // This represents a user that was not enrolled into cloud save
        Phase1,         // Cloud save for all is on, We read from iCloud and CloudKit and compare them
        Phase2,         // We read from CloudKit and compare it to iCloud
        Phase3,         // We only use CloudKit, iCloud is removed and no files are being written
        Count
    };

    public static bool CanLoad
    {
        get
        {
            // True only when no save is in flight, no save data is pending, and the grace timer
            // has run out.
            return !s_isSaving && s_saveData == null && s_saveTimer <= 0.0f;
        }
    }

    static MigrationPhase CurrentEnrolledPhase
    {
        get
        {
            // Always NotEnrolled, so RequiresSignIn is always false.
            return MigrationPhase.NotEnrolled;
        }
    }

    public static bool RequiresSignIn
    {
        get
        {
            return CurrentEnrolledPhase != MigrationPhase.NotEnrolled;
        }
    }

    #region Resolve Conflicts
    static Dictionary<string, byte[]> s_cloudConflictData = new Dictionary<string, byte[]>();

    public static bool HasConflict(string filename)
    {
        return s_cloudConflictData.ContainsKey(filename);
    }

    public static MemoryStream GetConflictFile(string filename)
    {
        return null;
    }

    public static void ResolveConflict(string filename)
    {
        if(s_cloudConflictData.ContainsKey(filename))
        {
            s_cloudConflictData.Remove(filename);
        }
    }
    #endregion

    static Dictionary<string, byte[]> s_cloudData = new Dictionary<string, byte[]>();

    public static MemoryStream GetLoadedCloudFile(string filename)
    {
        return null;
    }

    /// <summary>
    /// With no network this returns at once, and onLoaded is not called. Each wait stage
    /// unsubscribes itself before scheduling the next, so no stage runs twice.
    /// </summary>
    public static void LoadCloudFile(string filename, System.Action<bool> onLoaded)
    {
        float timer = 2.0f;

        bool hasReceivedEnrollment = false;

        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }

        System.Action waitForDDNA = null;
        System.Action waitForEnrolment = null;
        System.Action loadData = null;

        if (!BackEnd.IsInitialised())
        {
            BackEnd.GetInstance().Init();
        }

        waitForDDNA = () =>
        {
            // Uses unscaled time so the two-second limit holds even when the time scale is changed
            // or zero.
            timer -= Time.unscaledDeltaTime;
            if ( timer <= 0.0f )
            {
                PTGameUpdate.OnUpdate -= waitForDDNA;
                PTGameUpdate.RunOnMainThread += loadData;
            }
            else if ( DDNA.Instance.HasStarted && ServerSettingsInterface.GetInstance().HasValidSettings() )
            {
                PTGameUpdate.OnUpdate -= waitForDDNA;

                // The enrollment reply only sets the flag; waitForEnrolment picks it up on a later
                // frame.
                DDNACampaignManager.GetInstance().OnRequestLoadCloudFile((bool b, ServerVariable v) =>
                {
                    hasReceivedEnrollment = true;
                });

                // Resets the budget so the enrollment wait gets its own two seconds.
                timer = 2.0f;
                PTGameUpdate.OnUpdate += waitForEnrolment;
            }
        };

        waitForEnrolment = () =>
        {
            timer -= Time.unscaledDeltaTime;
            if (timer <= 0.0f || hasReceivedEnrollment == true )
            {
                PTGameUpdate.OnUpdate -= waitForEnrolment;
                PTGameUpdate.RunOnMainThread += loadData;
            }
        };

        loadData = () =>
        {
            // Only one load may hold s_onLoaded; a second load that reaches here while one is
            // pending leaves it untouched, and its own onLoaded is not called.
            if ( s_onLoaded == null )
            {
                s_onLoaded = onLoaded;
                LoadPhase3(filename);
            }
            else
            {
            }
        };

        PTGameUpdate.OnUpdate += waitForDDNA;
    }

    public static void SaveCloudFile(string filename, MemoryStream ms, System.Action callback=null)
    {
    }

    protected static string s_filename = string.Empty;
    /// <summary>
    /// Waits each frame until both sources have delivered, then keeps the first source's bytes in
    /// s_cloudData and reports success.
    /// </summary>
    private static void LoadPhase1(string filename)
    {
        byte[] iCloudData = null;
        byte[] CloudKitData = null;
        LoadICloudDocument( filename, (byte[] data) =>
        {
            iCloudData = data;
        });

        LoadCloudKitRecord( filename, (byte[] data) =>
        {
            CloudKitData = data;
        });

        System.Action update = null;
        update = () =>
        {
            // Both loaders here call back synchronously with empty arrays, so this condition is
            // already true on the first update.
            if ( iCloudData != null && CloudKitData != null )
            {
                string reason = string.Empty;
                bool match = CompareFiles( iCloudData, CloudKitData, out reason );
                s_cloudData[filename] = iCloudData;

                int version = -2;

                Analytics.GetCastedInstance().RecordEvent_CloudSaveDataLoad(CurrentEnrolledPhase.ToString(), "iCloud", match, reason, version);

                if (s_onLoaded != null)
                {
                    s_onLoaded(iCloudData != null);
                    s_onLoaded = null;
                }
                PTGameUpdate.OnUpdate -= update;
            }
        };

        PTGameUpdate.OnUpdate += update;
    }

    private static void LoadPhase2(string filename)
    {

        byte[] iCloudData = null;
        byte[] CloudKitData = null;
        LoadICloudDocument( filename, (byte[] data) =>
        {
            iCloudData = data;
        });

        LoadCloudKitRecord( filename, (byte[] data) =>
        {
            CloudKitData = data;
        });

        System.Action update = null;
        update = () =>
        {
            if ( iCloudData != null && CloudKitData != null )
            {
                string reason = string.Empty;
                bool match = CompareFiles( iCloudData, CloudKitData, out reason );
                // Unlike LoadPhase1, this keeps the second source's bytes.
                s_cloudData[filename] = CloudKitData;

                Analytics.GetCastedInstance().RecordEvent_CloudSaveDataLoad(CurrentEnrolledPhase.ToString(), "CloudKit", match, reason, -1);

                if (s_onLoaded != null)
                {
                    s_onLoaded(CloudKitData != null);
                    s_onLoaded = null;
                }
                PTGameUpdate.OnUpdate -= update;
            }
        };

        PTGameUpdate.OnUpdate += update;
    }

    private static void LoadPhase3(string filename)
    {
        s_filename = filename;

        Analytics.GetCastedInstance().RecordEvent_CloudSaveDataLoad(CurrentEnrolledPhase.ToString(), "CloudKit", false, null, -1);

        // Clears s_onLoaded before invoking it so the callback may start another load.
        if (s_onLoaded != null)
        {
            System.Action<bool> onLoaded = s_onLoaded;
            s_onLoaded = null;
            onLoaded(s_cloudData.ContainsKey(filename));
        }
    }

    private static void LoadICloudDocument( string filename, System.Action<byte[]> onComplete )
    {
        onComplete( new byte[0] );
    }

    private static void LoadCloudKitRecord( string filename, System.Action<byte[]> onComplete )
    {
        onComplete(new byte[0]);
    }

    private static string HashToString(byte[] hash)
    {
        // Each byte is written as uppercase hex without zero padding, so {0x0A, 0xFF} gives
        // "0xAFF".
        string strHash = "0x";
        foreach( Byte b in hash)
        {
            strHash += string.Format("{0:X}", b);
        }

        return strHash;
    }

    /// <summary>
    /// Always returns false with an empty reason.
    /// </summary>
    private static bool CompareFiles( byte[] firstFile, byte[] secondFile, out string reason )
    {
        bool result = false;
        reason = string.Empty;

        return result;
    }
}
