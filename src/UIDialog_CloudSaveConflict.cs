/*
 * Lets the player settle a conflict between two cloud saves, with the fields named as iCloud and
 * CloudKit. Open fills one column from the conflicted save info and the other from the current
 * cloud save info, and highlights the save that is further along. Each Take method hands
 * PTCloudSaveManager.ChooseCloudConflict a callback that settles the conflict for "savedata.dat".
 * The CloudKit path marks the file as migrated before resolving. The iCloud path first loads the
 * decrypted conflict file into the live save data and only then resolves.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using System.Globalization;
using System.IO;
using TMPro;

public class UIDialog_CloudSaveConflict : PTUIDialogBase 
{
    // -------------------------------------------------------------------------
    [SerializeField]
    [FormerlySerializedAs("m_cloudSaveLevelDisplay")]
    private UISaveConflictLevelDisplay m_iCloudSaveLevelDisplay;

    /// <summary>
    /// FormerlySerializedAs lets data saved under the old field name still load into this field.
    /// </summary>
    [SerializeField]
    [FormerlySerializedAs("m_cloudSaveTimeStamp")]
    private TextMeshProUGUI m_iCloudSaveTimeStamp;

    [SerializeField]
    [FormerlySerializedAs("m_cloudSaveDevice")]
    private TextMeshProUGUI m_iCloudSaveDevice;

    [SerializeField]
    [FormerlySerializedAs("m_cloudSaveCurrencies")]
    private TextMeshProUGUI m_iCloudSaveCurrencies;

    [SerializeField]
    [FormerlySerializedAs("m_localSaveLevelDisplay")]
    private UISaveConflictLevelDisplay m_cloudKitSaveLevelDisplay;

    [SerializeField]
    [FormerlySerializedAs("m_localSaveTimeStamp")]
    private TextMeshProUGUI m_cloudKitSaveTimeStamp;

    [SerializeField]
    [FormerlySerializedAs("m_localSaveDevice")]
    private TextMeshProUGUI m_cloudKitSaveDevice;

    [SerializeField]
    [FormerlySerializedAs("m_localSaveCurrencies")]
    private TextMeshProUGUI m_cloudKitSaveCurrencies;

    [SerializeField]
    [FormerlySerializedAs("m_useCloudButton")]
    private UINavButton m_useCloudKitButton;

    [SerializeField]
    [FormerlySerializedAs("m_useLocalButton")] 
    private UINavButton m_useIcloudButton;

    // -------------------------------------------------------------------------
    public override void Open()
    {
        base.Open();

        PTCloudSaveManager.SaveInfo iCloudSaveInfo = PTCloudSaveManager.GetConflictedCloudSaveInfo();
        m_iCloudSaveLevelDisplay.Setup(iCloudSaveInfo.knightName, iCloudSaveInfo.level, iCloudSaveInfo.xpWithinLevel);
        // The "g" format gives the short date and short time in the player's culture.
        m_iCloudSaveTimeStamp.text = iCloudSaveInfo.timeStamp.ToString("g", CultureInfo.CurrentCulture);
        m_iCloudSaveDevice.text = iCloudSaveInfo.device;
        m_iCloudSaveCurrencies.text = GameText.GetDualCurrencyString(iCloudSaveInfo.hardCurr, iCloudSaveInfo.softCurr);

        PTCloudSaveManager.SaveInfo cloudKitSaveInfo = PTCloudSaveManager.GetCloudSaveInfo();
        m_cloudKitSaveLevelDisplay.Setup(cloudKitSaveInfo.knightName, cloudKitSaveInfo.level, cloudKitSaveInfo.xpWithinLevel);
        m_cloudKitSaveTimeStamp.text = cloudKitSaveInfo.timeStamp.ToString("g", CultureInfo.CurrentCulture);
        m_cloudKitSaveDevice.text = cloudKitSaveInfo.device;
        m_cloudKitSaveCurrencies.text = GameText.GetDualCurrencyString(cloudKitSaveInfo.hardCurr, cloudKitSaveInfo.softCurr);
    
        // Hightlight the most "advanced" save
        int advancedBy = 0;
        if (iCloudSaveInfo.level > cloudKitSaveInfo.level) { advancedBy = 1; }
        if (iCloudSaveInfo.level < cloudKitSaveInfo.level) { advancedBy = -1; }
        if (advancedBy == 0) 
        {
            if (iCloudSaveInfo.xpWithinLevel > cloudKitSaveInfo.xpWithinLevel) { advancedBy = 1; }
            if (iCloudSaveInfo.xpWithinLevel < cloudKitSaveInfo.xpWithinLevel) { advancedBy = -1; }
        }
        m_useCloudKitButton.SetHighlighted(advancedBy == 1);
        m_useIcloudButton.SetHighlighted(advancedBy == -1);
    }

    // -------------------------------------------------------------------------
    public void TakeCloudKitSave()
    {
        // All the work runs in the callback passed to ChooseCloudConflict.
        PTCloudSaveManager.ChooseCloudConflict(() =>
        {
            PTCloudFile.SetMigrated();
            PTCloudFileMigration.ResolveConflict("savedata.dat");
        });
    }

    // -------------------------------------------------------------------------
    public void TakeiCloudSave()
    {
        PTCloudSaveManager.ChooseCloudConflict(() =>
        {
            // Take the conflict file as our current save file
            MemoryStream conflictedFile = PTCloudFileMigration.GetConflictFile("savedata.dat");
            
            // The conflict file is decrypted before it is handed to the save data.
            Stream decryptedData = PTDataEncryption.Decrypt(conflictedFile);

            var loadedSaveData = GameData.GetInstance().GetSaveData();
            loadedSaveData.OnCloudKitLoaded(decryptedData as MemoryStream);

            // The conflict is resolved only after its file has been read and loaded.
            PTCloudFileMigration.ResolveConflict("savedata.dat");
        });
    }
}
