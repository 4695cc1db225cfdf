/*
 * Translates option codes between WERS and Concep forms using a dictionary of WbdoTranslation
 * records. It also moves replacement codes back to their originals and moves two-character
 * reframing short codes between an option list and a reframing key. It encodes powertrains as
 * "engine/trans|group" and decodes them into 99- and 44-prefixed codes. A Translator is built once
 * from lookup arrays and then only read; the instance methods and the extension methods in
 * TranslatorExtensions share its data.
 */
using Precision.Common.Data.JSONConverters;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Precision.Common.Data
{
	public class Translator
	{
		/// <summary>
		/// Keyed by the code being translated from; a toward-Concep lookup uses the key directly,
		/// while the reverse direction scans the values.
		/// </summary>
		private readonly Dictionary<string, WbdoTranslation> translations;
		/// <summary>
		/// Replacements grouped by the order property they apply to; the dictionary stays empty
		/// when none are supplied.
		/// </summary>
		internal readonly Dictionary<string, WbdoReplacement[]> wbdoReplacements = new();
		public readonly ValteFen_PowertrainLookup[] powertrain_lookups;
		public readonly ReframingCode[] Reframings;

		/// <summary>
		/// Create an Option Translator from a Dictionary<WERS, Concep>
		/// </summary>
		/// <param name="translations"></param>
		public Translator(Dictionary<string, WbdoTranslation> translations, ValteFen_PowertrainLookup[] powertrainLookups, WbdoReplacement[]? replacements, ReframingCode[] reframings)
		{
			this.translations = translations;
			this.powertrain_lookups = powertrainLookups;
			this.Reframings = reframings;
			if (replacements != null)
				wbdoReplacements = replacements
					.GroupBy(x => x.PropertyName)
					.ToDictionary(x => x.Key, x => x.ToArray());
		}

		public bool TryGetValue(string code, out WbdoTranslation translation)
		{
			return translations.TryGetValue(code, out translation);
		}

		[Obsolete("Use GetTranslations instead", error: true)]
		public void Translate(string[] codes, bool toConcep, out string[] unknownCodes)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Returns null when no record matches. The reverse direction is a linear scan that takes
		/// the first record whose ConcepCode matches.
		/// </summary>
		public string? TranslateCode(string code, bool toConcep)
		{
			WbdoTranslation? translation = null;
			if (toConcep)
				translations.TryGetValue(code, out translation);
			else if (!toConcep)
				translation = translations.Values.FirstOrDefault(x => x.ConcepCode == code);

			if (translation == null) return null;
			return toConcep ? translation.ConcepCode : translation.WersCode;
		}

		/// <summary>
		/// Output keeps the input order, with null for untranslated entries; null or empty inputs
		/// are passed through unchanged. A failed Concep-to-WERS lookup retries with the
		/// OriginalCode of a replacement whose NewCode matches. That replacement's OptionID is then
		/// appended once, so the result can be longer than codes, and appended entries are not
		/// translated.
		/// </summary>
		public string[] GetTranslations(string[] codes, bool toConcep, out string[] unknownCodes)
		{
			List<string> invalids = new();
			List<string> results = new(codes);
			for (int i = 0; i < codes.Length; i++)
			{
				if (string.IsNullOrEmpty(results[i])) continue;
				string? translated = TranslateCode(results[i], toConcep);
				if (!toConcep && translated == null)
				{
					// This means we didn't find the WERS
					// Maybe we are in a transitional period?
					var bestGuess = wbdoReplacements
						.SelectMany(x => x.Value)
						.FirstOrDefault(x => x.NewCode == results[i]);

					if (bestGuess != null)
					{
						translated = TranslateCode(bestGuess.OriginalCode, toConcep);
						
						// Restore the Wers Code if needed
						if (!results.Contains(bestGuess.OptionID))
							results.Add(bestGuess.OptionID);
					}
				}

				results[i] = translated;
				if (translated == null) invalids.Add(codes[i]);
			}

			// Filter out the CVOS codes from our unknown list
			unknownCodes = invalids.Where(x => !string.IsNullOrEmpty(x) && x.Length < 5).ToArray();

			return results.ToArray();
		}

		/// <summary>
		/// Will apply OptionCode updates to the IOrder, and update Options (OptionID)
		/// </summary>
		/// <param name="xl"></param>
		internal void UndoWbdoReplacement(IOrder xl)
		{
			if (wbdoReplacements == null) return;
			
			foreach (WbdoReplacement[] replacements in this.wbdoReplacements.Values)
			{
				replacements.PerformReplacements(xl);
			}
		}

		/// <summary>
		/// Builds a new array on every access.
		/// </summary>
		public WbdoTranslation[] AllTranslations => translations.Values.ToArray();

		/// <summary>
		/// The first two-character option is taken as the short code. It is removed from the result
		/// whether or not a matching reframing exists. For example, options ["AB12","Q7","CD"] give
		/// ["AB12","CD"], and reframingKey is set only if region and "Q7" match.
		/// </summary>
		public string[] ExtractReframingKey(string regionCode, string[] options, out int? reframingKey)
		{
			// Find the code
			var optionList = options.ToList();
			var shortCode = optionList.FirstOrDefault(x => x.Length == 2);

			reframingKey = null;
			if (shortCode != null)
			{
				// Find Reframing Key if possible
				var keys = Reframings.Where(x => x.RegionCode == regionCode && x.ShortCode == shortCode);
				var key = keys.FirstOrDefault();
				if (key != null)
					reframingKey = key.ReframingKey;

				// Remove the short code from Options
				optionList.Remove(shortCode);
			}

			return optionList.ToArray();
		}

		/// <summary>
		/// This is the inverse of ExtractReframingKey. An unknown key adds "??". Union also drops
		/// duplicates and the empty entries are removed by the split, so "A,,B" with short code
		/// "Q7" becomes "A,B,Q7".
		/// </summary>
		public void AddReframingCodeToOptions(AnalystOrder order)
		{
			if (!order.ReframingKey.HasValue) return;

			var shortCode = this.Reframings.Where(x => x.ReframingKey == order.ReframingKey).FirstOrDefault()?.ShortCode;
			shortCode ??= "??";
			order.Options = String.Join(",", order.Options.Split(",", StringSplitOptions.RemoveEmptyEntries).Union(new[] { shortCode }));
		}

		/// <summary>
		/// Translates the Codes to Concep if they exits
		/// If code DOESN'T exist it will return the code
		/// Filters on GlobalHide and Build Specific Hide
		/// </summary>
		/// <param name="Body"></param>
		/// <param name="Pep"></param>
		/// <param name="OptionCodes"></param>
		/// <returns></returns>
		public IEnumerable<string> FilterOptionTranslations(string Body, string Pep, string OptionCodes)
		{
			// This is a lazy iterator, so nothing runs and no warning is logged until the result
			// is enumerated.
			if (string.IsNullOrEmpty(OptionCodes)) yield break;
			var codes = OptionCodes.Split(",");
			// Build entries are matched against "Body:Pep", for example "B1:P2".
			string BodyPep = Body + ":" + Pep;
			foreach (var code in codes)
			{
				// Translation Missing?
				if (!translations.TryGetValue(code, out WbdoTranslation trans))
				{
					Log.Warning("Order '{code}' on {v} has invalid configuration. '{code}' is missing from Translations", code, translations.Values.FirstOrDefault()?.VehicleKey, code);
					yield return code; // We have to return something, so we return the CVOS code
					continue;
				}

				// Global Hide?
				if (trans.GlobalHide != null) continue;

				// Build Hide?
				var typeBuild = trans.Builds.FirstOrDefault(x => x.Build == BodyPep);
				// A missing build entry is only logged; the code is still returned.
				if (typeBuild == null)
					Log.Warning("Translation '{code}' on {v} has invalid configuration. {bodypep} is missing from ImportBuild", trans.WersCode, trans.VehicleKey, BodyPep);
				else if (typeBuild.Hide)
					continue;

				// Return Wers
				yield return trans.ConcepCode ?? trans.WersCode!; // If we donst have a Concep, fallback to Wers
			}
		}

		/// <summary>
		/// Builds: [EngineCode][TransCode]
		/// Remove leading '$' standards
		/// </summary>
		/// <param name="EngineCode">$AA</param>
		/// <param name="TransmissionCode">$M7A</param>
		/// <returns></returns>
		/// 
		public static string EncodePowertrain(string EngineCode, string TransmissionCode)
		{
			// Keeps the last character of each code, so "$AA" and "$M7A" give "A/A". A null code
			// leaves its side empty.
			return $"{EngineCode?.Last()}/{TransmissionCode?.Last()}";
		}
		public static string EncodeEntity(string body, string powertrain)
			=> $"{body}.{powertrain}";

		/// <summary>
		/// Scans every record and matches either column.
		/// </summary>
		public bool DoesCodeExist(string code)
			=> translations.Values.Any(x => x.ConcepCode == code || x.WersCode == code);

		/// <summary>
		/// Reports the Concep codes of listed WERS translations that name at least one build, none
		/// of which equals build when case is ignored. Translations with no builds are never
		/// reported.
		/// </summary>
		public string[] GetInvalidBuilds(List<string> wersCodes, string build)
		{
			return translations.Values.Where(x => wersCodes.Contains(x.WersCode))
				.Where(x => x.Builds.Any() && !x.Builds.Any(k => build.Equals(k.Build, StringComparison.OrdinalIgnoreCase)))
				.Select(x => x.ConcepCode)
				.ToArray();
		}

		public static Powertrain DecodePowertrain(string powertrain) => new Powertrain(powertrain);
		//Engine/Trans or 99*/44*
		public class Powertrain
		{
			public readonly string Engine;
			public readonly string Transmission;
			/// <summary>
			/// Only the text before '|' is parsed, and the rest appears only in error messages, so
			/// "A/B|G1" gives Engine "99A" and Transmission "44B". Null or blank input leaves both
			/// fields null. The engine must be exactly one character and the transmission at most
			/// one.
			/// </summary>
			internal Powertrain(string powertrain)
			{
				if (string.IsNullOrWhiteSpace(powertrain)) return;
				var split = powertrain.Split('|').First().Split('/');
				var pipeIndex = powertrain.IndexOf('|');
				string message = "Invalid Powertrain format.";
				string tip = "Expecting [Engine]/[Tran]";
				if (pipeIndex > -1)
				{
					tip += powertrain.Substring(pipeIndex);
				}
				if (!powertrain.Contains('/'))
				{
					throw new ApplicationException(string.Concat(message, "\r\nMissing '/'\r\n", tip));
				}
				if (string.IsNullOrWhiteSpace(split[0]))
				{
					throw new ApplicationException(string.Concat(message, "\r\nMissing Engine \r\n", tip));
				}
				if (split[0].Length > 1)
				{
					throw new ApplicationException(string.Concat(message, "\r\nEngine is to long\r\n", tip));
				}
				if (split[1].Length > 1)
				{
					throw new ApplicationException(string.Concat(message, "\r\nTrans is to long\r\n", tip));
				}
				Engine = $"99{split[0]}";
				Transmission = $"44{split[1]}";
			}

		}

	}

	public static class TranslatorExtensions
	{
		/// <summary>
		/// Appends "|" and the PTGrouping of the first lookup whose body and Pep codes match
		/// exactly, giving for example "A/A|G1". The Powertrain constructor reads only the part
		/// before '|'.
		/// </summary>
		public static string EncodePowertrain(this Translator translator, string bodyCode, string PepCode, string EngineCode, string TransmissionCode)
		{
			string result = Translator.EncodePowertrain(EngineCode, TransmissionCode);

			var lookup = translator.powertrain_lookups?.FirstOrDefault(x => x.BodyCode.Equals(bodyCode) && x.PepCode.Equals(PepCode));
			if (lookup != null)
				result = $"{result}|{lookup.PTGrouping}";

			return result;
		}

		[Obsolete("Not sure how this is used. Options must be changed to either OptionIds and OptionCodes.", error: false)]
		public static void PerformReplacements(this WbdoReplacement[] wbdoReplacements, IOrder o)
		{
			// Every log event written inside this method carries the order's CvosId; the property
			// is removed when the method returns.
			using var _ = Serilog.Context.LogContext.PushProperty("CvosId", o.CvosOrderRefId);
			// We assume the PropertyName is the same for all replacements
			// We assume the code is valid

			var prop = wbdoReplacements.First().PropertyName;
			// The property is looked up by name, ignoring case. It must accept a string, because
			// it is assigned OriginalCode below.
			var info = o.GetType().GetProperty(prop, 
				System.Reflection.BindingFlags.Public |
				System.Reflection.BindingFlags.IgnoreCase |
				System.Reflection.BindingFlags.Instance);
			if (info == null)
			{
				Serilog.Log.Error("Can't PerformReplacements! IOrder doesn't contain a Property named: {p}", prop);
				return;
			}

			var value = info.GetValue(o)?.ToString();
			if (string.IsNullOrEmpty(value)) return;

			var replacement = wbdoReplacements.FirstOrDefault(x => x.NewCode == value);
			if (replacement == null) return;

			info.SetValue(o, replacement.OriginalCode); // We may need to do something special for `OptionCodes`
			// Trimming commas keeps the list clean when Options starts out empty, so "" becomes
			// "OPT" rather than ",OPT".
			o.Options = (o.Options + "," + replacement.OptionID).Trim(',');
			Serilog.Log.Information("Replaced {p}: '{a}' with '{b}' and added option: '{c}'",
				prop, value, replacement.OriginalCode, replacement.OptionID);
		}

		/// <summary>
		/// Applies each replacement group to the order in turn; an order property is changed only
		/// when its current value equals a group's NewCode.
		/// </summary>
		public static void UndoWbdoReplacement(this Translator translator, IOrder xl)
		{
			if (translator.wbdoReplacements == null) return;

			foreach (var replacements in translator.wbdoReplacements.Values)
			{
				replacements.PerformReplacements(xl);
			}
		}
	}
}
