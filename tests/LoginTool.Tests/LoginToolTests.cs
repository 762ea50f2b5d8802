/*
 * Runs the built login tool end to end against the sign-in server that SignInFixture shares across
 * the "SignIn" collection. Each run gets a HOME of its own for the token cache, or shares one to
 * test caching and logout. Server.Refuse makes the server refuse pairing. Tests that set it always
 * reset it in finally, so later tests in the collection see normal pairing.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace LoginTool.Tests
{
    /// <summary>
    /// xUnit runs tests in one collection one after another, so a Refuse change cannot reach a test
    /// running at the same time.
    /// </summary>
    [Collection("SignIn")]
    public class LoginToolTests
    {
        private readonly SignInFixture signIn_;

        public LoginToolTests(SignInFixture signIn)
        {
            signIn_ = signIn;
        }

        /// <summary>
        /// The output must be exactly {"access_token":"..."} with optional trailing whitespace. Any
        /// other output yields an empty token.
        /// </summary>
        private static string Token(string output) => Regex.Match(output, "^\\{\"access_token\":\"(\\w+)\"\\}\\s*$").Groups[1].Value;

        [Fact]
        public void ApprovedPairingPrintsTheAccessToken()
        {
            var run = SignInFixture.RunTool(SignInFixture.NewHome(), "--appid", "X", "--output-token");
            Assert.True(run.ExitCode == 0, run.Err);
            Assert.NotEmpty(Token(run.Out));
        }

        [Fact]
        public void SecondRunUsesTheStoredTokensWithoutPairing()
        {
            var home = SignInFixture.NewHome();
            var first = SignInFixture.RunTool(home, "--appid", "X", "--output-token");
            // Refusing after the first run means the second run can succeed only from the tokens
            // stored under the same home.
            signIn_.Server.Refuse = true;
            try
            {
                var second = SignInFixture.RunTool(home, "--appid", "X", "--output-token");
                Assert.True(second.ExitCode == 0, second.Err);
                Assert.Equal(Token(first.Out), Token(second.Out));
            }
            finally
            {
                signIn_.Server.Refuse = false;
            }
        }

        [Fact]
        public void RefusedPairingEndsWithAnErrorNotAToken()
        {
            signIn_.Server.Refuse = true;
            try
            {
                var run = SignInFixture.RunTool(SignInFixture.NewHome(), "--appid", "X", "--output-token");
                Assert.NotEqual(0, run.ExitCode);
                // A refused pairing writes nothing to stdout; the error goes to stderr.
                Assert.Equal("", run.Out);
                Assert.Contains("Login failed", run.Err);
            }
            finally
            {
                signIn_.Server.Refuse = false;
            }
        }

        [Fact]
        public void LogoutMakesTheNextRunPairAgain()
        {
            var home = SignInFixture.NewHome();
            var first = SignInFixture.RunTool(home, "--appid", "X", "--output-token");
            // -o logs out, clearing the tokens stored under this home.
            Assert.Equal(0, SignInFixture.RunTool(home, "--appid", "X", "-o").ExitCode);
            var again = SignInFixture.RunTool(home, "--appid", "X", "--output-token");
            Assert.True(again.ExitCode == 0, again.Err);
            // The next run pairs again and gets a different token.
            Assert.NotEqual(Token(first.Out), Token(again.Out));
        }
    }
}
