/*
 * Tests the cloud sign-in path against a local CloudHost that is built for one user. Start clears
 * PlayerPrefs, starts the host on a free loopback URL, then builds and initializes a
 * LanraTixCloudService and connects it to the host. Every test calls Start first and stops the
 * host at its end. The tests are synchronous, so each async call goes through Run, which blocks
 * until the call finishes. The PIN test builds a second cloud service over the same PlayerPrefs to
 * model a fresh start of the app.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using CloudServer;
using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Core.Cloud.Services;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTixPlatform.Platform.Core.Cloud.Infrastructure;
using Talneto.LanraTixPlatform.Platform.Unity.Settings;
using Talneto.LanraTixPlatform.Systems.ServerSelection;
using UnityEngine;
using Xunit;

namespace Tests.SignIn
{
    public class SignInTests
    {
        /// <summary>
        /// CloudHost is built for this address, so a sign-in with any other address is refused, as
        /// the first test shows.
        /// </summary>
        const string User = "ada@example.com";

        /// <summary>
        /// Runs the async action on the thread pool and blocks until it finishes.
        /// GetAwaiter().GetResult() rethrows the action's own exception rather than an
        /// AggregateException.
        /// </summary>
        static T Run<T>(Func<Task<T>> action) => Task.Run(action).GetAwaiter().GetResult();

        // The cloud stand-in on a free loopback port, and the cloud service joined as BaseInstaller binds it.
        readonly UserDefinedLoginServerCollection m_servers = new UserDefinedLoginServerCollection();

        (CloudHost, LanraTixCloudService, LanraTixServer) Start()
        {
            // Clears whatever an earlier test persisted in PlayerPrefs, so each test starts with
            // nothing remembered.
            PlayerPrefs.DeleteAll();
            var server = new CloudHost(User);
            // The lambda returns 0 only because Run needs a Task<T>; StartAsync itself yields
            // nothing.
            Run(async () => { await server.StartAsync(Tests.WindowInput.StreamTests.FreeUrl()); return 0; });
            var cloud = new LanraTixCloudService(ScriptableObject.CreateInstance<VersionSettings>(), m_servers, new SettingsService(), null);
            cloud.Initialize(null);
            var target = new LanraTixServer { Name = "test", Url = server.Url };
            // The connect is asserted here, so an unreachable host fails during setup instead of
            // showing up later as a sign-in failure.
            Assert.Equal(ConnectResult.Success, Run(() => cloud.ConnectToLanraTix(target)));
            return (server, cloud, target);
        }

        [Fact]
        public void APasswordSignInOfAnotherUserIsRefused()
        {
            var (server, cloud, _) = Start();
            // Both sign-ins use the same password, so the later refusal comes from the address,
            // not from the password.
            Assert.Equal(SignInResult.Success, Run(() => cloud.PasswordSignIn(User, "x")));
            Assert.Equal(User, cloud.Account.Current.Email);
            Assert.Equal(SignInResult.SignInFailed, Run(() => cloud.PasswordSignIn("eve@example.com", "x")));
            Run(async () => { await server.StopAsync(); return 0; });
        }

        // Quick sign-in: a remembered account unlocked with its 6-digit PIN on a fresh start; three wrong PINs forget it.
        [Fact]
        public void QuickSignInWithPincodeAndTheThreeTriesRule()
        {
            var (server, cloud, target) = Start();
            // Built with nulls and an empty IPlayerService; only the cloud service matters to
            // these calls.
            var signIn = new SignInService(null, Fake<IPlayerService>(), cloud, null);
            Run(() => cloud.PasswordSignIn(User, "x"));
            // Must follow the successful password sign-in on the line before, because it remembers
            // the account that is signed in right now.
            signIn.StoreSignInWithPincode("123456");
            // The account id is kept so the second service can ask for this remembered account.
            var id = cloud.Account.Current.Id;
            // A new service with its own server collection that is never connected; the restore is
            // told the target explicitly.
            var again = new LanraTixCloudService(ScriptableObject.CreateInstance<VersionSettings>(), new UserDefinedLoginServerCollection(), new SettingsService(), null);
            again.Initialize(null);
            signIn = new SignInService(null, Fake<IPlayerService>(), again, null);
            Assert.Equal(SignInResult.Success, Run(() => signIn.RestoreSignInWithPincode(target, id, "123456")));
            Assert.True(signIn.IsSignedIn);
            // A successful restore leaves exactly one entry in the device's sign-in history for
            // the host URL.
            Assert.Single(signIn.GetDistinctDeviceSignInHistory(target.Url));
            // Wrong PINs count down: the first gives InvalidPincode, the second
            // InvalidPincodeLastTry, and the third InvalidPincodeReset.
            Assert.Equal(SignInResult.InvalidPincode, Run(() => signIn.RestoreSignInWithPincode(target, id, "000000")));
            Assert.Equal(SignInResult.InvalidPincodeLastTry, Run(() => signIn.RestoreSignInWithPincode(target, id, "000000")));
            Assert.Equal(SignInResult.InvalidPincodeReset, Run(() => signIn.RestoreSignInWithPincode(target, id, "000000")));
            // After the reset, even the right PIN gives UserNotFound, because the remembered
            // account is gone.
            Assert.Equal(SignInResult.UserNotFound, Run(() => signIn.RestoreSignInWithPincode(target, id, "123456")));
            Run(async () => { await server.StopAsync(); return 0; });
        }

        [Fact]
        public void ARefreshTokenIsReadUnderTheKeyItIsStoredUnder()
        {
            var storage = new StorageService();
            // The token is stored and read back under the same URL key.
            storage.StoreRefreshToken("https://cloud.example/api", "r1");
            Assert.Equal("r1", storage.GetRefreshToken("https://cloud.example/api"));
        }

        // A stand-in for a service the test doesn't exercise: every member answers an empty value.
        static T Fake<T>() => DispatchProxy.Create<T, Empty>();

        /// <summary>
        /// DispatchProxy.Create needs a non-sealed proxy type with a public parameterless
        /// constructor, which is why this is a public nested class.
        /// </summary>
        public class Empty : DispatchProxy
        {
            /// <summary>
            /// Every call answers by return type. Task gives a completed task, Task&lt;int&gt;
            /// gives FromResult(0), Task&lt;string&gt; gives FromResult&lt;string&gt;(null), and
            /// void gives null.
            /// </summary>
            protected override object Invoke(MethodInfo method, object[] args)
            {
                var t = method.ReturnType;
                if (t == typeof(Task)) return Task.CompletedTask;
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Task<>))
                    return typeof(Task).GetMethod("FromResult").MakeGenericMethod(t.GetGenericArguments()[0]).Invoke(null, new[] { New(t.GetGenericArguments()[0]) });
                return New(t);
            }

            /// <summary>
            /// Because &amp;&amp; binds tighter than ||, the last test reads as "no parameterless
            /// constructor and not a value type". Void, string, abstract types (interfaces
            /// included) and such classes give null. Value types such as int give their default, 0.
            /// </summary>
            static object New(Type t) => t == typeof(void) || t == typeof(string) || t.IsAbstract || t.GetConstructor(Type.EmptyTypes) == null && !t.IsValueType ? null : Activator.CreateInstance(t);
        }
    }
}
