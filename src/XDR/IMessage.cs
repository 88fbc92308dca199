/*
 * Abstract message contract used by Serializer, which forces the sub-message flag true around each
 * GetLength, Save and Load call and then restores it.
 */
using System;
using System.IO;

namespace XDR{
    public abstract class IMessage {

        public abstract int GetID();
        public abstract String GetName();
        public abstract int GetLength();

        public abstract void Save( BinaryWriter Stream );
        public abstract void Load( BinaryReader Stream );

        public abstract void SetSubMessageFlag( Boolean bSubMsgFlag );
        public abstract Boolean GetSubMessageFlag();

    }
}
