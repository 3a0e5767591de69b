/*
 * Writes ints, floats and bools to a stream in big-endian byte order and reads them back, so both
 * ends of a socket agree on byte order whatever the CPU. A writer and a reader are used in pairs
 * over one stream. Every value, including a bool, takes exactly four bytes.
 */
using System;
using System.Linq;
using System.IO;

public class BigEndianStreamWriter {

    private Stream stream = null;

    public BigEndianStreamWriter(Stream stream) {
        this.stream = stream;
    }

    public void Write(int value) {
        if (BitConverter.IsLittleEndian) {
            // On a little-endian CPU the bytes are reversed: GetBytes(1) gives 01 00 00 00, which
            // is written as 00 00 00 01.
            var bytes = BitConverter.GetBytes(value).Reverse().ToArray();
            stream.Write(bytes, 0, bytes.Length);
        }
        else {
            var bytes = BitConverter.GetBytes(value);
            stream.Write(bytes, 0, bytes.Length);
        }

    }
    
    public void Write(float value) {
        if (BitConverter.IsLittleEndian) {
            var bytes = BitConverter.GetBytes(value).Reverse().ToArray();
            stream.Write(bytes, 0, bytes.Length);
        }
        else {
            var bytes = BitConverter.GetBytes(value);
            stream.Write(bytes, 0, bytes.Length);
        }
    }

    public void Write(bool value) {
        // A bool is sent as a four-byte int, 1 or 0, and ReadBoolean turns it back.
        if (value) Write(1);
        else Write(0);
    }

    public void Flush() {
        stream.Flush();
    }
}

public class BigEndianStreamReader {

    private Stream stream = null;

    public BigEndianStreamReader(Stream stream) {
        this.stream = stream;
    }

    private void readFully(byte[] buffer) {
        int offset = 0;
        // Read may return fewer bytes than requested, so this loops until the buffer is full. A
        // return of 0 means the stream ended in the middle of a value, and EndOfStreamException is
        // thrown.
        while (offset < buffer.Length) {
            int read = stream.Read(buffer, offset, buffer.Length - offset);
            if (read <= 0) throw new EndOfStreamException();
            offset += read;
        }
    }

    public int ReadInt32() {
        var array = new byte[4];
        readFully(array);

        if (BitConverter.IsLittleEndian) {
            var bytes = array.Reverse().ToArray();
            return BitConverter.ToInt32(bytes, 0);
        }
        else
            return BitConverter.ToInt32(array, 0);
    }

    public float ReadSingle() {
        var array = new byte[4];
        readFully(array);

        if (BitConverter.IsLittleEndian) {
            var bytes = array.Reverse().ToArray();
            return BitConverter.ToSingle(bytes, 0);
        }
        else
            return BitConverter.ToSingle(array, 0);
    }

    public bool ReadBoolean() {
        // Any positive int counts as true; 0 and negative values count as false.
        return ReadInt32() > 0;
    }
}
