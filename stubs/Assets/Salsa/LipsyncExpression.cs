// Stand-in for CrazyMinnow.SALSA.LipsyncExpression (SALSA LipSync): a viseme with its expression and trigger level.
namespace CrazyMinnow.SALSA
{
    public class LipsyncExpression
    {
        public Expression expData;
        public float trigger;

        public LipsyncExpression(string name, InspectorControllerHelperData data, float trigger, bool isBlendShape)
        {
            this.trigger = trigger;
            expData = new Expression { name = name };
            expData.components.Add(new ExpressionComponent { name = name });
            expData.controllerVars.Add(data);
        }
    }
}
