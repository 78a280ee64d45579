// Stand-in for NaughtyAttributes.EInfoBoxType (NaughtyAttributes): the look of an [InfoBox].
namespace NaughtyAttributes
{
    public enum EInfoBoxType { Normal, Warning, Error }
}
