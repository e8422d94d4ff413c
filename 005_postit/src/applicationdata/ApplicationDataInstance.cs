using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Text;
using TORRELIO.Common;
using postit.abcc;
using postit.enums;
using postit.events;
using postit.local;
using postit.message;

namespace postit.applicationdata
{
    /// <summary>
    ///     An application data instance.
    /// </summary>
    public class ApplicationDataInstance<T> : LocalInstance, IApplicationDataInstance
    {
        /// <summary>
        ///     The data type of the ADI.
        /// </summary>
        private readonly DataType dataType;

        /// <summary>
        ///     The default ADI value.
        /// </summary>
        private readonly T defaultValue;

        /// <summary>
        ///     The maximum ADI value.
        /// </summary>
        private readonly T maxValue;

        /// <summary>
        ///     The minimum ADI value.
        /// </summary>
        private readonly T minValue;

        /// <summary>
        ///     The name of the ADI.
        /// </summary>
        private readonly string name;

        /// <summary>
        ///     The ADI values.
        /// </summary>
        private readonly T[] values;

        /// <summary>
        ///     The function used to convert a byte array to an ADI value.
        /// </summary>
        private readonly Func<IReadOnlyList<byte>, bool, T> parseFunction;

        /// <summary>
        ///     The function used to convert the ADI value to a byte array.
        /// </summary>
        private readonly Action<IList<byte>, T, bool> renderFunction;

        /// <summary>
        /// Raised only when an element actually changes, whether the change comes from host code or
        /// from a set command from the module.
        /// </summary>
        public event EventHandler<ApplicationDataChangedEventArgs<T>> ValueChanged;

        protected virtual void OnValueChanged(ApplicationDataChangedEventArgs<T> e) {
            var handler = ValueChanged;
            if (handler != null) {
                handler(this, e);
            }
        }

        public event EventHandler<ApplicationDataReadEventArgs<T>> ValueRead;

        protected virtual void OnValueRead(ApplicationDataReadEventArgs<T> e) {
            var handler = ValueRead;
            if (handler != null) {
                handler(this, e);
            }
        }

        public T this[int index] {
            get {
                Contract.Requires<ArgumentOutOfRangeException>(index >= 0, "index");
                Contract.Requires<ArgumentOutOfRangeException>(index < NumberOfElements, "index");
                // Every read through the indexer raises ValueRead before returning, including
                // reads made internally by GetValue when the module asks for the value.
                OnValueRead(new ApplicationDataReadEventArgs<T>(values[index], index));
                return values[index];
            }
            set {
                Contract.Requires<ArgumentOutOfRangeException>(index >= 0, "index");
                Contract.Requires<ArgumentOutOfRangeException>(index < NumberOfElements, "index");

                // Only a value that differs from the stored one is written and announced, so
                // assigning an equal value raises no ValueChanged event. Equals also treats two
                // nulls as equal.
                if (!Equals(values[index], value)) {
                    var previousValue = values[index];
                    values[index] = value;
                    OnValueChanged(new ApplicationDataChangedEventArgs<T>(value, previousValue, index));
                }
            }
        }

        public string Name {
            get { return name; }
        }

        public DataType DataType {
            get { return dataType; }
        }

        /// <summary>
        ///     Gets the number of elements.
        /// </summary>
        public byte NumberOfElements {
            // The array length comes from a byte count in the builder, so this cast can never
            // truncate; the range is 0 to 255.
            get { return (byte) values.Length; }
        }

        public T MaxValue {
            get { return maxValue; }
        }

        public T MinValue {
            get { return minValue; }
        }

        public T DefaultValue {
            get { return defaultValue; }
        }

        /// <summary>
        ///     The ADI object's attributes.
        /// </summary>
        private class Attribute
        {
            public static readonly Attribute NAME = new Attribute(1);
            public static readonly Attribute DATA_TYPE = new Attribute(2);
            public static readonly Attribute NUMBER_OF_ELEMENTS = new Attribute(3);
            public static readonly Attribute DESCRIPTOR = new Attribute(4);
            public static readonly Attribute VALUES = new Attribute(5);
            public static readonly Attribute MAX_VALUE = new Attribute(6);
            public static readonly Attribute MIN_VALUE = new Attribute(7);
            public static readonly Attribute DEFAULT_VALUE = new Attribute(8);

            private readonly byte id;

            private Attribute(byte id) {
                this.id = id;
            }

            public static implicit operator byte(Attribute attr) {
                return attr.id;
            }
        }

        /// <summary>
        ///     The ADI object's commands.
        /// </summary>
        private enum ObjectSpecificCommands : byte
        {
            GET_ADI_INFO = 18
        }

        /// <summary>
        ///     The ADI object's descriptor.
        /// </summary>
        [Flags]
        private enum Descriptor : int
        {
            GETABLE = 0x01,
            SETABLE = 0x02,
            GET_MAPPABLE = 0x08,
            SET_MAPPABLE = 0x10
        }

        public class Builder
        {
            private ushort id;
            private string name;
            private DataType dataType;
            private byte numberOfElements;
            private T maxValue;
            private T minValue;
            private T defaultValue;
            private Func<IReadOnlyList<byte>, bool, T> parseFunction;
            private Action<IList<byte>, T, bool> renderFunction;

            public ushort GetId() {
                return id;
            }

            /// <summary>
            ///     Sets the ADI's ID.
            /// </summary>
            /// <remarks>
            ///     ID 0 is reserved for the static instance, i.e. the ABCC object itself, and cannot be used by ADI:s.
            /// </remarks>
            /// <param name="id">The ID.</param>
            public Builder SetId(ushort id) {
                Contract.Requires<ArgumentException>(id > 0, "ID 0 is reserved for the static instance, i.e. the ABCC object itself, and cannot be used by ADI:s.");
                this.id = id;
                return this;
            }

            public string GetName() {
                return name;
            }

            public Builder SetName(string name) {
                this.name = name;
                return this;
            }

            public DataType GetDataType() {
                return dataType;
            }

            public Builder SetDataType(DataType dataType) {
                this.dataType = dataType;
                return this;
            }

            public byte GetNumberOfElements() {
                return numberOfElements;
            }

            public Builder SetNumberOfElements(byte numberOfElements) {
                this.numberOfElements = numberOfElements;
                return this;
            }

            public T GetMaxValue() {
                return maxValue;
            }

            public Builder SetMaxValue(T maxValue) {
                this.maxValue = maxValue;
                return this;
            }

            public T GetMinValue() {
                return minValue;
            }

            public Builder SetMinValue(T minValue) {
                this.minValue = minValue;
                return this;
            }

            public T GetDefaultValue() {
                return defaultValue;
            }

            public Builder SetDefaultValue(T defaultValue) {
                this.defaultValue = defaultValue;
                return this;
            }

            public Func<IReadOnlyList<byte>, bool, T> GetProcessDataParser() {
                return parseFunction;
            }

            public Builder SetProcessDataParser(Func<IReadOnlyList<byte>, bool, T> parseFunction) {
                this.parseFunction = parseFunction;
                return this;
            }

            public Action<IList<byte>, T, bool> GetProcessDataRenderer() {
                return renderFunction;
            }

            public Builder SetProcessDataRenderer(Action<IList<byte>, T, bool> renderFunction) {
                this.renderFunction = renderFunction;
                return this;
            }

            public ApplicationDataInstance<T> Build() {
                return new ApplicationDataInstance<T>(this);
            }
        }

        private ApplicationDataInstance(Builder adi) : base(adi.GetId()) {
            // Make the code contract analysis happy by ensuring that these are not-null.
            if (adi.GetDataType() == null) {
                // These checks run before any field is assigned, so a builder missing a data type,
                // parser or renderer never yields a partly registered instance.
                throw new ArgumentNullException("Builder.DataType");
            }

            if (adi.GetProcessDataParser() == null) {
                throw new ArgumentNullException("Builder.ParseFunction");
            }

            if (adi.GetProcessDataRenderer() == null) {
                throw new ArgumentNullException("Builder.RenderFunction");
            }

            dataType = adi.GetDataType();
            defaultValue = adi.GetDefaultValue();
            maxValue = adi.GetMaxValue();
            minValue = adi.GetMinValue();
            name = adi.GetName();
            parseFunction = adi.GetProcessDataParser();
            renderFunction = adi.GetProcessDataRenderer();
            // The array holds exactly the builder's element count, and every slot starts at the
            // default value. A count of zero gives an empty array, and the VALUES attribute then
            // has nothing to read or write.
            values = new T[adi.GetNumberOfElements()];

            for (var i = 0; i < values.Length; i++) {
                values[i] = adi.GetDefaultValue();
            }

            // The handlers are registered last, after all fields are set, so no command can reach
            // a handler that would see unset fields.
            Register(LocalCommand.NewInstance((byte) CommandCode.GET_ATTRIBUTE, HandleGetAttribute));
            Register(LocalCommand.NewInstance((byte) CommandCode.SET_ATTRIBUTE, HandleSetAttribute));
            Register(LocalCommand.NewInstance((byte) CommandCode.GET_INDEXED_ATTRIBUTE, HandleGetIndexedAttribute));
            Register(LocalCommand.NewInstance((byte) CommandCode.SET_INDEXED_ATTRIBUTE, HandleSetIndexedAttribute));
            Register(LocalCommand.NewInstance((byte) ObjectSpecificCommands.GET_ADI_INFO, HandleGetAdiInfo));

            // Part of the ABCC Anybus-CompactCom Object guidelines.
            Register(new LocalAttribute.Builder().SetDataType(DataType.CHAR).SetGetter(GetName).SetId((byte) Attribute.NAME).Build());
            Register(new LocalAttribute.Builder().SetCount(1).SetDataType(DataType.UINT8).SetGetter(GetDataType).SetId((byte) Attribute.DATA_TYPE).Build());
            Register(
                new LocalAttribute.Builder().SetCount(1).SetDataType(DataType.UINT8).SetGetter(GetNumberOfElements).SetId((byte) Attribute.NUMBER_OF_ELEMENTS).Build());
            Register(new LocalAttribute.Builder().SetCount(1).SetDataType(DataType.UINT8).SetGetter(GetDescriptor).SetId((byte) Attribute.DESCRIPTOR).Build());
            // The getter and setter of VALUES always index into the values array, so the module's
            // element index must be below NumberOfElements or the indexer contract fails.
            Register(new LocalAttribute.Builder()
                .SetCount(adi.GetNumberOfElements())
                .SetDataType(adi.GetDataType())
                .SetGetter(adi.GetProcessDataRenderer() != null ? (Action<IList<byte>, int>) GetValue : null)
                .SetSetter(adi.GetProcessDataParser() != null ? (Action<IReadOnlyList<byte>, int>) SetValue : null)
                .SetId((byte) Attribute.VALUES)
                .Build());
            // Max, min and default are registered without a count and are always rendered little
            // endian, whatever byte order the caller uses for the values.
            Register(new LocalAttribute.Builder().SetDataType(adi.GetDataType()).SetGetter(GetMaxValue).SetId((byte) Attribute.MAX_VALUE).Build());
            Register(new LocalAttribute.Builder().SetDataType(adi.GetDataType()).SetGetter(GetMinValue).SetId((byte) Attribute.MIN_VALUE).Build());
            Register(new LocalAttribute.Builder().SetDataType(adi.GetDataType()).SetGetter(GetDefaultValue).SetId((byte) Attribute.DEFAULT_VALUE).Build());
        }

        /// <summary>
        ///     Gets the name of the ADI.
        /// </summary>
        /// <param name="output">The output buffer.</param>
        /// <param name="index">currently not in use.</param>
        private void GetName(IList<byte> output, int index = 0) {
            // A null name is sent as an empty string, not as an error.
            Converter.GetBytes(output, name ?? string.Empty);
        }

        /// <summary>
        ///     Gets the data type of the ADI.
        /// </summary>
        /// <param name="output">>The output buffer.</param>
        /// <param name="index">currently not in use.</param>
        private void GetDataType(IList<byte> output, int index = 0) {
            output[0] = (byte) dataType;
        }

        /// <summary>
        ///     Gets the number of elements in the ADI.
        /// </summary>
        /// <param name="output">>The output buffer.</param>
        /// <param name="index">currently not in use.</param>
        private void GetNumberOfElements(IList<byte> output, int index = 0) {
            output[0] = (byte) values.Length;
        }

        /// <summary>
        ///     Gets the descriptor of the ADI.
        /// </summary>
        /// <param name="output">>The output buffer.</param>
        /// <param name="index">currently not in use.</param>
        private void GetDescriptor(IList<byte> output, int index = 0) {
            // Flags are combined from zero. With a renderer and a parser both present, the byte is
            // 0x03, and the mappable bits are never set here.
            var descriptor = (Descriptor) 0x00;

            if (renderFunction != null) {
                descriptor |= Descriptor.GETABLE;
            }

            if (parseFunction != null) {
                descriptor |= Descriptor.SETABLE;
            }

            output[0] = (byte) descriptor;
        }

        /// <summary>
        ///     Gets the values.
        /// </summary>
        /// <param name="output">>The output buffer.</param>
        /// <param name="toBigEndian">Indicates whether the data should be little or big endian.</param>
        /// <remarks>All options are considered when converting the data into bytes.</remarks>
        public void GetValues(IList<byte> output, bool toBigEndian) {
            Contract.Requires<ArgumentNullException>(output != null, "output");

            for (var i = 0; i < values.Length; i++) {
                // Element i fills bytes Size*i to Size*i+Size-1. For a size of 2 and 3 elements,
                // the buffer must hold at least 6 bytes.
                GetValue(new ListSegment<byte>(output, dataType.Size * i, dataType.Size), i, toBigEndian);
            }
        }

        /// <summary>
        ///     Gets the a specific value.
        /// </summary>
        /// <param name="output">>The output buffer.</param>
        /// <param name="index">The element's index.</param>
        /// <remarks>
        ///     Always converts the data to use little endian.
        /// </remarks>
        private void GetValue(IList<byte> output, int index) {
            // Attribute access from the module always uses little endian, while GetValues lets the
            // host choose the byte order.
            GetValue(output, index, false);
        }

        /// <summary>
        ///     Gets the a specific value.
        /// </summary>
        /// <param name="output">>The output buffer.</param>
        /// <param name="index">The element's index.</param>
        /// <param name="toBigEndian">Indicates whether the data should be little or big endian.</param>
        /// <remarks>All options are considered when converting the data into bytes.</remarks>
        private void GetValue(IList<byte> output, int index, bool toBigEndian) {
            // Reading through the indexer here means that rendering for the module also raises
            // ValueRead.
            renderFunction(output, this[index], toBigEndian);
        }

        /// <summary>
        ///     Sets the values.
        /// </summary>
        /// <param name="input">The input buffer.</param>
        /// <param name="isBigEndian">Indicates whether the data should be considered as big endian or little endian.</param>
        public void SetValues(IReadOnlyList<byte> input, bool isBigEndian) {
            Contract.Requires<ArgumentNullException>(input != null, "input");

            for (var i = 0; i < values.Length; i++) {
                // Each element is parsed from its own slice of Size bytes at offset Size*i.
                // Assigning through the indexer raises ValueChanged for each element that differs.
                SetValue(new ReadOnlyListSegment<byte>(input, dataType.Size * i, dataType.Size), i, isBigEndian);
            }
        }

        /// <summary>
        /// Sets a specific value.
        /// </summary>
        /// <param name="input">The input buffer.</param>
        /// <param name="index">The element's index.</param>
        /// <remarks>
        ///     Always interprets the data as little endian.
        /// </remarks>
        private void SetValue(IReadOnlyList<byte> input, int index) {
            SetValue(input, index, false);
        }

        /// <summary>
        /// Sets a specific value.
        /// </summary>
        /// <param name="input">The input buffer.</param>
        /// <param name="index">The element's index.</param>
        /// <param name="isBigEndian">
        ///     Indicates whether the incoming data should be considered as big endian or little endian.
        ///     Only used for multi-octet data.
        /// </param>
        private void SetValue(IReadOnlyList<byte> input, int index, bool isBigEndian) {
            // Parse value.
            var value = parseFunction(input, isBigEndian);

            // The value goes through the indexer, so the bounds contract applies and ValueChanged
            // is raised only on a real change.
            this[index] = value;
        }

        /// <summary>
        ///     Gets the max value.
        /// </summary>
        /// <param name="output">>The output buffer.</param>
        /// <param name="index">currently not in use.</param>
        private void GetMaxValue(IList<byte> output, int index = 0) {
            renderFunction(output, maxValue, false);
        }

        /// <summary>
        ///     Gets the min value.
        /// </summary>
        /// <param name="output">>The output buffer.</param>
        /// <param name="index">currently not in use.</param>
        private void GetMinValue(IList<byte> output, int index = 0) {
            renderFunction(output, minValue, false);
        }

        /// <summary>
        ///     Gets the default value.
        /// </summary>
        /// <param name="output">>The output buffer.</param>
        /// <param name="index">>currently not in use.</param>
        private void GetDefaultValue(IList<byte> output, int index = 0) {
            renderFunction(output, defaultValue, false);
        }

        /// <summary>
        ///     Called when a GET_ADI_INFO command is received.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <returns>A response containing information about the ADI.</returns>
        protected Message HandleGetAdiInfo(Message command) {
            Contract.Requires<ArgumentNullException>(command != null, "command");
            // The reply is three bytes: data type, element count, and descriptor. The descriptor
            // is written into the last byte through a one-byte segment.
            IList<byte> data = new byte[3];
            data[0] = (byte) dataType;
            data[1] = NumberOfElements;
            GetDescriptor(new ListSegment<byte>(data, 2, 1));
            return command.NewResponse(data);
        }
    }
}
