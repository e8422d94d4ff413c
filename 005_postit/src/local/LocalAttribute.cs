/*
 * Describes one attribute of a local object: its id, its data type, its element count and a pair
 * of delegates that each take a byte list and an int. Values are gathered through the fluent
 * Builder and checked once, in the private constructor, when Build is called. Every attribute that
 * exists has passed those checks, and it never changes afterwards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using postit.enums;

namespace postit.local
{
	public class LocalAttribute
	{
		private readonly UInt16 id;
		private readonly DataType dataType;
		private readonly byte count;
        private readonly Action<IList<byte>, int> getFunction;
        private readonly Action<IReadOnlyList<byte>, int> setFunction;


		private LocalAttribute(Builder builder)
		{
			Contract.Requires<ArgumentNullException>(builder != null, "builder != null");
			// The rules enforced at Build are at least one element, a data type that is set, and a
			// CHAR attribute limited to one element, so a string counts as a single element.
			Contract.Requires<ArgumentException>(builder.GetCount() >= 1, "The element count must be larger than zero.");
			Contract.Requires<ArgumentException>(builder.GetDataType() != null,
				"The data type of the attribute must be specified.");
			Contract.Requires<ArgumentException>(
				builder.GetDataType() != DataType.CHAR || builder.GetCount() == 1,
				"Strings may only have one attribute element.");

			count = builder.GetCount();
			dataType = builder.GetDataType();
			getFunction = builder.GetGetter();
			id = builder.GetId();
			setFunction = builder.GetSetter();
		}

		public UInt16 Id
		{
			get { return id; }
		}

		public int Count
		{
			get { return count; }
		}

		public DataType DataType
		{
			get { return dataType; }
		}

		public Action<IList<byte>, int> GetFunction
		{
			get { return getFunction; }
		}

		public Action<IReadOnlyList<byte>, int> SetFunction
		{
			get { return setFunction; }
		}


		public class Builder
		{
			private DataType dataType;
			private byte id;
			private Action<IList<byte>, int> getFunction;
			private Action<IReadOnlyList<byte>, int> setFunction;

			[Pure]
			public byte GetId()
			{
				return id;
			}

			public Builder SetId(byte id)
			{
				this.id = id;
				return this;
			}

			[Pure]
			public DataType GetDataType()
			{
				return dataType;
			}

			public Builder SetDataType(DataType dataType)
			{
				this.dataType = dataType;
				return this;
			}

			[Pure]
			public byte GetCount()
			{
				return count;
			}

			public Builder SetCount(byte count)
			{
				this.count = count;
				return this;
			}

			[Pure]
			public Action<IList<byte>, int> GetGetter()
			{
				return getFunction;
			}

			public Builder SetGetter(Action<IList<byte>, int> getFunction)
			{
				this.getFunction = getFunction;
				return this;
			}

			[Pure]
			public Action<IReadOnlyList<byte>, int> GetSetter()
			{
				return setFunction;
			}

			public Builder SetSetter(Action<IReadOnlyList<byte>, int> setFunction)
			{
				this.setFunction = setFunction;
				return this;
			}

			public LocalAttribute Build()
			{
				// Each call builds a fresh attribute from the builder's current values, so one
				// builder can be changed and built again.
				return new LocalAttribute(this);
			}

			/// <summary>
			/// Defaults to 1 so that an attribute built without SetCount passes the count check;
			/// setting 0 makes Build fail.
			/// </summary>
			private byte count = 1;
		}
	}
}
