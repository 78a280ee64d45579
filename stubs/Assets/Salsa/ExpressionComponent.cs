// Stand-in for CrazyMinnow.SALSA.ExpressionComponent (SALSA LipSync): one part of an expression.
namespace CrazyMinnow.SALSA
{
    public class ExpressionComponent
    {
        public string name;
    }
}
