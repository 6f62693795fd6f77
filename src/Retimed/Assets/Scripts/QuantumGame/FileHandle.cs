/*
 * Wraps a FileStream. Reads are opened so that another handle may still be writing the file,
 * writes create or truncate the file while letting others read it, and the write and whole-file
 * read helpers return false instead of throwing.
 */
using System;
using System.IO;

public class FileHandle {
  public FileStream Stream;

  public long Position {
    get { return Stream.Position; }
    set { Stream.Position = value; }
  }

  public static FileHandle OpenReadFile(string path) {
    return new FileHandle { Stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite) };
  }

  public static FileHandle CreateWriteFile(string path) {
    return new FileHandle { Stream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.Read) };
  }

  public static bool TryReadAllBytes(out byte[] bytes, string path) {
    try {
      bytes = File.ReadAllBytes(path);
      return true;
    } catch (Exception) {
      bytes = null;
      return false;
    }
  }

  public int Read(byte[] target, int offset, int count) {
    // May return fewer than count bytes, and returns 0 at end of file.
    return Stream.Read(target, offset, count);
  }

  public bool TryWriteByte(byte value) {
    try {
      Stream.WriteByte(value);
      return true;
    } catch (Exception) {
      return false;
    }
  }

  public bool TryWriteBytes(byte[] bytes, int length) {
    try {
      Stream.Write(bytes, 0, length);
      // Flushing after each block lets a concurrent reader see the data; TryWriteByte does not
      // flush.
      Stream.Flush();
      return true;
    } catch (Exception) {
      return false;
    }
  }

  public void Close() {
    Stream.Dispose();
  }
}
