/*
 * Exposes instance 1 of the Anybus object. It reads the exception code attribute and writes the
 * setup-complete flag by attribute ID through the RemoteInstance base helpers.
 */
using System;
using System.Diagnostics.Contracts;
using postit.message;
using postit.remote;

namespace postit.anybus
{
    public class AnybusInstance : RemoteInstance<Anybus>
    {
        /// <summary>
        /// Attribute IDs form a closed set, because the constructor is private. The implicit
        /// conversion to byte lets each one be used wherever an attribute ID byte is expected.
        /// </summary>
        public class Attribute
        {
            public static readonly Attribute SETUP_COMPLETE = new Attribute(0x05);
            public static readonly Attribute EXCEPTION_CODE = new Attribute(0x06);

            private readonly byte id;

            private Attribute(byte id) {
                this.id = id;
            }

            public static implicit operator byte(Attribute attr) {
                Contract.Requires<ArgumentNullException>(attr != null, "attr");
                return attr.id;
            }
        }

        public static readonly ushort INSTANCE_ID = 1;

        public AnybusInstance(Anybus anybus)
            : base(INSTANCE_ID, anybus) {
        }

        public byte GetExceptionCode() {
            return this.GetEnumValueAttribute((byte) Attribute.EXCEPTION_CODE)[0];
        }

        public void SetSetupComplete(bool value) {
            SetAttribute((byte) Attribute.SETUP_COMPLETE, value);
        }
    }
}
