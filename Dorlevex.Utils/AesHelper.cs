/*
 * Encrypts and decrypts with the BouncyCastle AES engine, transforming each block on its own with
 * no chaining between blocks. The byte-array overloads set up an engine for the chosen direction
 * and pass a slice of the array to ProcessBlockCipher, which returns a new array. The stream
 * overloads pass a direction flag to ProcessAes, which reads from the input's current position to
 * its end and writes to the output. Both paths bring a short final block up to full size, but they
 * fill it differently. The fill is not recorded anywhere, so decrypting returns whole blocks,
 * padding included.
 */
using System;
using System.IO;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace Dorlevex.Utils
{
    /// <summary>
    /// AES шифровальщик
    /// </summary>
    public class AesHelper
    {
        /// <summary>
        /// Расшифровка
        /// </summary>
        /// <param name="key">Ключ</param>
        /// <param name="data">Данные</param>
        /// <param name="offset">Офсет</param>
        /// <param name="length">Длина</param>
        public static byte[] Decrypt(byte[] key, byte[] data, int offset, int length)
        {
            var engine = new AesEngine();
            var keyParam = new KeyParameter(key);
            engine.Init(false, keyParam);

            return ProcessBlockCipher(engine, data, offset, length);
        }

        /// <summary>
        /// Зашифровка
        /// </summary>
        /// <param name="key">Ключ</param>
        /// <param name="data">Данные</param>
        /// <param name="offset">Офсет</param>
        /// <param name="length">Длина</param>
        public static byte[] Encrypt(byte[] key, byte[] data, int offset, int length)
        {
            var engine = new AesEngine();
            var keyParam = new KeyParameter(key);
            engine.Init(true, keyParam);

            return ProcessBlockCipher(engine, data, offset, length);
        }

        /// <summary>
        /// Зашифровка
        /// </summary>
        /// <param name="key">Ключ</param>
        /// <param name="inputStream">Входящий поток</param>
        /// <param name="outputStream">Исходящий поток</param>
        public static int Encrypt(byte[] key, Stream inputStream, Stream outputStream)
        {
            return ProcessAes(key, inputStream, outputStream, true);
        }

        /// <summary>
        /// Расшифровка
        /// </summary>
        /// <param name="key">Ключ</param>
        /// <param name="inputStream">Входящий поток</param>
        /// <param name="outputStream">Исходящий поток</param>
        public static int Decrypt(byte[] key, Stream inputStream, Stream outputStream)
        {
            return ProcessAes(key, inputStream, outputStream, false);
        }

        /// <summary>
        /// The output length is always a whole number of blocks, because each pass writes exactly
        /// blockSize bytes. With blockSize 16, a length of 20 gives two blocks (32 bytes), a length
        /// of 32 also gives 32 bytes, and a length of 0 gives an empty array.
        /// </summary>
        static byte[] ProcessBlockCipher(IBlockCipher engine, byte[] data, int offset, int length)
        {
            var blockSize = engine.GetBlockSize();
            // One spare block is allocated so that a short tail always fits. The resize at the end
            // drops it when length is already a multiple of the block size.
            var dataBlockCount = length / blockSize + 1;
            var destLength = dataBlockCount * blockSize;

            var dest = new byte[destLength];
            var destPos = 0;


            var end = offset + length;

            var destBlockBuffer = new byte[blockSize];

            for (var src = offset; src < end; src += blockSize)
            {
                var srcBlockLength = Math.Min(end, src + blockSize) - src;

                if (srcBlockLength < blockSize)
                {
                    var srcBlockBuffer = new byte[blockSize];
                    for (var i = 0; i < blockSize; ++i)
                    {
                        // A short tail is filled by repeating its own bytes. With 4 bytes a,b,c,d
                        // left, the block becomes a,b,c,d,a,b,c,d and so on up to 16.
                        srcBlockBuffer[i] = data[src + i % srcBlockLength];
                    }
                    engine.ProcessBlock(srcBlockBuffer, 0, destBlockBuffer, 0);
                }
                else
                {
                    engine.ProcessBlock(data, src, destBlockBuffer, 0);
                }

                foreach (var blockByte in destBlockBuffer)
                {
                    dest[destPos++] = blockByte;
                }
            }

            Array.Resize(ref dest, destPos);
            return dest;
        }

        /// <summary>
        /// Needs an input stream that reports Position and Length. Init throws for a key that AES
        /// does not accept; the key must be 16, 24 or 32 bytes.
        /// </summary>
        static int ProcessAes(byte[] key, Stream inputStream, Stream outputStream, bool encrypt)
        {
            var engine = new AesEngine();
            var keyParam = new KeyParameter(key);
            engine.Init(encrypt, keyParam);

            var blockSize = engine.GetBlockSize();

            var bufferSrc = new byte[blockSize];
            var bufferDest = new byte[blockSize];

            int result = 0;
            while (inputStream.Position < inputStream.Length)
            {
                var bufferSize = (int) Math.Min(blockSize, inputStream.Length - inputStream.Position);
                // On a short final read only the start of bufferSrc is overwritten. The rest keeps
                // bytes from the previous block, or zeros if the input was shorter than one block,
                // and the full block is still processed.
                inputStream.Read(bufferSrc, 0, bufferSize); //bufferSize == blockSize или bufferSize < blockSize (только в конце).

                engine.ProcessBlock(bufferSrc, 0, bufferDest, 0);

                outputStream.Write(bufferDest, 0, bufferDest.Length);
                // The return value counts bytes written and is always a multiple of the block
                // size; for example, 17 input bytes give 32.
                result += bufferDest.Length;
            }

            return result;
        }
    }
}
