/*
 * Reads a big-endian 32-bit integer byte by byte into the first four bytes of the caller's scratch
 * buffer.
 */
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Pipelines;
using System.Net.Sockets;

namespace SAML;

internal static class NetworkStreamUtils
{
    internal static int ReadInt32(this NetworkStream stream, byte[] scratchBuffer) {
        for (int i = 0; i < 4; i++) {
            int c = stream.ReadByte();
            if (c < 0) throw new EndOfStreamException();
            scratchBuffer[i] = (byte)c;
        }
        // Bytes 00 00 01 00 give 256.
        return BinaryPrimitives.ReadInt32BigEndian(scratchBuffer.AsSpan(0, 4));
    }
}
