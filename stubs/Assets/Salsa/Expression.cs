// Stand-in for CrazyMinnow.SALSA.Expression (SALSA LipSync): an expression's components and their controllers.
using System.Collections.Generic;

namespace CrazyMinnow.SALSA
{
    public class Expression
    {
        public string name;
        public List<ExpressionComponent> components = new List<ExpressionComponent>();
        public List<InspectorControllerHelperData> controllerVars = new List<InspectorControllerHelperData>();
    }
}
