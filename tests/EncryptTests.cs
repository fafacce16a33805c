/*
 * Checks that gEncrypt number codes and the float time-code extension methods round-trip, and that
 * malformed codes of either kind read back as zero instead of throwing.
 */
using Xunit;

public class EncryptTests : Fresh
{
	[Theory]
	[InlineData(0)]
	[InlineData(7)]
	[InlineData(1234567890)]
	public void NumberCodeRoundTrips(int number)
	{
		Assert.Equal(number, gEncrypt.DecryptINT(gEncrypt.EncryptINT(number)));
	}

	[Fact]
	public void CorruptNumberCodeReadsZero()
	{
		Assert.Equal(0, gEncrypt.DecryptINT("NV"));
		Assert.Equal(0, gEncrypt.DecryptINT("aGx"));
	}

	[Theory]
	[InlineData(0.5f, "550050")]
	[InlineData(75.25f, "411525")]
	[InlineData(1199.99f, "195999")]
	public void TimeCodeRoundTripsToTheHundredth(float seconds, string code)
	{
		Assert.Equal(code, seconds.ToTimeCode());
		// The precision 2 compares after rounding to two decimals, so 1199.99 need not return
		// bit-exact.
		Assert.Equal(seconds, code.FromTimeCode(), 2);
	}

	[Fact]
	public void CorruptTimeCodeReadsZero()
	{
		Assert.Equal(0f, "4175xx".FromTimeCode());
		// Substring keeps "4175", a code two characters short.
		Assert.Equal(0f, "417500".Substring(0, 4).FromTimeCode());
		Assert.Equal(0f, "419900".FromTimeCode());
	}
}
