/*
 * Builds the byte payload for a Bluetooth beacon. The system UUID has its dashes stripped and is
 * parsed as hex with the byte order reversed. The time becomes a 4-byte count of seconds since
 * 2022-01-01. Both are fed through a chain of List<byte> extension methods that append each field
 * in order, ending with a hash over the UUID bytes, the time bytes and BadTimeFlag. The two entry
 * points differ only in whether the header is appended first. Both read the shared static
 * BadTimeFlag.
 */
namespace BWC.In.Car.Bluetooth;

using System;
using System.Collections.Generic;
using BWC.In.Car.Bluetooth.Extensions;

internal static class BluetoothHelper
{
    internal static byte BadTimeFlag { get; set; }

    internal static byte[] GetBeaconPayload(string systemUuid, DateTime currentTime)
    {
        // Dashes are removed so the rest is a plain run of hex digits, two per byte.
        byte[] systemUuidBytes = ConvertToBytesArray(systemUuid.Replace("-", ""));
        byte[] epochTimeBytes = GetEpochTimeAsBytes(currentTime);
        return new List<byte>()
            .AddHeader(false)
            .AddVersion()
            .AddEventType()
            .AddSystemUuid(systemUuidBytes, false)
            .AddTimestamp(epochTimeBytes)
            .AddBadTimeFlag(BadTimeFlag)
            .AddReserved()
            .AddHash(systemUuidBytes, epochTimeBytes, BadTimeFlag)
            .ToArray();
    }

    internal static byte[] GetBeaconPayloadWithoutHeader(string systemUuid, DateTime currentTime)
    {
        byte[] systemUuidBytes = ConvertToBytesArray(systemUuid.Replace("-", ""));
        byte[] epochTimeBytes = GetEpochTimeAsBytes(currentTime);
        return new List<byte>()
            .AddVersion()
            .AddEventType()
            .AddSystemUuid(systemUuidBytes, false)
            .AddTimestamp(epochTimeBytes)
            .AddBadTimeFlag(BadTimeFlag)
            .AddReserved()
            .AddHash(systemUuidBytes, epochTimeBytes, BadTimeFlag)
            .ToArray();
    }

    private static byte[] ConvertToBytesArray(string message)
    {
        List<byte> listBytes = new List<byte>();
        // Reads two characters per step, so an odd-length string makes message[j + 1] run past the
        // end and throw.
        for (int j = 0; j < message.Length; j += 2)
        {
            // convert each Hex value
            String hexValue = "0x" + message[j] + message[j + 1];
            byte newByte = Convert.ToByte(hexValue, 16);
            listBytes.Add(newByte);
        }
        // The bytes come out last pair first: "0A1B" parses to 0A 1B and is returned as 1B 0A.
        listBytes.Reverse();
        return listBytes.ToArray();
    }

    /// <summary>
    /// This method returns a byte[] with 4 bytes that represents the seconds relative to an epoch start of 2022-1-1 00:00
    /// </summary>
    private static byte[] GetEpochTimeAsBytes(DateTime currentTime)
    {
        var time = currentTime - new DateTime(2022, 1, 1);
        // The cast drops fractions, so 00:01:30.9 on 2022-01-01 gives 90, and times before the
        // epoch give negative values.
        var epochTimeBytes = BitConverter.GetBytes((Int32)time.TotalSeconds);
        // BitConverter uses machine byte order, so on a little-endian machine the reversal yields
        // most-significant-first: 90 becomes 00 00 00 5A.
        Array.Reverse(epochTimeBytes);
        return epochTimeBytes;
    }
}
