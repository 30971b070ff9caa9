/*
 * Wraps a byte payload in a framed, DES-encrypted format and unwraps it again. Encrypt writes a
 * plain header, then the zero-padded ciphertext. The header holds a magic number, a three-byte
 * bundle version, a save-data version, an origin byte, a random 8-byte IV, a pad count and an MD5
 * of the unpadded payload. Decrypt reads that header through TryReadHeader, which leaves the
 * stream at the ciphertext. It then decrypts the rest, trims the pad and returns the data only
 * when its MD5 matches. The remaining overloads only build a default PTFile.Header or wrap bytes
 * in a MemoryStream before calling the two core methods.
 */
using System;
using System.Text;
using System.IO;
using System.Security;
using System.Security.Cryptography;

public class PTDataEncryption
{
    public PTDataEncryption()
    {
    }

    public static Stream Encrypt(Byte[] unencryptedData)
    {
        PTFile.Header header = new PTFile.Header();

        return Encrypt(unencryptedData, ref header);
    }

    public static Stream Encrypt(Stream unencryptedData)
    {
        PTFile.Header header = new PTFile.Header();

        return Encrypt(unencryptedData, ref header);
    }

    /// <summary>
    /// Sizes the buffer by the stream's Length and reads from its current position, so callers pass
    /// a stream positioned at its start.
    /// </summary>
    public static Stream Encrypt(Stream unencryptedData, ref PTFile.Header header)
    {
        Byte[] bytes = new Byte[unencryptedData.Length];
        unencryptedData.Read(bytes, 0, (Int32)unencryptedData.Length);

        return Encrypt(bytes, ref header);
    }

    public static Stream Decrypt(Byte[] encryptedData)
    {
        Stream encryptedDataStream = new MemoryStream(encryptedData);

        return Decrypt(encryptedDataStream);
    }

    public static Stream Decrypt(Byte[] encryptedData, ref PTFile.Header header)
    {
        Stream encryptedDataStream = new MemoryStream(encryptedData);

        return Decrypt(encryptedDataStream, ref header);
    }

    public static Stream Decrypt(Stream encryptedData)
    {
        PTFile.Header header = new PTFile.Header();

        return Decrypt(encryptedData, ref header);
    }

    public static Boolean TryReadHeader(Stream stream, ref PTFile.Header header)
    {
        // The start position is saved so that branches finding no usable version can rewind to it.
        Int64 originalPosition = stream.Position;

        Int32 magicNumberLength = PTFile.Header.sk_magicNumber.Length;
        header.m_magicNumber = new Byte[magicNumberLength];

        // A stream shorter than the magic number fails here, leaving the header only partly
        // filled.
        if (stream.Read(header.m_magicNumber, 0, magicNumberLength) != magicNumberLength)
        {
            return false;
        }

        Boolean equal = true;
        for (Int32 i = 0; i < magicNumberLength; ++i)
        {
            if (header.m_magicNumber[i] != PTFile.Header.sk_magicNumber[i])
            {
                equal = false;
                break;
            }
        }

        if (equal)
        {
            header.m_version = new Byte[3];
            if (stream.Read(header.m_version, 0, 3) != 3)
            {
                return false;
            }

            // make sure the savedata made sense, otherwise resave it with current data.
            // version 1 was not as big, but we wound up bumping it anyway.
            // data validation v1 didn't pad data, so it won't make sense to v2. keep
            // version 1 data as migrated.

            // it's easier to test which versions aren't valid:
            Byte kMinSaveDataVersion = 5;
            Byte[] kMaxSaveDataVersion = new Byte[] { 10, 20, 20 };

            // Accepted versions have a major part from 5 to 9 and minor and bugfix parts below 20;
            // for example, 5.3.1 is read further, while 4.9.0 or 10.0.0 is not.
            Boolean isIllegalDataVersion = (header.m_version[0] < kMinSaveDataVersion ||
                                            header.m_version[0] >= kMaxSaveDataVersion[0] ||
                                            header.m_version[1] >= kMaxSaveDataVersion[1] ||
                                            header.m_version[2] >= kMaxSaveDataVersion[2]);

            if (isIllegalDataVersion)
            {
                // An illegal version is replaced with the current one and the stream is rewound to
                // the start position, so the IV below is then read from there.
                header.SetCurrentVersion();
                header.SetMagicNumber();

                stream.Position = originalPosition;
            }
            else
            {
                // this is a file with somewhat believable version numbers, continue reading.
                header.m_savedataVersion = (Byte)stream.ReadByte();

                if (header.m_savedataVersion >= 2)
                {
                    header.m_origin = (PTFile.Header.SavedataOrigin)(Byte)stream.ReadByte();
                }
                else
                {
                    // we migrated this save off a previous device. it's yours, but originated from another farm.
                    header.m_origin = PTFile.Header.SavedataOrigin.Migrated;
                }
            }
        }
        else
        {
            // this is unencrypted savedata. it's higher revision from 1.6, but might not have
            // a valid parent folder version number. set it to the current.
            header.SetMagicNumber();
            // Without a matching magic number, the header keeps whatever version it already holds
            // (the current one for a new Header), and the IV is read from the rewound start
            // position.
            stream.Position = originalPosition;
        }

        // fixing padding data, which is an encrypted concern.
        header.m_padByteCount = 0;

        // Every branch reaches this point positioned where the IV is expected; a short read fails.
        header.m_cryptoIV = new Byte[s_cryptoIVSize];
        if (stream.Read(header.m_cryptoIV, 0, s_cryptoIVSize) != s_cryptoIVSize)
        {
            return false;
        }

        // ReadByte returns -1 at the end of the stream, which the range check below rejects; a pad
        // count above 7 cannot come from Encrypt, which pads to a multiple of 8.
        header.m_padByteCount = stream.ReadByte();

        // ensure the pad bytes are sane.
        if (header.m_padByteCount < 0 || header.m_padByteCount > 7)
        {
            return false;
        }

        // A successful return leaves the stream just after the 16-byte hash, at the start of the
        // ciphertext.
        header.m_hash = new Byte[s_MD5HashSize];
        if (stream.Read(header.m_hash, 0, header.m_hash.Length) != s_MD5HashSize)
        {
            return false;
        }

        return true;
    }

    public static Stream Encrypt(Byte[] unencryptedData, ref PTFile.Header header)
    {
        // Encrypt always stamps the current version and magic number, overwriting whatever the
        // caller's header held, and draws a fresh random IV on every call.
        header.SetCurrentVersion();
        header.SetMagicNumber();

        header.m_cryptoIV = new Byte[(UInt32)s_cryptoIVSize];
        RandomNumberGenerator.Create().GetBytes(header.m_cryptoIV);

        // A null payload returns null after the header fields have been set.
        if (unencryptedData != null)
        {
            DESCryptoServiceProvider desCrypto = new DESCryptoServiceProvider();
            desCrypto.Key = Encoding.ASCII.GetBytes(s_keyGenText);
            desCrypto.IV = header.m_cryptoIV;
            // With no cipher padding, the input must be a multiple of the 8-byte DES block, which
            // the manual zero padding below guarantees.
            desCrypto.Padding = PaddingMode.None;

            ICryptoTransform cryptoEncrypt = desCrypto.CreateEncryptor();

            if (cryptoEncrypt != null)
            {
                // pad the buffer size out to a multiple of 8 bytes
                Int64 padBytes = 0;
                if ((unencryptedData.Length % 8) != 0)
                {
                    // Example: 13 bytes gives 13 % 8 = 5, so 3 pad bytes make 16; a length already
                    // divisible by 8 adds none.
                    padBytes = 8 - (unencryptedData.Length % 8);
                }

                MemoryStream memoryStream = new MemoryStream((Int32)unencryptedData.Length + header.m_cryptoIV.Length + (Int32)padBytes);
                if (memoryStream != null)
                {
                    // The header is 35 bytes: 5 magic, 3 version, 1 save-data version, 1 origin, 8
                    // IV, 1 pad count and 16 hash. TryReadHeader reads them back in this order.
                    memoryStream.Write(header.m_magicNumber, 0, header.m_magicNumber.Length);
                    memoryStream.Write(header.m_version, 0, header.m_version.Length);
                    memoryStream.WriteByte(header.m_savedataVersion);
                    memoryStream.WriteByte((Byte)header.m_origin);

                    memoryStream.Write(header.m_cryptoIV, 0, header.m_cryptoIV.Length);
                    memoryStream.WriteByte((Byte)padBytes);

                    MD5 md5 = MD5.Create();
                    // The hash covers only the unpadded payload, matching Decrypt, which trims the
                    // pad before hashing.
                    header.m_hash = md5.ComputeHash(unencryptedData);
                    memoryStream.Write(header.m_hash, 0, s_MD5HashSize);

                    CryptoStream encryptedStream = new CryptoStream(memoryStream, cryptoEncrypt, CryptoStreamMode.Write);
                    if (encryptedStream != null)
                    {
                        encryptedStream.Write(unencryptedData, 0, unencryptedData.Length);

                        // write in the padding to the encrypted stream for good measure
                        for (int i = 0; i < padBytes; ++i)
                        {
                            encryptedStream.WriteByte(0);
                        }

                        // FlushFinalBlock writes the last block. The CryptoStream is left
                        // undisposed, and disposing it would also close the returned memoryStream.
                        encryptedStream.FlushFinalBlock();
                    }

                    return memoryStream;
                }
            }
        }

        return null;
    }

    public static Stream Decrypt(Stream encryptedData, ref PTFile.Header header)
    {
        try
        {
            // On success, TryReadHeader leaves encryptedData at the ciphertext, which the
            // CryptoStream below then reads to the end.
            TryReadHeader(encryptedData, ref header);

            DESCryptoServiceProvider desCrypto = new DESCryptoServiceProvider();
            desCrypto.Key = Encoding.ASCII.GetBytes(s_keyGenText);
            desCrypto.IV = header.m_cryptoIV;
            desCrypto.Padding = PaddingMode.None;

            ICryptoTransform cryptoDecrypt = desCrypto.CreateDecryptor();

            // Disposing the CryptoStream at the end of this block also closes encryptedData.
            using (CryptoStream cryptoStream = new CryptoStream(encryptedData, cryptoDecrypt, CryptoStreamMode.Read))
            {
                MemoryStream memoryStream = new MemoryStream();
                // Decrypted bytes are gathered in 2048-byte chunks until the CryptoStream reports
                // no more.
                Byte[] decryptBuffer = new Byte[2048];
                Int32 decryptedByteCount = 0;
                while ((decryptedByteCount = cryptoStream.Read(decryptBuffer, 0, decryptBuffer.Length)) > 0)
                {
                    memoryStream.Write(decryptBuffer, 0, decryptedByteCount);
                }

                // knock off pad bytes at the end, if any
                if (memoryStream.Length > header.m_padByteCount)
                {
                    // Example: 16 decrypted bytes with a pad count of 3 keep 13; the length check
                    // keeps SetLength from going negative.
                    memoryStream.SetLength(memoryStream.Length - header.m_padByteCount);
                }

                // make sure the encrypted data is legit before returning it
                MD5 md5 = MD5.Create();
                // GetBuffer can be longer than the data, so the hash is limited to Length.
                Byte[] hash = md5.ComputeHash(memoryStream.GetBuffer(), 0, (Int32)memoryStream.Length);

                for (int i = 0; i < s_MD5HashSize; ++i)
                {
                    // Any mismatch with the stored hash, such as from a different key, a corrupt
                    // file or a wrong pad count, disposes the output and returns null.
                    if (hash[i] != header.m_hash[i])
                    {
                        memoryStream.Dispose();
                        return null;
                    }
                }

                // Rewound so that callers read from the first payload byte.
                memoryStream.Seek(0, SeekOrigin.Begin);

                return memoryStream;
            }
        }
        catch (Exception ex)
        {
            // Any exception is logged and yields null, for example a null IV or a ciphertext whose
            // length is not a multiple of 8.
            UnityEngine.Debug.Log("*** DecryptCloudKitData: Exception: " + ex.Message);
        }

        return null;
    }

    /// <summary>
    /// Encrypt and Decrypt both use this ASCII key text; data written under one key text only
    /// passes the hash check when read with the same one.
    /// </summary>
    public static String s_keyGenText = "11111111";

    private static Int32 s_cryptoIVSize = 8;
    private static Int32 s_MD5HashSize = 16;
}
