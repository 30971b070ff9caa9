/*
 * Extends the RenleRen key-value store with a cloud copy of the same file and detects conflicts
 * between the two. Local loads cache the cloud-save timestamp kept in the local data. A cloud
 * stream passed to LoadMemoryStreamIntoCloudData is parsed into a separate RenleRen and compared
 * against that timestamp, which may set m_IsConflicted. While a conflict or a pending check
 * exists, Save writes only the local file; otherwise it uploads first and writes the local file
 * from the upload callback. SetUseCloudData resolves a conflict by either adopting the cloud copy
 * or deleting it.
 */
using UnityEngine;

using System;
using System.IO;

public class PTCloudSaveKeyValueStore : RenleRen
{
    public PTCloudSaveKeyValueStore(string strFileName)
        : base(strFileName)
    {
        m_IsConflicted = false;
        // Registers the cloud timestamp key in the base's m_nonHashedIDs list; Save writes this
        // key inside the cloud callback, after HASH_ID has already been set.
        m_nonHashedIDs.Add(CLOUD_TIME_STAMP_ID);
    }

    public override Boolean Load(MemoryStream ms)
    {
        if (base.Load(ms))
        {
            // Caches when the last cloud upload happened, as recorded in the local data, or
            // DateTime.MinValue if the key is absent; LoadMemoryStreamIntoCloudData compares cloud
            // data against this value.
            m_lastSuccessfulCloudSave = GetDateTime(CLOUD_TIME_STAMP_ID, DateTime.MinValue);
            return true;
        }

        return false;
    }

    public override Boolean Load()
    {
        if (base.Load())
        {
            // Same caching as the stream overload, after a load from the store's own file.
            m_lastSuccessfulCloudSave = GetDateTime(CLOUD_TIME_STAMP_ID, DateTime.MinValue);
            return true;
        }

        return false;
    }

    public void OnCloudKitLoaded(MemoryStream ms)
    {
        // Refreshes the cached timestamp from the current local data before comparing, so the
        // incoming stream is judged against the last upload this store recorded.
        m_lastSuccessfulCloudSave = GetDateTime(CLOUD_TIME_STAMP_ID, DateTime.MinValue);
        LoadMemoryStreamIntoCloudData(ms);
    }

    public void Save(Boolean saveToCloud)
    {
        // Nothing is written when no key has changed; SetUseCloudData sets the dirty count to
        // force a write.
        if (m_iDirtyCount > 0)
        {
            // Uploading is skipped while a conflict is unresolved or a cloud check is pending, so
            // the cloud copy stays as it is; the local file is still written.
            Boolean shouldSaveToCloud = saveToCloud && !m_IsConflicted && !m_CloudFileNeedsChecking;

            // The hash is stored before serialising, so the written data carries it.
            this.SetString(HASH_ID, this.CalculateHash());

            MemoryStream dataToSave = this.ConvertKeyValueDataToMemoryStream();
            // If serialisation yields null, neither the cloud file nor the local file is written.
            if (dataToSave == null)
            {
                return;
            }

            if (shouldSaveToCloud)
            {
                // The local timestamp is captured now, so the value later recorded as the last
                // cloud save matches the data that was uploaded, even if keys change before the
                // callback runs.
                DateTime timeStampValue = GetDateTime(TIME_STAMP_ID, DateTime.MinValue);
                PTCloudFile.Save(m_strFileName, dataToSave, () =>
                {
                    m_lastSuccessfulCloudSave = timeStampValue;
                    // Recording the timestamp changes the data, so it is serialised again and the
                    // local write is queued through PTGameUpdate.RunOnMainThread; in this branch
                    // the local file is only written from the upload callback.
                    SetDateTime(CLOUD_TIME_STAMP_ID, m_lastSuccessfulCloudSave);
                    dataToSave = this.ConvertKeyValueDataToMemoryStream();
                    PTGameUpdate.RunOnMainThread += () => 
                    { 
                        PTFile.Save(m_strFileName, dataToSave);
                    };
                });
            }
            else
            {
                PTFile.Save(m_strFileName, dataToSave);
            }
        }
    }

    public void RemoveCloudData()
    {
        PTCloudFile.Delete(m_strFileName);
        // Drops the cached cloud copy and the conflict flag; resetting the stored cloud timestamp
        // to DateTime.MinValue means a later cloud stream with any real timestamp compares as
        // different.
        m_cloudData = null;
        m_IsConflicted = false;

        m_lastSuccessfulCloudSave = DateTime.MinValue;
        this.SetDateTime(CLOUD_TIME_STAMP_ID, m_lastSuccessfulCloudSave);
    }

    public void SetCloudSaveNeedsChecking()
    {
        m_CloudFileNeedsChecking = true;
    }

    public void SetCloudSaveStatusKnown()
    {
        m_CloudFileStatusUnknown = false;
    }

    public void SetCloudSaveStatusUnknown()
    {
        m_CloudFileStatusUnknown = true;
    }

    public void CheckCloudSaveIfNeedsChecking()
    {
        // Checks run only when requested and while the cloud status is known;
        // m_CloudFileStatusUnknown starts false, so the status counts as known until
        // SetCloudSaveStatusUnknown is called.
        if (m_CloudFileNeedsChecking && !m_CloudFileStatusUnknown)
        {
            if (PTCloudFile.CanLoad)
            {
                // The flag is cleared before loading, so a null stream is not retried until
                // SetCloudSaveNeedsChecking is called again.
                m_CloudFileNeedsChecking = false;

                MemoryStream cloudSaveDataMemoryStream = PTCloudFile.LoadToMemoryStream(m_strFileName);

                if (cloudSaveDataMemoryStream == null)
                {
                    Debug.Log("GPGS Cloud Save: Memory stream is null, returning");
                    return;
                }

                this.LoadMemoryStreamIntoCloudData(cloudSaveDataMemoryStream);
            }
        }
    }

    public void LoadMemoryStreamIntoCloudData(MemoryStream ms)
    {
        // Cloud data goes into a separate store with an empty file name, leaving m_Data untouched
        // until SetUseCloudData adopts it.
        m_cloudData = new RenleRen(string.Empty);

        m_cloudData.Load(ms);

        Int32 iNumKeys = m_cloudData.GetNumKeys();
        if (iNumKeys > 0)
        {
            Debug.Log("*** Cloud data loaded (" + iNumKeys + " keys)");
        }
        else
        {
            Debug.Log("*** No Keys Loaded");
        }

        // cloudkit files might be corrupt or empty
        if (m_cloudData.ContainsKey(TIME_STAMP_ID) || iNumKeys != this.GetNumKeys())
        {
            // Reached when the cloud copy has a timestamp or its key count differs from the local
            // one, which includes an empty cloud copy against non-empty local data; a missing
            // timestamp reads as DateTime.MinValue.
            DateTime cloudDataTimeStamp = m_cloudData.GetDateTime(TIME_STAMP_ID, DateTime.MinValue);

            // is the data conflicted?
            if (cloudDataTimeStamp != m_lastSuccessfulCloudSave)
            {
                Boolean isConflicted = true;

                // Example: the last cloud save was recorded at T2. A cloud stamp T1 earlier than
                // T2 with the same device name and save GUID is a stale upload of this save and
                // not a conflict. A cloud stamp T3 later than T2 is always a conflict.
                Boolean isOlderOnSameDevice = (cloudDataTimeStamp < m_lastSuccessfulCloudSave) &&
                                              (this.GetString(DEVICE_NAME_ID, String.Empty) == m_cloudData.GetString(DEVICE_NAME_ID, String.Empty)) &&
                                              (this.GetString(SAVE_GUID_ID, String.Empty) == m_cloudData.GetString(SAVE_GUID_ID, String.Empty));
                if (isOlderOnSameDevice)
                {
                    isConflicted = false;
                }

                if (isConflicted)
                {
                    // This is the only place the flag is set true; SetUseCloudData and
                    // RemoveCloudData clear it.
                    m_IsConflicted = true;
                }

            }
        }
    }

    public void SetUseCloudData(Boolean useCloudData)
    {
        m_IsConflicted = false;

        if (useCloudData && (m_cloudData != null))
        {
            // Adopts the cloud data as local. A dirty count of 1 makes Save write it, and with the
            // conflict cleared, Save(true) also uploads unless a cloud check is pending.
            m_Data = m_cloudData.GetData();   // load the cloud data into our file
            m_iDirtyCount = 1;

            m_cloudData = null;

            this.Save(true);
        }
        else
        {
            // Keeping the local data marks every key dirty, so the next Save writes it whenever
            // m_Data is non-empty; the cloud copy is then deleted.
            m_iDirtyCount = m_Data.Count;

            // delete the current cloud data
            this.RemoveCloudData();
        }
    }

    public bool IsConflicted()
    {
        return m_IsConflicted;
    }

    public RenleRen GetCloudData()
    {
        return m_cloudData;
    }

    // booleans for cloud save
    private bool m_IsConflicted;
    private bool m_CloudFileNeedsChecking;
    private bool m_CloudFileStatusUnknown;

    private DateTime m_lastSuccessfulCloudSave = DateTime.MinValue;

    private RenleRen m_cloudData;

    protected const string CLOUD_TIME_STAMP_ID = "DateTimeStampCloud";
}
