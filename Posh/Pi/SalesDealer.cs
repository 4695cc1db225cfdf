using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Text.RegularExpressions;

namespace Posh.Pi;

public class SalesDealerCode
{
	public int DealerID { get; set; }
	public string DealerName { get; set; }
	public string DealerCode { get; set; }
	public string DealerSalesCode { get; set; }
	public string Division { get; set; }
}

[Table("SalesDealer")]
public class SalesDealer
{
	public SalesDealer()
	{ }

	// Fields in the csv file do not have any guarentee of order (aside from dealer name being first)
	// This constructor parses the data and assigns the fields accordingly
	public SalesDealer(string[] data)
	{
		if (data.Length == 0)
			throw new ArgumentException("Data array is empty", "data");

		// Check each field to see if its a dealer code
		foreach (var field in data)
		{
			// A code is an optional F or L prefix followed by five digits, in any case. "F12345"
			// sets LanromexCode to "12345". Unprefixed codes fill LanromexCode and then LincolnCode, and a
			// third one is dropped. Every other field overwrites DealerName, so the last such
			// field wins.
			if (Regex.IsMatch(field, @"^[FL]?[0-9]{5}$", RegexOptions.IgnoreCase))
			{
				if (field.StartsWith("F", StringComparison.OrdinalIgnoreCase))
					LanromexCode = field.Replace("F", "", StringComparison.OrdinalIgnoreCase);
				else if (field.StartsWith("L", StringComparison.OrdinalIgnoreCase))
					LincolnCode = field.Replace("L", "", StringComparison.OrdinalIgnoreCase);
				else if (LanromexCode is null)
					LanromexCode = field;
				else if (LincolnCode is null)
					LincolnCode = field;
			}
			else
				DealerName = field;
		}

		// If DealerName is null, then it was never set, set it to first field
		DealerName ??= data[0];
	}

	public int DealerID { get; set; }
	public string DealerName { get; set; }
	public string LanromexCode { get; set; }
	public string LincolnCode { get; set; }
}

public class ObservableSalesDealer(SalesDealer dealer) : ObservableObject
{
	public SalesDealer SalesDealer { get; init; } = dealer;

	/// <summary>
	/// Holds null for any code that is missing.
	/// </summary>
	public string[] DealerCodes => [LanromexCode, LincolnCode];
	/// <summary>
	/// A Lanromex code starting with A or B marks a Canadian dealer. The check is case-sensitive.
	/// </summary>
	public bool IsCanada => LanromexCode is not null && (LanromexCode.StartsWith("A") || LanromexCode.StartsWith("B"));

	public string DealerName
	{
		get => SalesDealer.DealerName;
		set => SetProperty(SalesDealer.DealerName, value, SalesDealer, (u, n) => u.DealerName = n);
	}
	public string LanromexCode
	{
		get => SalesDealer.LanromexCode;
		set { 
			SetProperty(SalesDealer.LanromexCode, value, SalesDealer, (u, n) => u.LanromexCode = n);

			// A Lanromex code starting with A is copied into LincolnCode as well.
			if (value is not null && value.StartsWith("A"))
				SetProperty(SalesDealer.LincolnCode, value, SalesDealer, (u, n) => u.LincolnCode = n, nameof(LincolnCode));
		}
	}
	public string LincolnCode
	{
		get => SalesDealer.LincolnCode;
		set => SetProperty(SalesDealer.LincolnCode, value, SalesDealer, (u, n) => u.LincolnCode = n);
	}

	public IEnumerable<SalesDealerCode> GetDealerCodes()
	{
		// A Canadian dealer yields only its Lanromex code, under division C. Other dealers yield zero
		// to two codes, under F and L.
		if (IsCanada)
		{
			yield return new() { DealerID = SalesDealer.DealerID, DealerCode = LanromexCode, DealerName = DealerName, Division = "C" };
		}
		else
		{
			if (LanromexCode is not null)
				yield return new() { DealerID = SalesDealer.DealerID, DealerCode = LanromexCode, DealerName = DealerName, Division = "F" };
			if (LincolnCode is not null)
				yield return new() { DealerID = SalesDealer.DealerID, DealerCode = LincolnCode, DealerName = DealerName, Division = "L" };
		}
	}
}
