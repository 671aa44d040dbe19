using System;
using System.Security.Cryptography;

/// <summary>
/// Opens a licence file: a container of tag, length and content whose content is encrypted with
/// the vendor's licence key. That key is not part of this program, so every licence is refused.
/// </summary>
class LicenseContentDecryptor
{
    /// <summary>
    /// Reads the container and decrypts its content. Throws IndexOutOfRangeException on a broken
    /// container and CryptographicException otherwise, because the licence key is absent.
    /// </summary>
    public byte[] DecryptString(byte[] bytes)
    {
        byte[] content;

        // The reader skips the tag byte, then reads the length and the content.
        using (var reader = new ByteArrayReader(bytes))
        {
            content = reader.ReadContentBytes();
        }

        throw new CryptographicException(
            String.Format("The licence key is not available; {0} bytes of licence content cannot be decrypted.", content.Length));
    }
}
