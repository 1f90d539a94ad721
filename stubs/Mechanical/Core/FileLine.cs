// Stands in for Mechanical.Core.FileLine of the outside library Mechanical: a source position (file, member, line).
using System.IO;

namespace Mechanical.Core
{
    /// <summary>
    /// A position in the source code, as filled in by the caller information attributes.
    /// </summary>
    public sealed class FileLine
    {
        public FileLine(string file, string member, int line)
        {
            this.File = file;
            this.Member = member;
            this.Line = line;
        }

        public string File { get; }

        public string Member { get; }

        public int Line { get; }

        public override string ToString()
        {
            return SafeString.InvariantFormat("{0}, {1}: line {2}", Path.GetFileName(this.File ?? string.Empty), this.Member, this.Line);
        }
    }
}
