/*
 * Encrypts a text with a password and salt, checks the result differs, decrypts it back, and
 * expects a CryptographicException for a wrong password.
 */
using System.Security.Cryptography;
using Xunit;

public class EncryptionTests
{
	[Fact]
	public void RoundTripGivesTheTextBackAndAWrongPasswordFails()
	{
		string secret = EncryptionUtils.Encrypt("<WP8StoreUnlock />", "password", "salt1234");
		Assert.NotEqual("<WP8StoreUnlock />", secret);
		Assert.Equal("<WP8StoreUnlock />", EncryptionUtils.Decrypt(secret, "password", "salt1234"));
		Assert.Throws<CryptographicException>(() => EncryptionUtils.Decrypt(secret, "wrong", "salt1234"));
	}
}
