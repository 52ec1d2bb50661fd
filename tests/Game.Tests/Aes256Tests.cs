/*
 * Checks that Aes256.Encrypt changes a string holding non-ASCII text and that Decrypt returns it
 * unchanged.
 */
using Xunit;

public class Aes256Tests
{
    [Fact]
    public void Encrypted_text_decrypts_back()
    {
        string secret = Aes256.Encrypt("金币=1200;元宝=35");
        Assert.NotEqual("金币=1200;元宝=35", secret);
        Assert.Equal("金币=1200;元宝=35", Aes256.Decrypt(secret));
    }
}
