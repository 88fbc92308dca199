/*
 * Holds an integer weight and a turn count as plain settable properties.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DorroRa.Data
{
	public class BlockBenefit
	{
		public int Weight { get; set; }
		public int TurnCount { get; set; }
	}
}
