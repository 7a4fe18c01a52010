using Ao.Stock.Querying;
using SqlKata.Compilers;

namespace Ao.Stock.Kata;

/// <summary>
/// Quotes names the way a SqlKata compiler wraps them.
/// </summary>
public class KataMethodWrapper : IMethodWrapper
{
    public KataMethodWrapper(Compiler compiler)
    {
        Compiler = compiler;
    }

    public Compiler Compiler { get; }

    public string Quto(string name)
    {
        return Compiler.Wrap(name);
    }
}
