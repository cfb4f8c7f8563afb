/*
 * Defines serializable tuple classes holding one, two or three read-only items, with structural
 * equality, ordering, hashing and text formatting. Each class's public Equals and GetHashCode call
 * its explicit structural members with EqualityComparer<object>.Default, and IComparable.CompareTo
 * calls the structural CompareTo with Comparer<object>.Default. Comparison goes item by item and
 * returns the first non-zero result; a null value or an object of a different tuple type compares
 * as greater, giving 1. ToString wraps the comma-separated items in parentheses, for example (1,
 * a).
 */
using System;
using System.Collections;

namespace System
{
	#region Tuple

	/// <summary>
	/// Holds one item; equality, ordering and hashing all depend only on Item1, through the given
	/// comparer.
	/// </summary>
	[System.Serializable]
	public class Tuple<T1> : Collections.Generic.IStructuralEquatable,
		Collections.Generic.IStructuralComparable, IComparable, ITuple
	{
		public T1 Item1 { get; private set; }

		public Tuple (T1 item1)
		{
			Item1 = item1;
		}

		/// <summary>
		/// Reports the item count through ITuple.
		/// </summary>
		int ITuple.Size { get { return 1; } }

		public override bool Equals (object that)
		{
			return ((Collections.Generic.IStructuralEquatable)this).Equals (that, Collections.Generic.EqualityComparer<object>.Default);
		}

		public override int GetHashCode ()
		{
			return ((Collections.Generic.IStructuralEquatable)this).GetHashCode (Collections.Generic.EqualityComparer<object>.Default);
		}

		public override string ToString ()
		{
			return "(" + ((ITuple)this).ToString () + ")";
		}

		bool Collections.Generic.IStructuralEquatable.Equals (object that, Collections.IEqualityComparer comparer)
		{
			// Null and objects of any other tuple type are never equal, even when their items
			// match.
			if (that == null)
				return false;

			var other = that as Tuple<T1>;
			if (other == null)
				return false;

			return comparer.Equals (this.Item1, other.Item1);
		}

		int IComparable.CompareTo (object that)
		{
			return ((Collections.Generic.IStructuralComparable)this).CompareTo (that, Collections.Generic.Comparer<object>.Default);
		}

		int Collections.Generic.IStructuralComparable.CompareTo (object that, Collections.IComparer comparer)
		{
			// Null or a different type sorts after... returns 1, so this tuple is treated as
			// greater than it.
			if (that == null)
				return 1;

			var other = that as Tuple<T1>;
			if (other == null)
				return 1;

			return comparer.Compare (this.Item1, other.Item1);
		}

		int Collections.Generic.IStructuralEquatable.GetHashCode (Collections.IEqualityComparer comparer)
		{
			return comparer.GetHashCode (Item1);
		}

		string ITuple.ToString ()
		{
			return string.Format ("{0}", Item1);
		}
	}

	/// <summary>
	/// Holds two items; two tuples are equal only when both item pairs are equal under the
	/// comparer.
	/// </summary>
	[System.Serializable]
	public class Tuple<T1, T2> : Collections.Generic.IStructuralEquatable,
		Collections.Generic.IStructuralComparable, IComparable, ITuple
	{
		public T1 Item1 { get; private set; }
		public T2 Item2 { get; private set; }

		public Tuple (T1 item1, T2 item2)
		{
			Item1 = item1;
			Item2 = item2;
		}

		int ITuple.Size { get { return 2; } }

		public override bool Equals (object that)
		{
			return ((Collections.Generic.IStructuralEquatable)this).Equals (that, Collections.Generic.EqualityComparer<object>.Default);
		}

		public override int GetHashCode ()
		{
			return ((Collections.Generic.IStructuralEquatable)this).GetHashCode (Collections.Generic.EqualityComparer<object>.Default);
		}

		public override string ToString ()
		{
			return "(" + ((ITuple)this).ToString () + ")";
		}

		bool Collections.Generic.IStructuralEquatable.Equals (object that, Collections.IEqualityComparer comparer)
		{
			if (that == null)
				return false;

			var other = that as Tuple<T1, T2>;
			if (other == null)
				return false;

			return comparer.Equals (this.Item1, other.Item1) && comparer.Equals (this.Item2, other.Item2);
		}

		int IComparable.CompareTo (object that)
		{
			return ((Collections.Generic.IStructuralComparable)this).CompareTo (that, Collections.Generic.Comparer<object>.Default);
		}

		int Collections.Generic.IStructuralComparable.CompareTo (object that, Collections.IComparer comparer)
		{
			if (that == null)
				return 1;

			var other = that as Tuple<T1, T2>;
			if (other == null)
				return 1;

			int c = 0;

			// Item2 decides only when the Item1 values compare as equal. For (1, "b") against (1,
			// "a"), Item1 gives 0, so the result is the comparison of "b" with "a".
			c = comparer.Compare (this.Item1, other.Item1);
			if (c != 0) return c;

			return comparer.Compare (this.Item2, other.Item2);
		}

		int Collections.Generic.IStructuralEquatable.GetHashCode (Collections.IEqualityComparer comparer)
		{
			// Hashes each item with the comparer and merges the hashes with
			// Tuple.CombineHashCodes.
			return Tuple.CombineHashCodes (
				comparer.GetHashCode (Item1),
				comparer.GetHashCode (Item2));
		}

		string ITuple.ToString ()
		{
			return string.Format ("{0}, {1}", Item1, Item2);
		}
	}

	/// <summary>
	/// Holds three items and follows the same rules, with Item3 compared last.
	/// </summary>
	[System.Serializable]
	public class Tuple<T1, T2, T3> : Collections.Generic.IStructuralEquatable,
		Collections.Generic.IStructuralComparable, IComparable, ITuple
	{
		public T1 Item1 { get; private set; }
		public T2 Item2 { get; private set; }
		public T3 Item3 { get; private set; }

		public Tuple (T1 item1, T2 item2, T3 item3)
		{
			Item1 = item1;
			Item2 = item2;
			Item3 = item3;
		}

		int ITuple.Size { get { return 3; } }

		public override bool Equals (object that)
		{
			return ((Collections.Generic.IStructuralEquatable)this).Equals (that, Collections.Generic.EqualityComparer<object>.Default);
		}

		public override int GetHashCode ()
		{
			return ((Collections.Generic.IStructuralEquatable)this).GetHashCode (Collections.Generic.EqualityComparer<object>.Default);
		}

		public override string ToString ()
		{
			return "(" + ((ITuple)this).ToString () + ")";
		}

		bool Collections.Generic.IStructuralEquatable.Equals (object that, Collections.IEqualityComparer comparer)
		{
			if (that == null)
				return false;

			var other = that as Tuple<T1, T2, T3>;
			if (other == null)
				return false;

			// Stops at the first item pair that differs.
			return comparer.Equals (this.Item1, other.Item1)
				&& comparer.Equals (this.Item2, other.Item2)
				&& comparer.Equals (this.Item3, other.Item3);
		}

		int IComparable.CompareTo (object that)
		{
			return ((Collections.Generic.IStructuralComparable)this).CompareTo (that, Collections.Generic.Comparer<object>.Default);
		}

		int Collections.Generic.IStructuralComparable.CompareTo (object that, Collections.IComparer comparer)
		{
			if (that == null)
				return 1;

			var other = that as Tuple<T1, T2, T3>;
			if (other == null)
				return 1;

			int c = 0;

			// Compares in order Item1, Item2, Item3 and returns the first non-zero result.
			c = comparer.Compare (this.Item1, other.Item1);
			if (c != 0) return c;

			c = comparer.Compare (this.Item2, other.Item2);
			if (c != 0) return c;

			return comparer.Compare (this.Item3, other.Item3);
		}

		int Collections.Generic.IStructuralEquatable.GetHashCode (Collections.IEqualityComparer comparer)
		{
			return Tuple.CombineHashCodes (
				comparer.GetHashCode (Item1),
				comparer.GetHashCode (Item2),
				comparer.GetHashCode (Item3));
		}

		/// <summary>
		/// Gives the text inside the parentheses; the public ToString adds them.
		/// </summary>
		string ITuple.ToString ()
		{
			return string.Format ("{0}, {1}, {2}", Item1, Item2, Item3);
		}
	}

	#endregion
}
