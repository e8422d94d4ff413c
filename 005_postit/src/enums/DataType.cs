/*
 * Defines a closed set of twelve wire data types, each with a numeric id, a size in bytes and a
 * name. The ids run 0 to 8 and then jump to 16 to 18. Size is what callers use to lay out
 * multi-element buffers, and GetById turns a received id back into the matching instance by
 * scanning Values.
 */
using System;
using System.Collections.Generic;
namespace postit.enums
{
	public class DataType
	{
		/// <summary>
		/// Second constructor argument is the byte size: BOOL and CHAR take 1 byte, SINT32 takes 4,
		/// SINT64 takes 8.
		/// </summary>
		public static readonly DataType BOOL = new DataType(0, 1, "BOOL");
		public static readonly DataType SINT8 = new DataType(1, 1, "SINT8");
		public static readonly DataType SINT16 = new DataType(2, 2, "SINT16");
		public static readonly DataType SINT32 = new DataType(3, 4, "SINT32");
		public static readonly DataType UINT8 = new DataType(4, 1, "UINT8");
		public static readonly DataType UINT16 = new DataType(5, 2, "UINT16");
		public static readonly DataType UINT32 = new DataType(6, 4, "UINT32");
		public static readonly DataType CHAR = new DataType(7, 1, "CHAR");
		public static readonly DataType ENUM = new DataType(8, 1, "ENUM");
		public static readonly DataType SINT64 = new DataType(16, 8, "SINT64");
		public static readonly DataType UINT64 = new DataType(17, 8, "UINT64");
		public static readonly DataType FLOAT = new DataType(18, 4, "FLOAT");

		private readonly int id;
		private readonly string name;
		private readonly int size;

		/// <summary>
		/// Private, so only the static fields exist and DataType values can be compared by
		/// reference, as the handlers do with DataType.CHAR.
		/// </summary>
		private DataType(int id, int size, string name)
		{
			this.id = id;
			this.name = name;
			this.size = size;
		}

		public int Size { get { return size; } }

		/// <summary>
		/// The id is cast down to a byte; every defined id is at most 18, so nothing is lost.
		/// </summary>
		public static implicit operator byte(DataType type)
		{
			System.Diagnostics.Contracts.Contract.Requires<System.ArgumentNullException>(type != null, "type != null");
			return (byte)type.id;
		}
		public static implicit operator int(DataType type)
		{
			System.Diagnostics.Contracts.Contract.Requires<System.ArgumentNullException>(type != null, "type != null");
			return type.id;
		}
		public static implicit operator string(DataType type)
		{
			System.Diagnostics.Contracts.Contract.Requires<System.ArgumentNullException>(type != null, "type != null");
			return type.name;
		}

		/// <summary>
		/// For example id 17 returns UINT64, while id 9 matches nothing because ids 9 to 15 are
		/// unused, and an ArgumentException is raised.
		/// </summary>
		public static DataType GetById(int id)
		{
			foreach (var value in Values)
			{
				if (value.id == id)
				{
					return value;
				}
			}
			throw new System.ArgumentException(string.Format("Could not find a data type with id {0:d}.", id));
		}

		/// <summary>
		/// Yields all twelve types in declaration order; a type left out here cannot be found by
		/// GetById.
		/// </summary>
		public static IEnumerable<DataType> Values
		{
			get
			{
				yield return DataType.BOOL;
				yield return DataType.SINT8;
				yield return DataType.SINT16;
				yield return DataType.SINT32;
				yield return DataType.UINT8;
				yield return DataType.UINT16;
				yield return DataType.UINT32;
				yield return DataType.CHAR;
				yield return DataType.ENUM;
				yield return DataType.SINT64;
				yield return DataType.UINT64;
				yield return DataType.FLOAT;
			}
		}
	}
}
