// Stands in for Mechanical.IO.ITextReader of the outside library Mechanical: a source of characters.
namespace Mechanical.IO
{
    public interface ITextReader
    {
        /// <summary>The next character without consuming it, or -1 at the end.</summary>
        int Peek();

        /// <summary>The next character, or -1 at the end.</summary>
        int Read();
    }
}
