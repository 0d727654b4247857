/*
 * Provides chainable List<byte> builders for a manufacturer-specific Bluetooth beacon payload.
 * Each builder appends its field and returns the same list, so the order of the calls defines the
 * byte layout. AddHash computes a 4-byte HMAC-SHA256 tag over a separately built full-length
 * variant of the payload, keyed by the SHA-256 of the system UUID bytes.
 */
using System.Security.Cryptography;

namespace BWC.In.Car.Bluetooth.Extensions;

public static class BeaconPayloadExtensions
{
    
    
    /// <summary>
    /// The first byte is a length field, 28 for the hash variant and 27 otherwise, followed by 0xFF
    /// and two fixed bytes.
    /// </summary>
    internal static List<byte> AddHeader(this List<byte> payload, bool isHashPayload = false)
    {
        byte payloadSize = isHashPayload ? (byte)28 : (byte)27;
        payload.AddRange(new byte[]
        {
            payloadSize,
            0xFF // Manufacturer specific
        });
        
        payload.AddRange(new byte[] { 91, 13 }); // 91 13
        return payload;
    }
    
    internal static List<byte> AddVersion(this List<byte> payload)
    {
        payload.Add(0x00); // Version no 0
        return payload;
    }
    
    internal static List<byte> AddEventType(this List<byte> payload)
    {
        payload.Add(0x02); // Hard coded event type, BWC requiremed
        return payload;
    }
    
    /// <summary>
    /// The hash variant copies the whole array. Otherwise only the first 8 bytes are copied, so a
    /// shorter array throws IndexOutOfRangeException.
    /// </summary>
    internal static List<byte> AddSystemUuid(this List<byte> payload, byte[] systemUuidAsBytes, bool isHashPayload = false)
    {
        if (isHashPayload)
        {
            payload.AddRange(systemUuidAsBytes); // Add full length
        }
        else
        {
            for (int i = 0; i < 8; i++)
            {
                payload.Add(systemUuidAsBytes[i]);
            }
        }
        
        return payload;
    }
    
    internal static List<byte> AddTimestamp(this List<byte> payload, byte[] epochTimeAsBytes)
    {
        payload.AddRange(epochTimeAsBytes);
        return payload;
    }
    
    internal static List<byte> AddBadTimeFlag(this List<byte> payload, byte badTimeFlag = 0)
    {
        payload.Add(badTimeFlag);
        return payload;
    }
    
    internal static List<byte> AddReserved(this List<byte> payload)
    {
        payload.AddRange(new byte[5]); // Reserved = 00 00 00 00 00
        return payload;
    }
    
    /// <summary>
    /// The tag is computed over a separate list built with isHashPayload true, regardless of what
    /// payload already holds. For example, a 16-byte UUID goes into that list in full even if
    /// payload holds only its first 8 bytes.
    /// </summary>
    internal static List<byte> AddHash(this List<byte> payload, byte[] systemUuidAsBytes, byte[] epochTimeAsBytes, byte badTimeFlag = 0)
    {
        byte[] sha256KeyBytes;

        using (SHA256 sha256 = SHA256.Create())
        {
            sha256KeyBytes = sha256.ComputeHash(systemUuidAsBytes);
        }

        var isHashPayload = true;
            
        var headerAndPayload = new List<byte>();
        headerAndPayload
            .AddHeader(isHashPayload)
            .AddVersion()
            .AddEventType()
            .AddSystemUuid(systemUuidAsBytes, isHashPayload)
            .AddTimestamp(epochTimeAsBytes)
            .AddBadTimeFlag(badTimeFlag)
            .AddReserved();

        byte[] hash = new byte[4];

        using (HMACSHA256 hmac = new HMACSHA256(sha256KeyBytes))
        {
            byte[] fullHash = hmac.ComputeHash(headerAndPayload.ToArray());

            // Only the first 4 of the 32 HMAC bytes are kept and appended to payload.
            Array.Copy(fullHash, 0, hash, 0, 4);
        }
        
        payload.AddRange(hash);
        return payload;
    }
}
