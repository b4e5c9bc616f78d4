/*
 * A plain holder for one export date, with no behavior.
 */
using System;

namespace norsaFen.Shared.Data
{
	public class Meta
	{
		public DateTime ExportDate { get; set; }
	}
}
