/*
 * Holds request header names and builds a bearer value from a token, returning an empty string for
 * a blank token.
 */
namespace Talneto.LanraTix.Platform.Core.Cloud.Infrastructure.Rest
{
    static class Authorization
    {
        public const string Header = "Authorization";
        public const string ApiKey = "BZ-Api-Key";
        public static string CreateHeader(string token)
        {
            return string.IsNullOrWhiteSpace(token) ? string.Empty : $"Bearer {token}";
        }
    }
}
