namespace Talneto.LanraTix.Platform.Core.Objects
{
    /// <summary>
    /// Entry that shows three integers as a tuple, so 1, 2 and 3 render as (1, 2, 3).
    /// </summary>
    public class InformationItemIntTuple : InformationItem
    {
        public int Item1 { get; set; }

        public int Item2 { get; set; }

        public int Item3 { get; set; }

        public override string GetValue()
        {
            return "(" + Item1.ToString() + ", " + Item2.ToString() + ", " + Item3.ToString() + ")";
        }
    }
}
