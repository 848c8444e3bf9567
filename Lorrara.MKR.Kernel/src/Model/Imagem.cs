/*
 * Maps the "imagem" table, storing one image string per Ambiente keyed by AmbienteId.
 */
using SQLite;
using System;

namespace Lorrara.MKR.Kernel.Model
{
	[Table("imagem")]
	public class Imagem
	{
		[PrimaryKey, Indexed]
		public Int32 AmbienteId { get; set; }

        [MaxLength(10000)]
		public String Image { get; set; }
	}
}
