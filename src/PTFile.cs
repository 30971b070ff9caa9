/*
 * Stores named save files under Unity's persistent data path, encrypted through PTDataEncryption,
 * and keeps one .backup copy. Save moves any existing file to .backup before writing the new one.
 * Loading falls back to .backup when the main file is missing or fails to decrypt or verify.
 * Header holds the plain framing fields that PTDataEncryption writes and parses. GetBytes and
 * GetString convert strings to and from their raw UTF-16 code units for the string overloads.
 */
using UnityEngine;

using System;
using System.Text;
using System.IO;
using System.Security;
using System.Security.Cryptography;

public class PTFile
{
    public class Header
    {
        public static readonly byte[] sk_magicNumber = { 0xf1, 0x2e, 0xe8, 0x14, 0xde };
        /// <summary>
        /// SetCurrentVersion writes this as the save-data version; TryReadHeader reads an origin
        /// byte only from files at version 2 or above.
        /// </summary>
        public static byte sk_currentSaveDataVersion = 2;

        public byte[] m_magicNumber;        // magic number for our encrypted files
        public byte[] m_version;            // bundle version
        public byte m_savedataVersion;      // raw storage version

        public enum SavedataOrigin : byte
        {
            Unknown,
            CreatedIOS,
            CreatedTVOS,
            Migrated
        }

        /// <summary>
        /// A new Header leaves this at Unknown, the enum's zero value; TryReadHeader sets Migrated
        /// for save-data versions below 2.
        /// </summary>
        public SavedataOrigin m_origin;     // where this file originated; key to detecting cloud save conflicts

        public byte[] m_cryptoIV;           // init vector
        public byte[] m_hash;               // md5 hash of data
        /// <summary>
        /// Kept between 0 and 7: Encrypt pads to a multiple of 8 bytes, and TryReadHeader rejects
        /// other values.
        /// </summary>
        public int m_padByteCount;          // padding for encrypted data

        public Header()
        {
            this.SetMagicNumber();
            this.SetCurrentVersion();
        }

        public void SetMagicNumber()
        {
            // Makes a fresh copy, so writing into a header's bytes cannot change the shared
            // sk_magicNumber.
            m_magicNumber = new byte[sk_magicNumber.Length];
            for (int i = 0; i < sk_magicNumber.Length; ++i)
            {
                m_magicNumber[i] = sk_magicNumber[i];
            }
        }

        public void SetCurrentVersion()
        {
            PTVersionNumber ver = PTVersionNumber.GetCurrentVersionNumber();
            m_version = new byte[3];
            // Each part is cast to a byte, so parts above 255 wrap; TryReadHeader accepts only a
            // major part from 5 to 9 and minor and bugfix parts below 20.
            m_version[0] = (byte)ver.major;
            m_version[1] = (byte)ver.minor;
            m_version[2] = (byte)ver.bugfix;

            m_savedataVersion = sk_currentSaveDataVersion;
        }
    }

    public PTFile()
    {
    }

    public static String GetSavePath(String path)
    {
        // Example: save.dat becomes the persistent data path followed by /save.dat.
        String savePath = Application.persistentDataPath + "/" + path;
        return savePath;
    }

    public static Boolean FileExists(String fileName)
    {
        String fileInternalPath = GetSavePath(fileName);

        FileInfo fileInfo = new FileInfo(fileInternalPath);

        return (fileInfo.Exists);
    }

    public static Boolean Delete(String fileName)
    {
        String fileInternalPath = GetSavePath(fileName);
        // Returns true if either the file or its backup existed and was deleted.
        String backupPath = fileInternalPath + ".backup";

        Boolean deletedData = false;

        FileInfo fileInfo = new FileInfo(fileInternalPath);
        if (fileInfo.Exists)
        {
            fileInfo.Delete();
            deletedData = true;
        }

        // delete any backups in existence, too
        FileInfo backupInfo = new FileInfo(backupPath);
        if (backupInfo.Exists)
        {
            backupInfo.Delete();
            deletedData = true;
        }

        return deletedData;
    }

    public static void Save(String fileName, String data)
    {
        Save(fileName, PTFile.GetBytes(data));
    }

    public static void Save(String fileName, MemoryStream data)
    {
        Save(fileName, data.ToArray());
    }

    public static void Save(String fileName, Byte[] data)
    {
        String fileInternalPath = GetSavePath(fileName);
        String backupPath = fileInternalPath + ".backup";

        // remove the backup if it exists
        FileInfo fileInfo = new FileInfo(fileInternalPath);
        // An existing file is rotated to .backup, replacing any older backup, so the previous save
        // can still be loaded if the new file fails to decrypt.
        if (fileInfo.Exists)
        {
            FileInfo backupInfo = new FileInfo(backupPath);
            if (backupInfo.Exists)
            {
                backupInfo.Delete();
            }

            fileInfo.MoveTo(backupPath);
            fileInfo = new FileInfo(fileInternalPath); // recache, since the location in memory disappears after a move
        }

        using (Stream encryptedStream = PTDataEncryption.Encrypt(data))
        {
            using (FileStream fileStream = File.Create(fileInternalPath))
            {
                encryptedStream.CopyTo(fileStream, CopyFlags.All);
            }
        }
    }

    public static String LoadString(String fileName)
    {
        MemoryStream inputStream = PTFile.LoadInternal(fileName);
        if (inputStream != null)
        {
            // Decodes the decrypted bytes as raw UTF-16 code units, matching the string Save
            // overload; returns null if neither the file nor its backup loads.
            return GetString(inputStream.ToArray());
        }

        return null;
    }

    public static Byte[] Load(String fileName)
    {
        MemoryStream inputStream = PTFile.LoadInternal(fileName);
        if (inputStream != null)
        {
            return inputStream.ToArray();
        }

        return null;
    }

    public static MemoryStream LoadFileToMemoryStream(String fileName)
    {
        MemoryStream inputStream = PTFile.LoadInternal(fileName); // already created a memory stream
        if (inputStream != null)
        {
            inputStream.Position = 0;
        }

        return inputStream;
    }

    private static MemoryStream LoadInternal(String fileName)
    {
        String path = fileName;

        path = GetSavePath(fileName);
        // A missing file and a null from Decrypt (a hash mismatch or an exception) both fall
        // through to the backup.
        MemoryStream bArray = AttemptLoad(path);
        if (bArray == null)
        {
            String backupPath = path + ".backup";
            bArray = AttemptLoad(backupPath);
        }

        return bArray;
    }

    private static MemoryStream AttemptLoad(string filePath)
    {
        Stream bStream = null;
        FileInfo fileInfo = new FileInfo(filePath);

        if (fileInfo.Exists)
        {
            bStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
        }

        if (bStream != null)
        {
            // On the normal path, Decrypt's CryptoStream closes this FileStream when it is
            // disposed.
            Stream stream = PTDataEncryption.Decrypt(bStream); // decrypted stream returned

            // to access we need a memory stream
            MemoryStream ms = stream as MemoryStream;
            return ms;
        }

        return null;
    }

    private static PTModuleLog s_Log = PTModuleLog.Create("PTFile");

    public static Byte[] GetBytes(String str)
    {
        // Copies raw UTF-16 code units, two bytes per char, in machine byte order; for example,
        // abc becomes 6 bytes.
        Byte[] bytes = new Byte[str.Length * sizeof(Char)];
        Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
        return bytes;
    }

    public static String GetString(Byte[] bytes)
    {
        // Expects an even byte count, as GetBytes produces; 6 bytes give 3 chars.
        Char[] chars = new Char[bytes.Length / sizeof(Char)];
        Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
        return new String(chars);
    }
}
