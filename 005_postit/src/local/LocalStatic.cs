/*
 * Exposes instance zero, whose four read-only attributes report a name, a revision, an instance
 * count and the highest instance number. The values come from callbacks gathered in a Builder and
 * are fetched anew on each read rather than stored. The constructor registers only the
 * get-attribute command, so any other command code, including a set request, receives an
 * unsupported-command error from the base dispatcher. Each attribute getter turns its callback's
 * result into bytes within the output slice the base handler supplies.
 */
using System;
using System.Collections.Generic;
using TORRELIO.Common;

namespace postit.local
{
    public class LocalStatic : LocalInstance
    {
        /// <summary>
        /// Fluent builder: each setter returns the same builder so calls can be chained, and Build
        /// hands the builder to the private constructor, which copies the four callbacks out of it.
        /// </summary>
        public class Builder
        {
            private Func<ushort> getHighestInstanceNoFunction;
            private Func<string> getNameFunction;
            private Func<ushort> getNumberOfInstancesFunction;
            private Func<byte> getRevisionFunction;

            public Func<ushort> GetHighestInstanceNoCallback()
            {
                return this.getHighestInstanceNoFunction;
            }

            public Builder SetHighestInstanceNoCallback(Func<ushort> highestInstanceNoFunction)
            {
                // The name and highest-instance setters reject a null callback; the instance-count
                // and revision setters below accept whatever is passed.
                System.Diagnostics.Contracts.Contract.Requires<System.ArgumentNullException>(highestInstanceNoFunction != null, "highestInstanceNoFunction != null");
                this.getHighestInstanceNoFunction = highestInstanceNoFunction;
                return this;
            }

            public Func<string> GetNameCallback()
            {
                return this.getNameFunction;
            }

            public Builder SetNameCallback(Func<string> nameFunction)
            {
                System.Diagnostics.Contracts.Contract.Requires<System.ArgumentNullException>(nameFunction != null, "nameFunction != null");
                this.getNameFunction = nameFunction;
                return this;
            }

            public Func<ushort> GetNumberOfInstancesCallback()
            {
                return this.getNumberOfInstancesFunction;
            }

            public Builder SetNumberOfInstancesCallback(Func<ushort> numberOfInstancesFunction)
            {
                this.getNumberOfInstancesFunction = numberOfInstancesFunction;
                return this;
            }

            public Func<byte> GetRevisionCallback()
            {
                return this.getRevisionFunction;
            }

            public Builder SetRevisionCallback(Func<byte> revisionFunction)
            {
                this.getRevisionFunction = revisionFunction;
                return this;
            }

            public LocalStatic Build()
            {
                return new LocalStatic(this);
            }
        }

        /// <summary>
        /// Attribute ids 1 to 4 used when the constructor registers the four attributes; they
        /// convert implicitly to byte for LocalAttribute.Builder.SetId.
        /// </summary>
        public class Attribute
        {
            public static readonly Attribute NAME = new Attribute(1);
            public static readonly Attribute REVISION = new Attribute(2);
            public static readonly Attribute NUMBER_OF_INSTANCES = new Attribute(3);
            public static readonly Attribute HIGHEST_INSTANCE_NO = new Attribute(4);

            private readonly byte id;

            private Attribute(byte id)
            {
                this.id = id;
            }

            public static implicit operator byte(Attribute attr)
            {
                System.Diagnostics.Contracts.Contract.Requires<System.ArgumentNullException>(attr != null, "attr != null");
                return attr.id;
            }
        }

        private readonly Func<ushort> getHighestInstanceNoFunction;
        private readonly Func<string> getNameFunction;
        private readonly Func<ushort> getNumberOfInstancesFunction;
        private readonly Func<byte> getRevisionFunction;

        /// <summary>
        /// Passes id 0 to the base class. The callbacks are copied once, so changing the builder
        /// after Build does not affect this instance.
        /// </summary>
        private LocalStatic(Builder builder)
            : base(0)
        {
            System.Diagnostics.Contracts.Contract.Requires<System.ArgumentNullException>(builder != null, "builder != null");
            this.getHighestInstanceNoFunction = builder.GetHighestInstanceNoCallback();
            this.getNameFunction = builder.GetNameCallback();
            this.getNumberOfInstancesFunction = builder.GetNumberOfInstancesCallback();
            this.getRevisionFunction = builder.GetRevisionCallback();
            // Only the get-attribute command is registered; because no attribute is given a
            // setter, set handlers would return ATTRIBUTE_NOT_SET_ABLE even if their commands were
            // registered.
            this.Register(LocalCommand.NewInstance(enums.CommandCode.GET_ATTRIBUTE, this.HandleGetAttribute));
            // NAME uses CHAR, so HandleGetAttribute gives its getter a 255-byte buffer and trims
            // the reply at the first zero byte.
            this.Register(new LocalAttribute.Builder()
                .SetDataType(enums.DataType.CHAR)
                .SetGetter(this.HandleGetName)
                .SetId(Attribute.NAME)
                .Build());
            this.Register(new LocalAttribute.Builder()
                .SetDataType(enums.DataType.UINT8)
                .SetGetter(this.HandleGetRevision)
                .SetId(Attribute.REVISION)
                .Build());
            this.Register(new LocalAttribute.Builder()
                .SetDataType(enums.DataType.UINT16)
                .SetGetter(this.HandleGetNumberOfInstances)
                .SetId(Attribute.NUMBER_OF_INSTANCES)
                .Build());
            this.Register(new LocalAttribute.Builder()
                .SetDataType(enums.DataType.UINT16)
                .SetGetter(this.HandleGetHighestInstance)
                .SetId(Attribute.HIGHEST_INSTANCE_NO)
                .Build());
        }

        /// <summary>
        /// The index argument is not used by any of these getters; each writes its value into the
        /// slice it is given via Converter.GetBytes.
        /// </summary>
        private void HandleGetHighestInstance(IList<byte> output, int index)
        {
            Converter.GetBytes(output, this.getHighestInstanceNoFunction(), false);
        }

        private void HandleGetName(IList<byte> output, int index)
        {
            Converter.GetBytes(output, this.getNameFunction());
        }

        private void HandleGetNumberOfInstances(IList<byte> output, int index)
        {
            Converter.GetBytes(output, this.getNumberOfInstancesFunction(), false);
        }

        /// <summary>
        /// A UINT8 attribute gets a one-byte slice, so the revision byte goes straight into
        /// position 0 with no conversion.
        /// </summary>
        private void HandleGetRevision(IList<byte> output, int index)
        {
            output[0] = this.getRevisionFunction();
        }
    }
}
