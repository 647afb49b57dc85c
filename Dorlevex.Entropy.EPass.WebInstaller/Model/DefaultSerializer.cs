/*
 * Turns objects of one fixed type into XmlSerializer output, framed as a one-byte flag (0 plain, 1
 * GZip), an 8-byte Int64 total frame length, then the payload. XML longer than 4096 bytes is
 * compressed. Deserialize reads one frame from the stream's current position and leaves the stream
 * just after it, so frames can be read one after another. MemoryStream values pass through
 * unframed in both directions.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Xml;
using System.Xml.Serialization;
using Dorlevex.Utils;

namespace Dorlevex.Entropy.EPass.WebInstaller.Model
{
    public class DefaultSerializer
    {
        private readonly Type _objectType;

        public DefaultSerializer(Type type)
        {
            _objectType = type;
        }

        public Type ObjectType
        {
            get { return _objectType; }
        }

        public MemoryStream Serialize(object obj)
        {
            if (_objectType == null || obj == null)
                return null;

            if (obj is MemoryStream)
            {
                return obj as MemoryStream;
            }

            var xmlSerializer = new XmlSerializer(_objectType);

            var source = new MemoryStream();
            xmlSerializer.Serialize(source, obj);
            source.Position = 0;

            var result = new MemoryStream();

            if (source.Length <= 4096)
            {
                result.WriteByte(0);
                // Skips the length slot. Writing the payload after it zero-fills these bytes until
                // they are overwritten below.
                result.Position += 8;

                source.WriteTo(result);
                Logger.NoticeFormatted("Default serializer. Serialize. Stream length={0}.", result.Length, result.Position);
            }
            else
            {
                Logger.NoticeFormatted("Default serializer. Serialize. Stream before zip: length={0}.", source.Length);
                result.WriteByte(1);
                result.Position += 8;

                // leaveOpen is true so that closing the GZip stream flushes the remaining
                // compressed data without closing result.
                var zipStream = new GZipStream(result, CompressionMode.Compress, true);
                source.WriteTo(zipStream);
                zipStream.Flush();
                zipStream.Close();

                Logger.NoticeFormatted("Default serializer. Serialize. Stream after zip: length={0}.", result.Length);
            }

            result.Position = 1;
            // The length covers the whole frame, header included: 100 bytes of XML give 109.
            // BitConverter uses the machine's byte order.
            result.Write(BitConverter.GetBytes(result.Length), 0, 8);
            result.Position = 0;

            return result;
        }

        public object Deserialize(MemoryStream stream)
        {
            if (_objectType == null || stream == null)
                return null;

            var position = stream.Position;

            Logger.NoticeFormatted("Default serializer. Deserialize. Stream length={0}.", stream.Length);

            // Returns the stream as it is, without reading any header.
            if (_objectType == typeof(MemoryStream))
                return stream;

            var xmlSerializer = new XmlSerializer(_objectType);

            stream.Position = position;

            // Any flag other than 1 is read as plain XML.
            var zipped = stream.ReadByte() == 1;
            var buffer = new byte[8];

            stream.Read(buffer, 0, 8);
            var actualLength = BitConverter.ToInt64(buffer, 0);

            object result;

            if (zipped)
            {
                // The decompressor may read past the frame's end, so the position is reset
                // afterwards.
                var zipStream = new GZipStream(stream, CompressionMode.Decompress, true);
                result = xmlSerializer.Deserialize(CreateSafeReader(zipStream));
            }
            else
            {
                // Only this record's bytes: the XML reader would read on into the next record.
                result = xmlSerializer.Deserialize(CreateSafeReader(new MemoryStream(stream.ToArray(), (int)stream.Position, (int)(position + actualLength - stream.Position))));
            }

            // For a frame at offset 0 with length 109, the plain payload is bytes 9 to 108, and
            // the stream ends up at 109.
            stream.Position = position + actualLength;

            return result;
        }

        private static XmlReader CreateSafeReader(Stream stream)
        {
            // DTDs are rejected and no resolver is set, so external entities are never fetched.
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            return XmlReader.Create(stream, settings);
        }
    }
}
