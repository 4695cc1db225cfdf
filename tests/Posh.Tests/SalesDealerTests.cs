/*
 * Checks how SalesDealer sorts the fields of a dealer line into a name and per-division codes. It
 * also checks how ObservableSalesDealer turns those codes into division and code pairs, including
 * the single code of a Canadian dealer.
 */
using Posh.Pi;
using Xunit;

namespace Posh.Tests;

public class SalesDealerTests
{
    [Fact]
    public void A_dealer_line_gives_its_codes_and_name_in_any_order()
    {
        var dealer = new SalesDealer(new[] { "l54321", "Smith Motors", "F12345" });

        Assert.Equal("Smith Motors", dealer.DealerName);
        Assert.Equal("12345", dealer.LanromexCode);
        Assert.Equal("54321", dealer.LincolnCode);

        // With no prefixes the fields are taken by position: the first field is the first code,
        // the second is the second code, and the name falls back to the first field.
        var unprefixed = new SalesDealer(new[] { "11111", "22222", "33333" });
        Assert.Equal("11111", unprefixed.LanromexCode);
        Assert.Equal("22222", unprefixed.LincolnCode);
        Assert.Equal("11111", unprefixed.DealerName);

        Assert.Throws<ArgumentException>(() => new SalesDealer(Array.Empty<string>()));
    }

    [Fact]
    public void Dealer_codes_are_given_per_division_and_once_for_a_Canadian_dealer()
    {
        var us = new ObservableSalesDealer(new SalesDealer { DealerID = 7, DealerName = "US", LanromexCode = "12345", LincolnCode = "54321" });
        Assert.Equal(new[] { "F:12345", "L:54321" }, us.GetDealerCodes().Select(c => $"{c.Division}:{c.DealerCode}"));

        // Only LanromexCode is set here, yet LincolnCode reads the same value, and GetDealerCodes
        // yields one entry under division C for dealer 8.
        var canada = new ObservableSalesDealer(new SalesDealer { DealerID = 8, DealerName = "CA" }) { LanromexCode = "A1234" };
        Assert.Equal("A1234", canada.LincolnCode);
        var code = Assert.Single(canada.GetDealerCodes());
        Assert.Equal(("C", "A1234", 8), (code.Division, code.DealerCode, code.DealerID));
    }
}
