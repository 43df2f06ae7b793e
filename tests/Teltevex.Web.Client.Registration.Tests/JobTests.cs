/*
 * Runs the program's encrypt and decrypt jobs on a fresh copy of the program and checks the
 * credentials in its .config appSettings. encrypt stores the credentials in encrypted form, and
 * decrypt prints them back in clear.
 */
using Teltevex.Web.Client.Registration.Helpers;
using Xunit;

namespace Teltevex.Web.Client.Registration.Tests
{
    public class EncryptDecryptJobTests
    {
        [Fact]
        public void Encrypt_stores_user_and_password_encrypted()
        {
            using (var run = new ProgramRun())
            {
                Assert.Equal(0, run.Run("encrypt", "alice", "secret"));
                Assert.NotEqual("alice", run.Setting("USER_NAME"));
                Assert.NotEqual("secret", run.Setting("PASSWORD"));
                Assert.Equal("alice", EncryptionHelper.DecryptClear(run.Setting("USER_NAME")));
                Assert.Equal("secret", EncryptionHelper.DecryptClear(run.Setting("PASSWORD")));

                // Given only a user name, the job empties the stored password instead of keeping
                // the one from the earlier run.
                Assert.Equal(0, run.Run("encrypt", "bob"));
                Assert.Equal("bob", EncryptionHelper.DecryptClear(run.Setting("USER_NAME")));
                Assert.Equal("", run.Setting("PASSWORD"));
            }
        }

        [Fact]
        public void Decrypt_prints_stored_user_and_password_in_clear()
        {
            using (var run = new ProgramRun())
            {
                run.Set("USER_NAME", EncryptionHelper.EncryptClear("alice"));
                run.Set("PASSWORD", EncryptionHelper.EncryptClear("secret"));

                Assert.Equal(0, run.Run("decrypt"));
                // The labels are padded to the same width, so both colons line up after ten
                // characters.
                Assert.Contains("USER_NAME :alice", run.Output);
                Assert.Contains("PASSWORD  :secret", run.Output);
            }
        }
    }
}
