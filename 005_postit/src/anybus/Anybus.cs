/*
 * Represents the Anybus remote object under object ID 1. Instances come only from NewInstance,
 * which requires a non-null Abcc and passes it to the Remote base.
 */
using System;
using System.Diagnostics.Contracts;
using postit.local;
using postit.message;
using postit.remote;
using postit.abcc;

namespace postit.anybus
{
    public class Anybus : Remote
    {
        public static readonly byte OBJECT_ID = 1;

        private Anybus(Abcc abcc)
            : base(OBJECT_ID, abcc) {
        }

        public static Anybus NewInstance(Abcc abcc) {
            Contract.Requires<ArgumentNullException>(abcc != null, "abcc");
            return new Anybus(abcc);
        }
    }
}
