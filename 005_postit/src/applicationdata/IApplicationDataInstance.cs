/*
 * Local instance exposing typed data elements, copied into or read from byte lists with a
 * caller-chosen byte order.
 */
using System;
using System.Collections.Generic;
using postit.enums;
using postit.local;

namespace postit.applicationdata
{
    public interface IApplicationDataInstance : ILocalInstance
    {
        DataType DataType { get; }
        byte NumberOfElements { get; }
        void GetValues(IList<byte> output, bool toBigEndian);
        void SetValues(IReadOnlyList<byte> input, Boolean isBigEndian);
    }
}
