using System;

namespace Zennorio.ArborSonic3D.Utils.IO;

/// <summary>
/// Exception for data that does not match the expected file format.
/// </summary>
internal class FileFormatException : System.IO.IOException {
  public FileFormatException() { }
  public FileFormatException(string sMessage) : base(sMessage) { }
  public FileFormatException(string sMessage, Exception innerException) : base (sMessage, innerException) { }
}
