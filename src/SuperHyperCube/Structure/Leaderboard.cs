/*
 * Holds leaderboard entries as a plain list; nothing here sorts or trims it.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SuperHyperCube.Structure {
	public class Leaderboard {
		public List<Leader> Entries = new List<Leader>();
	}
}
