using System;

namespace Talneto.LanraTix.Platform.Unity.InformationPoints
{
    /// <summary>
    /// Turns content strings into prefix plus id references and back, and picks a handler by
    /// prefix.
    /// </summary>
    public interface IInformationPointContentService
    {
        /// <summary>
        /// Looks through the Content service's PrefixToType lookup dictionary to find the correct prefix corresponding to the given contentsource, then returns an IContentItemReference, where prefix is set in the dictionary, and the id is contentsource - prefix, being the rest of the string.
        /// </summary>
        IContentItemReference GetReferenceFromString(string contentSource);

        /// <summary>
        /// Builds a string from an IContentItemReference. I.E returns the Prefix key from the passed IContentItemReference, then appended with the ContentID.
        /// </summary>
        string GetStringFromReference(IContentItemReference reference);

        /// <summary>
        /// Associates a given Prefix string with a Content Attachment handler type, so that it can build the correct Content Attachment handler from the attachemnt ID string. For example, a content prefix of "VIDEO://" may be registered with a type of IContentItemHandler_Video.
        /// </summary>
        void RegisterHandler(Type handler, string prefix);
    }
}
