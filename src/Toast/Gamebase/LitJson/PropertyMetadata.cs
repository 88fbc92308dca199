/*
 * Internal record of a reflected member: its MemberInfo, a field flag and its Type.
 */
using System;
using System.Reflection;

namespace Toast.Gamebase.LitJson
{
    internal struct PropertyMetadata
    {
        public MemberInfo Info;
        public bool       IsField;
        public Type       Type;
    }
}
