/*
 * Fills the static name table of VehicleNameFormatter, then checks that lookups ignore case and
 * surrounding spaces and give the first listed name as the standard. An unknown name returns false
 * and gives the input back for both entries.
 */
using Precision;
using Xunit;

namespace Posh.Tests;

/// <summary>The name formatter is static, so this shares the app tests' collection.</summary>
[Collection("App statics")]
public class VinCompileTests
{
    [Fact]
    public void Vehicle_names_are_standardized_from_the_name_table()
    {
        VehicleNameFormatter.SetStandardFormats(new() { ["Super Duty"] = new[] { "F-SERIES SD", "Super Duty" } });

        Assert.Equal("F-SERIES SD", VehicleNameFormatter.Standardize(" super duty "));
        Assert.Equal("Maverick", VehicleNameFormatter.Standardize("Maverick"));
        Assert.True(VehicleNameFormatter.GetStandardNames("Super Duty", out var names));
        Assert.Equal("Super Duty", names[1]);
        Assert.False(VehicleNameFormatter.GetStandardNames("Ranger", out names));
        Assert.Equal(new[] { "Ranger", "Ranger" }, names);
    }
}
