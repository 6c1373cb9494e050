/*
 * Tests that Authorization reads its users from a file under a per-test configuration folder. With
 * no file, the default account signs in and any login is granted rights. Once a file is saved,
 * only the saved users count, each with its own rights.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using Fiber.Service;
using Xunit;

namespace Fiber.Tests
{
    public class AuthorizationTests : IDisposable
    {
        private readonly string home;

        public AuthorizationTests()
        {
            // The user file lies two folders above the application data folder.
            home = Path.Combine(Path.GetTempPath(), "fiber-auth-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(home, "a", "b"));
            // On Mono and .NET on Linux the application data folder follows XDG_CONFIG_HOME.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(home, "a", "b"));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
        }

        [Fact]
        public void WithoutUserFileOnlyTheDefaultAccountSignsIn()
        {
            var auth = new Authorization();

            Assert.True(auth.Verify("user", "1234"));
            Assert.False(auth.Verify("user", "12345"));
            // With no user file, even an unknown login is granted Journal access.
            Assert.True(auth.AccessItem("anyone", AccessType.Journal));
        }

        [Fact]
        public void SavedUserSignsInWithItsPasswordAndGetsOnlyItsRights()
        {
            var editor = new Authorization
            {
                DBAppCollection = new ObservableCollection<DataBaseItem>
                {
                    new DataBaseItem { Login = "admin", Pass = "root", DBEdit = true },
                    new DataBaseItem { Login = "oper", Pass = "secret", ReadConf = true, Journal = true }
                }
            };
            // A second Authorization reads back this saved file.
            Assert.True(editor.SaveToFile());

            var auth = new Authorization();

            Assert.True(auth.Verify("oper", "secret"));
            // The password check is case-sensitive.
            Assert.False(auth.Verify("oper", "Secret"));
            // The saved list replaces the default account, so "user"/"1234" no longer signs in.
            Assert.False(auth.Verify("user", "1234"));
            Assert.True(auth.AccessItem("oper", AccessType.Journal));
            Assert.False(auth.AccessItem("oper", AccessType.Tech));
            Assert.False(auth.AccessItem("oper", AccessType.DBEdit));
        }
    }
}
