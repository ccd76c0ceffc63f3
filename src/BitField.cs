/*
 * Treats one 64-bit long as a mutable set of flags, with overloads for each integer width and for
 * the Bit enum so callers can pass masks without casting. Each mutator ORs, AND-NOTs or XORs the
 * mask into Value and returns the new Value. The indexers send writes to SetOn or SetOff and reads
 * to IsSet. SetOn, SetOff, Toggle, IsAnySet and IsSet pass short and int masks through ushort and
 * uint, so those masks reach only the low 16 or 32 bits. Being a struct, each copy carries its own
 * Value, and changing a copy leaves the original unchanged.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Renlerio.Core.Utility {
    /// <summary>
    /// CLSCompliant(false) is needed because public members take ushort and uint, which are outside
    /// the CLS.
    /// </summary>
    [CLSCompliant(false), SuppressMessage("Microsoft.Usage", "CA2217:DoNotMarkEnumsWithFlags")]
    public struct BitField {
        /// <summary>
        /// Defines one member per bit position. F63 is 1L &lt;&lt; 63, which equals long.MinValue,
        /// so any mask containing it is negative.
        /// </summary>
        [System.Flags]
        public enum Bit : long {
            None = 0L,
            F0 = 1L << 0,
            F1 = 1L << 1,
            F2 = 1L << 2,
            F3 = 1L << 3,
            F4 = 1L << 4,
            F5 = 1L << 5,
            F6 = 1L << 6,
            F7 = 1L << 7,
            F8 = 1L << 8,
            F9 = 1L << 9,
            F10 = 1L << 10,
            F11 = 1L << 11,
            F12 = 1L << 12,
            F13 = 1L << 13,
            F14 = 1L << 14,
            F15 = 1L << 15,
            F16 = 1L << 16,
            F17 = 1L << 17,
            F18 = 1L << 18,
            F19 = 1L << 19,
            F20 = 1L << 20,
            F21 = 1L << 21,
            F22 = 1L << 22,
            F23 = 1L << 23,
            F24 = 1L << 24,
            F25 = 1L << 25,
            F26 = 1L << 26,
            F27 = 1L << 27,
            F28 = 1L << 28,
            F29 = 1L << 29,
            F30 = 1L << 30,
            F31 = 1L << 31,
            F32 = 1L << 32,
            F33 = 1L << 33,
            F34 = 1L << 34,
            F35 = 1L << 35,
            F36 = 1L << 36,
            F37 = 1L << 37,
            F38 = 1L << 38,
            F39 = 1L << 39,
            F40 = 1L << 40,
            F41 = 1L << 41,
            F42 = 1L << 42,
            F43 = 1L << 43,
            F44 = 1L << 44,
            F45 = 1L << 45,
            F46 = 1L << 46,
            F47 = 1L << 47,
            F48 = 1L << 48,
            F49 = 1L << 49,
            F50 = 1L << 50,
            F51 = 1L << 51,
            F52 = 1L << 52,
            F53 = 1L << 53,
            F54 = 1L << 54,
            F55 = 1L << 55,
            F56 = 1L << 56,
            F57 = 1L << 57,
            F58 = 1L << 58,
            F59 = 1L << 59,
            F60 = 1L << 60,
            F61 = 1L << 61,
            F62 = 1L << 62,
            F63 = 1L << 63,
        }

        /// <summary>
        /// Value is zeroed first so SetOn ORs into an empty field, and Bit.None leaves it at 0.
        /// </summary>
        public BitField(Bit bits) {
            Value = 0L;

            SetOn(bits);
        }

        public BitField(byte value) {
            Value = value;
        }

        /// <summary>
        /// Signed arguments are sign-extended. new BitField((short)-1) gives Value -1 with all 64
        /// bits set, whereas new BitField((ushort)0xFFFF) gives 65535.
        /// </summary>
        public BitField(short value) {
            Value = value;
        }

        public BitField(ushort value) {
            Value = value;
        }

        public BitField(int value) {
            Value = value;
        }

        public BitField(uint value) {
            Value = value;
        }

        public BitField(long value) {
            Value = value;
        }

        public BitField(object value) {
            if (value is null) {
                Value = 0L;
            } else {
                // Any exception from Convert.ToInt64, for example on a non-numeric string, is
                // swallowed and gives 0, just as null does.
                try {
                    Value = Convert.ToInt64(value);
                } catch (Exception) {
                    Value = 0L;
                }
            }
        }

        public long Value { get; set; }

        public void Clear() {
            Value = 0L;
        }

        /// <summary>
        /// Sets all 64 bits, so Value ends at -1. SetOn already stores and returns Value, so the
        /// outer assignment writes the same number.
        /// </summary>
        public void Fill() {
            Value = SetOn(Bit.F0 | Bit.F1 | Bit.F2 | Bit.F3 | Bit.F4 | Bit.F5 | Bit.F6 | Bit.F7 | Bit.F8 | Bit.F9 | Bit.F10 | Bit.F11 | Bit.F12 | Bit.F13 | Bit.F14 | Bit.F15 | Bit.F16 | Bit.F17 | Bit.F18 | Bit.F19 | Bit.F20 | Bit.F21 | Bit.F22 | Bit.F23 | Bit.F24 | Bit.F25 | Bit.F26 | Bit.F27 | Bit.F28 | Bit.F29 | Bit.F30 | Bit.F31 | Bit.F32 | Bit.F33 | Bit.F34 | Bit.F35 | Bit.F36 | Bit.F37 | Bit.F38 | Bit.F39 | Bit.F40 | Bit.F41 | Bit.F42 | Bit.F43 | Bit.F44 | Bit.F45 | Bit.F46 | Bit.F47 | Bit.F48 | Bit.F49 | Bit.F50 | Bit.F51 | Bit.F52 | Bit.F53 | Bit.F54 | Bit.F55 | Bit.F56 | Bit.F57 | Bit.F58 | Bit.F59 | Bit.F60 | Bit.F61 | Bit.F62 | Bit.F63);
        }

        /// <summary>
        /// Writing true ORs in the whole mask and writing false clears it. Reading is true only
        /// when every mask bit is on, which includes an empty mask.
        /// </summary>
        public bool this[Bit bits] {
            get { return IsSet(bits); }
            set { if (value) { SetOn(bits); } else { SetOff(bits); } }
        }

        public bool this[byte bits] {
            get { return IsSet(bits); }
            set { if (value) { SetOn(bits); } else { SetOff(bits); } }
        }

        public bool this[short bits] {
            get { return IsSet(bits); }
            set { if (value) { SetOn(bits); } else { SetOff(bits); } }
        }

        public bool this[ushort bits] {
            get { return IsSet(bits); }
            set { if (value) { SetOn(bits); } else { SetOff(bits); } }
        }

        public bool this[int bits] {
            get { return IsSet(bits); }
            set { if (value) { SetOn(bits); } else { SetOff(bits); } }
        }

        public bool this[uint bits] {
            get { return IsSet(bits); }
            set { if (value) { SetOn(bits); } else { SetOff(bits); } }
        }

        public bool this[long bits] {
            get { return IsSet(bits); }
            set { if (value) { SetOn(bits); } else { SetOff(bits); } }
        }

        public long SetOn(Bit bits) {
            return Value = Value | (long)bits;
        }

        public long SetOn(byte bits) {
            return Value = Value | bits;
        }

        /// <summary>
        /// The ushort cast prevents sign extension, so SetOn((short)-1) on 0 gives 65535 rather
        /// than -1.
        /// </summary>
        public long SetOn(short bits) {
            return Value = Value | (ushort)bits;
        }

        public long SetOn(ushort bits) {
            return Value = Value | bits;
        }

        /// <summary>
        /// In the same way, SetOn(-1) on 0 gives 4294967295 and sets only bits 0 to 31.
        /// </summary>
        public long SetOn(int bits) {
            return Value = Value | (uint)bits;
        }

        public long SetOn(uint bits) {
            return Value = Value | bits;
        }

        public long SetOn(long bits) {
            return Value = Value | bits;
        }

        public long SetOff(Bit bits) {
            return Value = Value & ~(long)bits;
        }

        /// <summary>
        /// ~bits is computed as an int and then sign-extended. For bits = 1 it is -2, every bit
        /// except bit 0, so bits 8 to 63 survive.
        /// </summary>
        public long SetOff(byte bits) {
            return Value = Value & ~bits;
        }

        public long SetOff(short bits) {
            return Value = Value & ~(ushort)bits;
        }

        public long SetOff(ushort bits) {
            return Value = Value & ~bits;
        }

        /// <summary>
        /// Zero-extending through uint before the complement keeps bits 32 to 63, so SetOff(-1)
        /// clears only the low 32 bits.
        /// </summary>
        public long SetOff(int bits) {
            return Value = Value & ~(long)(uint)bits;
        }

        public long SetOff(uint bits) {
            return Value = Value & ~(long)bits;
        }

        public long SetOff(long bits) {
            return Value = Value & ~bits;
        }

        /// <summary>
        /// XOR flips each mask bit: Value 0b0101 with mask 0b0011 becomes 0b0110.
        /// </summary>
        public long Toggle(Bit bits) {
            return Value = Value ^ (long)bits;
        }

        public long Toggle(byte bits) {
            return Value = Value ^ bits;
        }

        public long Toggle(short bits) {
            return Value = Value ^ (ushort)bits;
        }

        public long Toggle(ushort bits) {
            return Value = Value ^ bits;
        }

        public long Toggle(int bits) {
            return Value = Value ^ (uint)bits;
        }

        public long Toggle(uint bits) {
            return Value = Value ^ bits;
        }

        public long Toggle(long bits) {
            return Value = Value ^ bits;
        }

        /// <summary>
        /// True when Value and the mask share at least one bit. For example, Value 0b0100 with mask
        /// 0b0110 gives true here while IsSet gives false. The != 0 test matters because a mask
        /// with F63 makes the AND negative. The zero-extended byte, ushort and uint overloads can
        /// never go negative, so &gt; 0 works for them.
        /// </summary>
        public bool IsAnySet(Bit bits) {
            return (Value & (long)bits) != 0L;
        }

        public bool IsAnySet(byte bits) {
            return (Value & bits) > 0L;
        }

        public bool IsAnySet(short bits) {
            return (Value & (ushort)bits) != 0L;
        }

        public bool IsAnySet(ushort bits) {
            return (Value & bits) > 0L;
        }

        public bool IsAnySet(int bits) {
            return (Value & (uint)bits) != 0L;
        }

        public bool IsAnySet(uint bits) {
            return (Value & bits) > 0L;
        }

        public bool IsAnySet(long bits) {
            return (Value & bits) != 0L;
        }

        /// <summary>
        /// Passes Value, the mask and a width matching the overload (0 here, and 8, 16, 32 or 64
        /// elsewhere) to BitOp.ScanForOnlySetBit. The returned bits are cast to the mask's type,
        /// and the method reports true whenever they are nonzero.
        /// </summary>
        public bool IsOneSet(Bit bits, out Bit result) {
            result = (Bit)BitOp.ScanForOnlySetBit((ulong)Value, (ulong)bits, 0);
            return result != Bit.None;
        }

        public bool IsOneSet(byte bits, out byte result) {
            result = (byte)BitOp.ScanForOnlySetBit((ulong)Value, bits, 8);
            return result != 0;
        }

        public bool IsOneSet(short bits, out short result) {
            result = (short)BitOp.ScanForOnlySetBit((ulong)Value, (ulong)bits, 16);
            return result != 0;
        }

        public bool IsOneSet(ushort bits, out ushort result) {
            result = (ushort)BitOp.ScanForOnlySetBit((ulong)Value, bits, 16);
            return result != 0;
        }

        public bool IsOneSet(int bits, out int result) {
            result = (int)BitOp.ScanForOnlySetBit((ulong)Value, (ulong)bits, 32);
            return result != 0;
        }

        public bool IsOneSet(uint bits, out uint result) {
            result = (uint)BitOp.ScanForOnlySetBit((ulong)Value, bits, 32);
            return result != 0u;
        }

        public bool IsOneSet(long bits, out long result) {
            result = (long)BitOp.ScanForOnlySetBit((ulong)Value, (ulong)bits, 64);
            return result != 0L;
        }

        /// <summary>
        /// Requires every mask bit to be on. An empty mask always returns true, since Value &amp; 0
        /// equals 0.
        /// </summary>
        public bool IsSet(Bit bits) {
            long b = (long)bits;
            return (Value & b) == b;
        }

        public bool IsSet(byte bits) {
            return (Value & bits) == bits;
        }

        /// <summary>
        /// Applies the same ushort cast as SetOn, so IsSet((short)-1) checks only bits 0 to 15.
        /// </summary>
        public bool IsSet(short bits) {
            return (Value & (ushort)bits) == (ushort)bits;
        }

        public bool IsSet(ushort bits) {
            return (Value & bits) == bits;
        }

        public bool IsSet(int bits) {
            return (Value & (uint)bits) == (uint)bits;
        }

        public bool IsSet(uint bits) {
            return (Value & bits) == bits;
        }

        public bool IsSet(long bits) {
            return (Value & bits) == bits;
        }
    }
}
