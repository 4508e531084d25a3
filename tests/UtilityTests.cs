/*
 * Checks Utility's text helpers: money written with commas, with or without a following space,
 * read back to numbers, and apostrophes swapped for backquotes on the way into SQL text and back.
 */
using POS;
using Xunit;

public class UtilityTests
{
	readonly Utility u = new Utility();

	[Fact]
	public void MoneyTextIsFormattedAndReadBack()
	{
		// Two decimals are kept, so .891 becomes .89.
		Assert.Equal("1,234,567.89", u.Comma("1234567.891"));
		Assert.Equal("1, 234.50", u.Comma2("1234.5"));
		Assert.Equal("1234.50", u.Uncomma("1, 234.50"));
		Assert.Equal(1234.5, u.ToDouble(u.Comma2("1234.5")));
		// Text that is not a number reads as 0.
		Assert.Equal(0, u.ToDouble("abc"));
		Assert.Equal("O`Neil", u.SqlString("  O'Neil "));
		Assert.Equal("O'Neil", u.UiString("O`Neil"));
	}

	[Fact]
	public void NoSeparatorStandsBeforeTheFirstDigit()
	{
		// Six digits split evenly into groups, so no separator may lead, even after a minus sign.
		Assert.Equal("123,456.00", u.Comma("123456"));
		Assert.Equal("-123,456.00", u.Comma("-123456"));
		Assert.Equal("123, 456.00", u.Comma2("123456"));
		Assert.Equal("-123.00", u.Comma2("-123"));
	}
}
