/*
 * Row describing a text replacement: a required action and initial value, with an optional
 * replacement that can be limited to a vehicle and a field value.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Precision.Common.Data
{
	
	public class EmailReplacements
	{
		public int Id { get; set; }

		[Required]
		[StringLength(100)]
		public string Action { get; set; }

		[Required]
		[StringLength(100)]
		public string InitialValue { get; set; }

		[StringLength(100)]
		public string ReplacementValue { get; set; }
		
		[StringLength(50)]
		public string Vehicle { get; set; }
		
		[StringLength(50)]
		public string FieldValue { get; set; }
	}
}
