// Stand-in for TMPro.TextOverflowModes (TextMeshPro).
namespace TMPro
{
    public enum TextOverflowModes { Overflow, Ellipsis, Masking, Truncate, ScrollRect, Page, Linked }
}
