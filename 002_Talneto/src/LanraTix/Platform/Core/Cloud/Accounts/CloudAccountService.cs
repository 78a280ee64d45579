/*
 * Works on the signed-in account through the REST client that LanraTixClientService holds. Every
 * call reads Api again, so a client that was dropped or replaced between calls is picked up; with
 * no client, reads return null and writes do nothing. Current is set from outside and supplies the
 * account id for pictures, new avatars, deletion and the admin check. GetLicense keeps its result
 * for GetSavedLicense. Each avatar setter reads the stored avatar, changes one field and posts the
 * whole model back.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Talneto.LanraTix.Platform.Core.Cloud.Api;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTix.Platform.Core.Cloud.Services;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Core.Cloud.Accounts
{
    /// <summary>
    /// The signed-in account, through the accounts and licence APIs of the connected server. Calls made
    /// while not connected return null.
    /// </summary>
    internal sealed class CloudAccountService : ICloudAccountService
    {
        private const string AdminRole = "Admin";

        private readonly LanraTixClientService m_client;
        /// <summary>
        /// The result of the last GetLicense call. It is null before the first call, and is
        /// overwritten with null when that call finds no connection.
        /// </summary>
        private License m_license;

        public CloudAccountService(LanraTixClientService client)
        {
            m_client = client;
        }

        public AccountModel Current { get; set; }

        private OpenApiRestClient Api => m_client.Client;

        public async Task<License> GetLicense()
        {
            var model = Api == null ? null : await Api.License.GetMe();
            m_license = model == null ? null : new License(model);
            return m_license;
        }

        public License GetSavedLicense()
        {
            return m_license;
        }

        public Task<ProfileData> GetProfilePicture()
        {
            // With no current account or no id, this returns an already completed task holding
            // null.
            return Current?.Id == null ? Task.FromResult<ProfileData>(null) : GetProfilePicture(Current.Id);
        }

        /// <summary>
        /// Downloads the picture to the cache folder; null when the account has none.
        /// </summary>
        public async Task<ProfileData> GetProfilePicture(string accountId)
        {
            if (Api == null || string.IsNullOrEmpty(accountId))
            {
                return null;
            }

            using var response = await Api.Accounts.GetPicture(accountId);
            // Every failure status, 404 included, gives null instead of an exception.
            if (response.StatusCode == HttpStatusCode.NotFound || !response.IsSuccessStatusCode)
            {
                return null;
            }

            // CreateDirectory does nothing when the folder already exists.
            var folder = Path.Combine(Application.persistentDataPath, "profilePictures");
            Directory.CreateDirectory(folder);
            // Characters that are invalid in file names are dropped by splitting on them and
            // joining the pieces. Example: "ab/c" becomes "abc.png".
            var fileName = Path.Combine(folder, string.Concat(accountId.Split(Path.GetInvalidFileNameChars())) + ".png");
            // An earlier download for the same account is overwritten.
            await File.WriteAllBytesAsync(fileName, await response.Content.ReadAsByteArrayAsync());
            return new ProfileData(fileName);
        }

        /// <summary>
        /// Null when no avatar is stored yet (the server answers 404), as its caller expects.
        /// </summary>
        public async Task<AvatarModel> GetAvatar()
        {
            try
            {
                // Only a 404 is swallowed; any other RestException reaches the caller.
                return Api == null ? null : await Api.Accounts.GetAvatar();
            }
            catch (Infrastructure.Rest.RestException e) when (e.StatusCode == HttpStatusCode.NotFound)
            {
                return null;
            }
        }

        public async Task<AvatarModel> GetAvatarById(string accountId)
        {
            // Unlike GetAvatar, this does not catch a 404.
            return Api == null ? null : await Api.Accounts.GetAvatar(accountId);
        }

        /// <summary>
        /// Each setter is a full read, change and post round trip. Setting two attributes costs two
        /// round trips, and the second reads what the first posted only if the first was awaited.
        /// </summary>
        public Task SetAvatarCode(string avatarCode) => UpdateAvatar(a => a.AvatarCode = avatarCode);
        public Task SetAvatarName(string name) => UpdateAvatar(a => a.Name = name);
        public Task SetAvatarBodyType(string bodyType) => UpdateAvatar(a => a.BodyType = bodyType);
        public Task SetAvatarSkinColor(Color color) => UpdateAvatar(a => a.SkinColor = color.ToColorModel());
        public Task SetAvatarHairStyle(string hairStyle) => UpdateAvatar(a => a.HairStyle = hairStyle);
        public Task SetAvatarHairColor(Color color) => UpdateAvatar(a => a.HairColor = color.ToColorModel());
        public Task SetAvatarClothingColor(Color color) => UpdateAvatar(a => a.ClothingColor = color.ToColorModel());

        /// <summary>
        /// Reads the stored avatar (a new one when there is none), changes one attribute and stores it.
        /// </summary>
        private async Task UpdateAvatar(Action<AvatarModel> change)
        {
            if (Api == null)
            {
                return;
            }

            AvatarModel avatar;
            try
            {
                avatar = await Api.Accounts.GetAvatar();
            }
            catch (Infrastructure.Rest.RestException e) when (e.StatusCode == HttpStatusCode.NotFound)
            {
                avatar = null;
            }

            // When no avatar is stored yet, a new one is started with the current account's id;
            // that id is null when there is no current account.
            avatar ??= new AvatarModel { Id = Current?.Id };
            change(avatar);
            // The whole model is posted, so fields this change did not touch are sent back as they
            // were read. A failure status throws HttpRequestException.
            using var response = await Api.Accounts.PostAvatar(avatar);
            response.EnsureSuccessStatusCode();
        }

        public async Task DeleteAccountAsync()
        {
            if (Api == null || Current?.Id == null)
            {
                return;
            }

            using var response = await Api.Accounts.DeleteById(Current.Id);
            response.EnsureSuccessStatusCode();
            // Cleared only after the server confirmed the deletion; a failure status throws first
            // and leaves Current set.
            Current = null;
        }

        public bool IsAdmin()
        {
            // The role match ignores case, so "admin" and "ADMIN" both count.
            return Current?.Roles != null && Current.Roles.Any(r => string.Equals(r, AdminRole, StringComparison.OrdinalIgnoreCase));
        }
    }
}
