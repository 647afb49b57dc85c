/*
 * Reads and writes a versioned binary message header in the machine's byte order. Version 1 holds
 * the data offset and the version (6 bytes), and version 2 adds a message type (8 bytes). Every
 * other version adds the data length and an additional-header length (16 bytes) followed by those
 * extra bytes. ReadFrom and WriteTo use the same field order, so a written header parses back to
 * the same values.
 */
using System;
using System.IO;

namespace Dorlevex.Entropy.Shared.Transport.WCF
{
  public class MessageHeader
  {
    private readonly ushort _version;

    private const int SizeV1 = 6;
    private const int SizeV2 = 8;
    private const int SizeV3 = 16;

    public ushort Version { get { return _version; } }
    public int Offset { get; set; }
    public int DataLength { get; set; }
    public ushort MessageType { get; set; }
    public byte[] AdditionalHeader { get; set; }

    public int Size
    {
      get
      {
        switch (Version)
        {
          case 1:
            return SizeV1;
          case 2:
            return SizeV2;
          default:
            // Any version other than 1 or 2 uses the full layout, so its size grows with the
            // additional header. For example, 4 extra bytes give 20.
            return SizeV3 + (AdditionalHeader == null ? 0 : AdditionalHeader.Length);
        }
      }
    }

    public MessageHeader(ushort version)
    {
      _version = version;
    }

    public static MessageHeader ReadFrom(byte[] message)
    {
      if (message == null)
        throw new ArgumentNullException("message");

      if (message.Length < SizeV1)
        throw new ArgumentException("Message doesn't contain a header because it's too short.", "message");

      int pos = 0;
      // A negative offset is rejected just below.
      int offset = BitConverter.ToInt32(message, pos);
      pos += 4;

      if (offset < 0)
        throw new ArgumentException("Data offset is a negative number. Possible the message was corrupted.", "message");

      ushort version = BitConverter.ToUInt16(message, pos);
      pos += 2;

      if (version == 0)
        throw new ArgumentException("Version must be greather than zero.", "message");

      MessageHeader result = new MessageHeader(version) { Offset = offset };
      // For version 1, parsing stops after 6 bytes, and MessageType and DataLength stay 0.
      if (version <= 1)
        return result;

      if (message.Length < SizeV2)
        throw new ArgumentException("Message doesn't contain a header because it's too short.", "message");

      ushort msgType = BitConverter.ToUInt16(message, pos);
      pos += 2;

      result.MessageType = msgType;
      // Versions above 3 are parsed exactly like version 3.
      if (version == 2)
        return result;

      if (message.Length < SizeV3)
        throw new ArgumentException("Message doesn't contain a header because it's too short.", "message");

      result.DataLength = BitConverter.ToInt32(message, pos);
      pos += 4;

      int additionalHeaderLength = BitConverter.ToInt32(message, pos);
      pos += 4;

      // A negative length is treated as no additional header.
      if (additionalHeaderLength < 0)
        additionalHeaderLength = 0;

      // This limits the extra bytes to what follows the 16-byte fixed part. For example, a 20-byte
      // message allows at most 4.
      if (additionalHeaderLength > message.Length - pos)
        throw new ArgumentException("Additional header length exceeds the message length. Possible the message was corrupted.", "message");

      if (additionalHeaderLength != 0)
      {
        byte[] additionalHeader = new byte[additionalHeaderLength];
        for (int i = 0; i < additionalHeaderLength; i++)
          additionalHeader[i] = message[pos+i];

        result.AdditionalHeader = additionalHeader;
      }

      return result;
    }

    /// <summary>
    /// Writes the fields in the order ReadFrom expects, stopping after the fields that belong to
    /// the header's version.
    /// </summary>
    public void WriteTo(Stream stream)
    {
      if (stream == null)
        throw new ArgumentNullException("stream");

      byte[] bytes = BitConverter.GetBytes(Offset);

      stream.Write(bytes, 0, bytes.Length);

      bytes = BitConverter.GetBytes(Version);
      stream.Write(bytes, 0, bytes.Length);

      if (Version == 1)
        return;

      bytes = BitConverter.GetBytes(MessageType);
      stream.Write(bytes, 0, bytes.Length);

      if (Version == 2)
        return;

      bytes = BitConverter.GetBytes(DataLength);
      stream.Write(bytes, 0, bytes.Length);

      // A null additional header is written as length 0 with no bytes following.
      bytes = BitConverter.GetBytes(AdditionalHeader == null ? 0 : AdditionalHeader.Length);
      stream.Write(bytes, 0, bytes.Length);

      if (AdditionalHeader != null && AdditionalHeader.Length > 0)
        stream.Write(AdditionalHeader, 0, AdditionalHeader.Length);
    }
  }
}
