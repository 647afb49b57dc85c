/*
 * Defines the WCF data contracts for server versions and faults, and TransportMessage, which packs
 * a request or response stream into a binary frame and reads it back. WriteToStream writes a
 * header and then the payload. The header holds its own size, the version string, the payload
 * length, Dbts, the command ID and the flags. FromStream uses these two sizes to find and extract
 * the payload. Payloads are gzipped only when both sides' TransportMessageVersion allows it.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization;
using Dorlevex.Utils;
using System.Xml.Serialization;

namespace Dorlevex.Entropy.Shared.Transport.WCF
{
  [DataContract]
  public class ServerVersion
  {
    [DataMember]
    public string AppServerVersion { get; set; }

    [DataMember]
    public string DatabaseVersion { get; set; }

    public override string ToString()
    {
      return String.Format("AppServer version {0}, Database version {1}", AppServerVersion, DatabaseVersion);
    }
  }

  [DataContract]
  public class ServerVersionFault
  {
    [DataMember]
    public string Message { get; set; }
  }

  [DataContract]
  public class CommunicateFault
  {
    [DataMember]
    public string Message { get; set; }

    [DataMember]
    public bool RethrowMessage { get; set; }

    /// <summary>
    /// Never returns; it always throws FaultException&lt;CommunicateFault&gt;, and the fault reason
    /// falls back to the message text when none is given.
    /// </summary>
    public static void Throw(string message, bool rethrowMessage = false, string reason = null)
    {
      CommunicateFault fault = new CommunicateFault();
      fault.Message = message;
      fault.RethrowMessage = rethrowMessage;
      throw new System.ServiceModel.FaultException<CommunicateFault>(fault, reason ?? message);
    }
  }


  [DataContract]
  public class SessionFault
  {
    /// <summary>
    /// The enum travels as a plain int, and any int sent back is cast into FaultCode without a
    /// range check.
    /// </summary>
    [DataMember]
    public int FaultCodeValue { get { return (int)FaultCode; } set { FaultCode = (SessionFaultCodeEnum)value; } }

    [XmlIgnore]
    public SessionFaultCodeEnum FaultCode { get; set; }

    [DataMember]
    public string FaultMessage { get; set; }
  }

  [Flags]
  public enum TransportMessageFlags
  {
    None = 0,
    Zipped = 1
  }

  /// <summary>
  /// Zip support starts at version 2, so a default instance (version 0) never compresses.
  /// </summary>
  public struct TransportMessageVersion
  {
    private readonly short _version;

    public short Version
    {
      get { return _version; }
    }

    public bool ZipStreamSupported
    {
      get { return _version >= 2; }
    }

    public TransportMessageVersion(short version)
    {
      _version = version;
    }
  }

  [DataContract]
  public class TransportMessage
  {
    [DataMember]
    public string Version { get; set; }

    [DataMember]
    public string CommandID { get; set; }

    [DataMember]
    public MemoryStream Request { get; set; }

    [DataMember]
    public MemoryStream Response { get; set; }

    [DataMember]
    public long Dbts { get; set; }

    /// <summary>
    /// All positions are relative to the stream's current position. For example, a header of 30
    /// bytes starting at offset 10 puts the payload at offset 40. A stored length of -1 yields a
    /// null stream.
    /// </summary>
    public static TransportMessage FromStream(MemoryStream ms, bool request, TransportMessageVersion version)
    {
      int startOffset = (int)ms.Position;
      BinaryReader br = new BinaryReader(ms);

      TransportMessage result = new TransportMessage();
      int startGroup1 = br.ReadInt32();
      result.Version = br.ReadString();

      int length = br.ReadInt32();
      result.Dbts = br.ReadInt64();
      result.CommandID = br.ReadString();
      TransportMessageFlags flags = (TransportMessageFlags)br.ReadInt32();

      startGroup1 += startOffset;

      MemoryStream resultStream;
      if (length == -1)
      {
        resultStream = null;
      }
      else
      {
        // This check keeps the payload inside the stream before it is copied, so a corrupt size
        // fails here rather than in the read below.
        if (length < 0 || startGroup1 < startOffset || startGroup1 > ms.Length || length > ms.Length - startGroup1)
          throw new InvalidDataException("Message stream length is out of range. Possible the message was corrupted.");

        byte[] bin = new byte[length];
        if (length > 0)
        {
          ms.Position = startGroup1;
          ms.Read(bin, 0, length);
        }

        Logger.NoticeFormatted("{0} message, stream length {1}.", request ? "Request" : "Response", bin.Length);

        // Both the flag and the local version must allow zip; otherwise the bytes are taken as
        // they are, even if they are compressed.
        if ((flags & TransportMessageFlags.Zipped) == TransportMessageFlags.Zipped && version.ZipStreamSupported)
        {
          resultStream = new MemoryStream();
          byte[] buffer = new byte[1024];
          using (GZipStream gzipStream = new GZipStream(new MemoryStream(bin, false), CompressionMode.Decompress))
          {
            int bytesRead;
            do
            {
              bytesRead = gzipStream.Read(buffer, 0, buffer.Length);
              resultStream.Write(buffer, 0, bytesRead);
            } while (bytesRead > 0);
          }
        }
        else
        {
          resultStream = new MemoryStream(bin);
        }
      }
      // The stream is rewound so callers read the payload from its start.
      if (resultStream != null)
        resultStream.Position = 0;
      if (request)
        result.Request = resultStream;
      else
        result.Response = resultStream;

      return result;
    }

    /// <summary>
    /// Writes zero placeholders for the header size and the payload size, then back-patches both
    /// once they are known. Payloads of 4096 bytes or more are gzipped when the version allows it.
    /// </summary>
    public void WriteToStream(MemoryStream ms, bool request, TransportMessageVersion version)
    {
      BinaryWriter bw = new BinaryWriter(ms);
      int group1Size = 0;
      int group2Size = 0;

      int startOffset = (int)ms.Position;
      MemoryStream stream = request ? Request : Response;

      bw.Write(group1Size);
      bw.Write(Version ?? String.Empty);

      // This records where the payload-size placeholder sits so it can be overwritten later.
      int placeHolderLen = (int)ms.Position;
      bw.Write(group2Size);
      bw.Write(Dbts);
      bw.Write(CommandID ?? String.Empty);
      TransportMessageFlags messageFlags = TransportMessageFlags.None;
      if (stream != null && stream.Length >= 4096 && version.ZipStreamSupported)
        messageFlags |= TransportMessageFlags.Zipped;
      bw.Write((int)messageFlags);

      group1Size = (int)ms.Position - startOffset;

      if (stream != null)
      {
        stream.Position = 0;
        if ((messageFlags & TransportMessageFlags.Zipped) == TransportMessageFlags.Zipped && version.ZipStreamSupported)
        {
          long originalLength = stream.Length;
          using (MemoryStream tempStream = new MemoryStream())
          {
            // leaveOpen is true so that disposing the gzip stream flushes the final block while
            // tempStream can still be copied.
            using (GZipStream compressionStream = new GZipStream(tempStream, CompressionMode.Compress, true))
            {
              stream.WriteTo(compressionStream);
            }
            tempStream.Position = 0;
            tempStream.WriteTo(ms);

            Logger.NoticeFormatted("{0} message, length of stream before zip {1}. After zip {2}.", request ? "Request" : "Response", originalLength, tempStream.Length);
          }
        }
        else
        {
          stream.WriteTo(ms);
          Logger.NoticeFormatted("{0} message, length of stream {1}.", request ? "Request" : "Response", stream.Length);
        }
        // This is the number of payload bytes actually written, which is the compressed size when
        // zipped.
        group2Size = (int)ms.Position - group1Size - startOffset;
      }
      else
      {
        // -1 marks a null stream, and FromStream maps it back to null.
        group2Size = -1;
        Logger.NoticeFormatted("{0} message: null.", request ? "Request" : "Response");
      }

      // Back-patching moves the position backwards, so it is restored to the end afterwards for
      // any further writes.
      ms.Position = startOffset;
      bw.Write(group1Size);
      ms.Position = placeHolderLen;
      bw.Write(group2Size);

      //Move pointer at the end of the stream.
      ms.Position = ms.Length;
    }
  }
}
