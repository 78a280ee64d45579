namespace Talneto.LanraTix.Platform.Unity.Serialization
{
    /// <summary>
    /// Gets the current and the old id of an object.
    /// </summary>
    internal interface IIdFuncProxy
    {
        string GetId(object test);

        string GetOldId(object test);
    }
}
