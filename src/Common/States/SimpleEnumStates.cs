/*
 * Holds a combination of enum flags in one value and reads or changes single flags through
 * BitVector32, converting to and from the enum's int value on each call. Being a struct, a setter
 * changes only the variable it is called on, not copies taken earlier.
 */
using System;
using System.Collections.Specialized;

namespace Quest.Toad.SqlServer.Common.States
{
    public struct SimpleEnumStates<TEnum>
    {
        private TEnum _enumStates;

        public SimpleEnumStates(TEnum enumStates)
        {
            _enumStates = enumStates;
        }

        public bool GetState(TEnum enumStates)
        {
            // The BitVector32 int indexer takes a bit mask, so a multi-bit argument reads true
            // only if every one of its bits is set. The unboxing casts need an enum whose
            // underlying type is int, or they throw InvalidCastException.
            BitVector32 bitVector32EnumStates = new BitVector32((Int32)(Object)_enumStates);
            return bitVector32EnumStates[(Int32)(Object)enumStates];
        }
        public TEnum GetStates()
        {
            return _enumStates;
        }

        public void SetStateOn(TEnum enumStates)
        {
            SetState(enumStates, true);
        }

        public void SetStateOff(TEnum enumStates)
        {
            SetState(enumStates, false);
        }

        public void SetState(TEnum enumStates, bool bStateOn)
        {
            BitVector32 bitVector32EnumStates = new BitVector32((int)(Object)_enumStates);
            bitVector32EnumStates[(int)(Object)enumStates] = bStateOn;
            _enumStates = (TEnum)Enum.ToObject(typeof(TEnum), bitVector32EnumStates.Data);
        }

        public override string ToString()
        {
            return _enumStates.ToString();
        }
    }
}
