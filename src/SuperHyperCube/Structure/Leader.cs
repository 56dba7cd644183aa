/*
 * Holds a named score; CompareTo compares the other entry's score to this one, so sorting puts
 * higher scores first.
 */
using System;
using System.Xml.Serialization;

namespace SuperHyperCube.Structure {
	public class Leader: IComparable<Leader> {
		public string Name;
		public int Score;

		public Leader() { }
		public Leader(string name, int score) { Name = name; Score = score; }

		public int CompareTo(Leader other) {
			return other.Score.CompareTo(Score);
		}
	}
}
