/*
 * Extension methods that set, clear, flip and test bits of an int, long, uint or ulong variable
 * against a mask. The mask can be a BitField.Bit, byte, short, ushort, int, uint, long or ulong.
 * SetOn, SetOff and Toggle take the target by ref, write the new value back into the caller's
 * variable and also return it, so a call can sit inside a larger expression. The test methods read
 * the variable through the same ref and leave it unchanged. In SetOn, SetOff, Toggle, IsAnySet and
 * IsSet, a signed mask narrower than the target is first cast to its unsigned width, so its sign
 * bit is never spread into the target's upper bits. Every IsOneSet overload passes 64-bit values
 * to ScanForOnlySetBit, with a bit count that matches the mask type.
 */
#region namespaces

using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using Renlerio.Core.Utility.Collections;

#endregion

namespace Renlerio.Core.Utility
{
	/// <summary>
	/// Marked as not CLS-compliant because the public overloads take and return uint, ushort and
	/// ulong.
	/// </summary>
	[SuppressMessage("ReSharper", "InconsistentNaming")]
	[CLSCompliant(false)]
	public static class BitOp
	{
		#region SetOn

		/// <summary>
		/// Each SetOn ORs the mask into the target. For example, 0b0101 with mask 0b0010 becomes
		/// 0b0111, which is stored back through the ref and returned. A zero mask leaves the value
		/// unchanged.
		/// </summary>
		public static int SetOn([Pure] this ref int value, BitField.Bit bits)
		{
			return value |= (int)bits;
		}

		public static int SetOn([Pure] this ref int value, byte bits)
		{
			return value |= bits;
		}

		public static int SetOn([Pure] this ref int value, short bits)
		{
			// Casting through ushort keeps a negative short to its low 16 bits. (short)-1 sets
			// 0x0000FFFF, not every bit of the int, which is what sign extension would do.
			return value |= (ushort)bits;
		}

		public static int SetOn([Pure] this ref int value, ushort bits)
		{
			return value |= bits;
		}

		public static int SetOn([Pure] this ref int value, int bits)
		{
			return value |= bits;
		}

		public static long SetOn([Pure] this ref long value, BitField.Bit bits)
		{
			return value |= (long)bits;
		}

		public static long SetOn([Pure] this ref long value, byte bits)
		{
			return value |= bits;
		}

		public static long SetOn([Pure] this ref long value, short bits)
		{
			return value |= (ushort)bits;
		}

		public static long SetOn([Pure] this ref long value, ushort bits)
		{
			return value |= bits;
		}

		public static long SetOn([Pure] this ref long value, int bits)
		{
			// The int mask is zero-extended through uint. A negative int such as -1 therefore sets
			// only the low 32 bits of the long and leaves the upper half untouched.
			return value |= (uint)bits;
		}

		public static long SetOn([Pure] this ref long value, uint bits)
		{
			return value |= bits;
		}

		public static long SetOn([Pure] this ref long value, long bits)
		{
			return value |= bits;
		}

		public static uint SetOn([Pure] this ref uint value, BitField.Bit bits)
		{
			return value |= (uint)bits;
		}

		public static uint SetOn([Pure] this ref uint value, byte bits)
		{
			return value |= bits;
		}

		public static uint SetOn([Pure] this ref uint value, short bits)
		{
			return value |= (ushort)bits;
		}

		public static uint SetOn([Pure] this ref uint value, ushort bits)
		{
			return value |= bits;
		}

		public static uint SetOn([Pure] this ref uint value, int bits)
		{
			// A uint of the same width takes the int's bits unchanged, so -1 here does set all 32
			// bits.
			return value |= (uint)bits;
		}

		public static uint SetOn([Pure] this ref uint value, uint bits)
		{
			return value |= bits;
		}

		public static ulong SetOn([Pure] this ref ulong value, BitField.Bit bits)
		{
			return value |= (ulong)bits;
		}

		public static ulong SetOn([Pure] this ref ulong value, byte bits)
		{
			return value |= bits;
		}

		public static ulong SetOn([Pure] this ref ulong value, short bits)
		{
			return value |= (ushort)bits;
		}

		public static ulong SetOn([Pure] this ref ulong value, ushort bits)
		{
			return value |= bits;
		}

		public static ulong SetOn([Pure] this ref ulong value, int bits)
		{
			return value |= (uint)bits;
		}

		public static ulong SetOn([Pure] this ref ulong value, uint bits)
		{
			return value |= bits;
		}

		public static ulong SetOn([Pure] this ref ulong value, long bits)
		{
			// The long mask is reinterpreted bit for bit as ulong, so a negative long sets bit 63
			// as well.
			return value |= (ulong)bits;
		}

		public static ulong SetOn([Pure] this ref ulong value, ulong bits)
		{
			return value |= bits;
		}

		#endregion

		#region SetOff

		/// <summary>
		/// Each SetOff ANDs the target with the complement of the mask, which clears exactly the
		/// mask bits. For example, 0b0111 with mask 0b0010 becomes 0b0101, and bits that are
		/// already clear stay clear.
		/// </summary>
		public static int SetOff([Pure] this ref int value, BitField.Bit bits)
		{
			return value &= ~(int)bits;
		}

		public static int SetOff([Pure] this ref int value, byte bits)
		{
			// The byte is promoted to int before the complement, so ~0x0F is 0xFFFFFFF0. Only the
			// mask bits in the low byte are cleared, and the upper 24 bits survive.
			return value &= ~bits;
		}

		public static int SetOff([Pure] this ref int value, short bits)
		{
			return value &= ~(ushort)bits;
		}

		public static int SetOff([Pure] this ref int value, ushort bits)
		{
			return value &= ~bits;
		}

		public static int SetOff([Pure] this ref int value, int bits)
		{
			return value &= ~bits;
		}

		public static long SetOff([Pure] this ref long value, BitField.Bit bits)
		{
			return value &= ~(long)bits;
		}

		public static long SetOff([Pure] this ref long value, byte bits)
		{
			// ~bits is a negative int that sign-extends to a long with every upper bit set, so the
			// upper 56 bits of value are kept.
			return value &= ~bits;
		}

		public static long SetOff([Pure] this ref long value, short bits)
		{
			return value &= ~(ushort)bits;
		}

		public static long SetOff([Pure] this ref long value, ushort bits)
		{
			return value &= ~bits;
		}

		public static long SetOff([Pure] this ref long value, int bits)
		{
			// Zero-extending through uint before the complement means a negative int mask clears
			// at most the low 32 bits. ~(long)-1 would be 0 and clear the whole value.
			return value &= ~(long)(uint)bits;
		}

		public static long SetOff([Pure] this ref long value, uint bits)
		{
			return value &= ~(long)bits;
		}

		public static long SetOff([Pure] this ref long value, long bits)
		{
			return value &= ~bits;
		}

		public static uint SetOff([Pure] this ref uint value, BitField.Bit bits)
		{
			return value &= ~(uint)bits;
		}

		public static uint SetOff([Pure] this ref uint value, byte bits)
		{
			// The complement is taken on the promoted int and then reinterpreted as uint. This
			// keeps the bits above the byte set, so they are left alone in value.
			return value &= (uint)~bits;
		}

		public static uint SetOff([Pure] this ref uint value, short bits)
		{
			return value &= (uint)~(ushort)bits;
		}

		public static uint SetOff([Pure] this ref uint value, ushort bits)
		{
			return value &= (uint)~bits;
		}

		public static uint SetOff([Pure] this ref uint value, int bits)
		{
			return value &= (uint)~bits;
		}

		public static uint SetOff([Pure] this ref uint value, uint bits)
		{
			return value &= ~bits;
		}

		public static ulong SetOff([Pure] this ref ulong value, BitField.Bit bits)
		{
			return value &= ~(ulong)bits;
		}

		public static ulong SetOff([Pure] this ref ulong value, byte bits)
		{
			return value &= ~(ulong)bits;
		}

		public static ulong SetOff([Pure] this ref ulong value, short bits)
		{
			return value &= ~(ulong)(ushort)bits;
		}

		public static ulong SetOff([Pure] this ref ulong value, ushort bits)
		{
			return value &= ~(ulong)bits;
		}

		public static ulong SetOff([Pure] this ref ulong value, int bits)
		{
			return value &= ~(ulong)(uint)bits;
		}

		public static ulong SetOff([Pure] this ref ulong value, uint bits)
		{
			return value &= ~(ulong)bits;
		}

		public static ulong SetOff([Pure] this ref ulong value, long bits)
		{
			return value &= ~(ulong)bits;
		}

		public static ulong SetOff([Pure] this ref ulong value, ulong bits)
		{
			return value &= ~bits;
		}

		#endregion

		#region Toggle

		/// <summary>
		/// Each Toggle XORs the mask in, flipping those bits. For example, 0b0101 toggled with
		/// 0b0110 gives 0b0011, and toggling again with the same mask restores 0b0101.
		/// </summary>
		public static int Toggle([Pure] this ref int value, BitField.Bit bits)
		{
			return value ^= (int)bits;
		}

		public static int Toggle([Pure] this ref int value, byte bits)
		{
			return value ^= bits;
		}

		public static int Toggle([Pure] this ref int value, short bits)
		{
			return value ^= (ushort)bits;
		}

		public static int Toggle([Pure] this ref int value, ushort bits)
		{
			return value ^= bits;
		}

		public static int Toggle([Pure] this ref int value, int bits)
		{
			return value ^= bits;
		}

		public static long Toggle([Pure] this ref long value, BitField.Bit bits)
		{
			return value ^= (long)bits;
		}

		public static long Toggle([Pure] this ref long value, byte bits)
		{
			return value ^= bits;
		}

		public static long Toggle([Pure] this ref long value, short bits)
		{
			return value ^= (ushort)bits;
		}

		public static long Toggle([Pure] this ref long value, ushort bits)
		{
			return value ^= bits;
		}

		public static long Toggle([Pure] this ref long value, int bits)
		{
			// The mask is zero-extended the same way as in SetOn, so a negative int flips only the
			// low 32 bits.
			return value ^= (uint)bits;
		}

		public static long Toggle([Pure] this ref long value, uint bits)
		{
			return value ^= bits;
		}

		public static long Toggle([Pure] this ref long value, long bits)
		{
			return value ^= bits;
		}

		public static uint Toggle([Pure] this ref uint value, BitField.Bit bits)
		{
			return value ^= (uint)bits;
		}

		public static uint Toggle([Pure] this ref uint value, byte bits)
		{
			return value ^= bits;
		}

		public static uint Toggle([Pure] this ref uint value, short bits)
		{
			return value ^= (ushort)bits;
		}

		public static uint Toggle([Pure] this ref uint value, ushort bits)
		{
			return value ^= bits;
		}

		public static uint Toggle([Pure] this ref uint value, int bits)
		{
			return value ^= (uint)bits;
		}

		public static uint Toggle([Pure] this ref uint value, uint bits)
		{
			return value ^= bits;
		}

		public static ulong Toggle([Pure] this ref ulong value, BitField.Bit bits)
		{
			return value ^= (ulong)bits;
		}

		public static ulong Toggle([Pure] this ref ulong value, byte bits)
		{
			return value ^= bits;
		}

		public static ulong Toggle([Pure] this ref ulong value, short bits)
		{
			return value ^= (ushort)bits;
		}

		public static ulong Toggle([Pure] this ref ulong value, ushort bits)
		{
			return value ^= bits;
		}

		public static ulong Toggle([Pure] this ref ulong value, int bits)
		{
			return value ^= (uint)bits;
		}

		public static ulong Toggle([Pure] this ref ulong value, uint bits)
		{
			return value ^= bits;
		}

		public static ulong Toggle([Pure] this ref ulong value, long bits)
		{
			return value ^= (ulong)bits;
		}

		public static ulong Toggle([Pure] this ref ulong value, ulong bits)
		{
			return value ^= bits;
		}

		#endregion

		#region IsAnySet

		/// <summary>
		/// IsAnySet is true when the target and the mask share at least one set bit, and a zero
		/// mask always gives false. For example, 0b0101 against 0b0110 is true, and against 0b1010
		/// it is false.
		/// </summary>
		public static bool IsAnySet([Pure] this ref int value, BitField.Bit bits)
		{
			return (value & (int)bits) != 0;
		}

		public static bool IsAnySet([Pure] this ref int value, byte bits)
		{
			// A byte mask is non-negative after promotion, so the AND can't be negative and > 0
			// means the same as != 0.
			return (value & bits) > 0;
		}

		public static bool IsAnySet([Pure] this ref int value, short bits)
		{
			return (value & (ushort)bits) > 0;
		}

		public static bool IsAnySet([Pure] this ref int value, ushort bits)
		{
			return (value & bits) > 0;
		}

		public static bool IsAnySet([Pure] this ref int value, int bits)
		{
			// The test uses != 0 because when both values hold bit 31, the AND is negative but
			// still has a bit in common.
			return (value & bits) != 0;
		}

		public static bool IsAnySet([Pure] this ref long value, BitField.Bit bits)
		{
			return (value & (long)bits) != 0;
		}

		public static bool IsAnySet([Pure] this ref long value, byte bits)
		{
			return (value & bits) > 0;
		}

		public static bool IsAnySet([Pure] this ref long value, short bits)
		{
			return (value & (ushort)bits) > 0;
		}

		public static bool IsAnySet([Pure] this ref long value, ushort bits)
		{
			return (value & bits) > 0;
		}

		public static bool IsAnySet([Pure] this ref long value, int bits)
		{
			// The uint mask zero-extends into a non-negative long, so > 0 is enough here.
			return (value & (uint)bits) > 0;
		}

		public static bool IsAnySet([Pure] this ref long value, uint bits)
		{
			return (value & bits) > 0;
		}

		public static bool IsAnySet([Pure] this ref long value, long bits)
		{
			return (value & bits) != 0;
		}

		public static bool IsAnySet([Pure] this ref uint value, BitField.Bit bits)
		{
			return (value & (uint)bits) != 0;
		}

		public static bool IsAnySet([Pure] this ref uint value, byte bits)
		{
			return (value & bits) != 0;
		}

		public static bool IsAnySet([Pure] this ref uint value, short bits)
		{
			return (value & (ushort)bits) != 0;
		}

		public static bool IsAnySet([Pure] this ref uint value, ushort bits)
		{
			return (value & bits) != 0;
		}

		public static bool IsAnySet([Pure] this ref uint value, int bits)
		{
			return (value & bits) != 0;
		}

		public static bool IsAnySet([Pure] this ref uint value, uint bits)
		{
			return (value & bits) != 0;
		}

		public static bool IsAnySet([Pure] this ref ulong value, BitField.Bit bits)
		{
			return (value & (ulong)bits) != 0;
		}

		public static bool IsAnySet([Pure] this ref ulong value, byte bits)
		{
			return (value & bits) != 0;
		}

		public static bool IsAnySet([Pure] this ref ulong value, short bits)
		{
			return (value & (ushort)bits) != 0;
		}

		public static bool IsAnySet([Pure] this ref ulong value, ushort bits)
		{
			return (value & bits) != 0;
		}

		public static bool IsAnySet([Pure] this ref ulong value, int bits)
		{
			return (value & (uint)bits) != 0;
		}

		public static bool IsAnySet([Pure] this ref ulong value, uint bits)
		{
			return (value & bits) != 0;
		}

		public static bool IsAnySet([Pure] this ref ulong value, long bits)
		{
			return (value & (ulong)bits) != 0;
		}

		public static bool IsAnySet([Pure] this ref ulong value, ulong bits)
		{
			return (value & bits) != 0;
		}

		#endregion

		#region IsOneSet

		/// <summary>
		/// Returns the single bit of input that is set within bitMask, as a one-bit mask, or 0 when
		/// no such bit or two or more are set. Only the low bitCount bits are scanned, and 0 means
		/// all 64. For example, input 0b1010 with bitMask 0b0011 gives 0b0010, while bitMask 0b1010
		/// finds bits 1 and 3 and gives 0.
		/// </summary>
		internal static ulong ScanForOnlySetBit(ulong input, ulong bitMask, byte bitCount = 0)
		{
			// This early exit tests all 64 bits. A hit that lies only above bitCount passes it,
			// but the loop never reaches that bit and so still returns 0.
			if ((input & bitMask) == 0)
				return 0;

			ulong mask = 0;
			byte index = 0;

			// Both values shift right one place per pass, so bit 0 of each is the bit at position
			// index in the original values.
			while (index < (bitCount == 0 ? 64 : bitCount))
			{
				if ((bitMask & 1) == 1)
				{
					if ((input & 1) == 1)
					{
						// A second masked set bit means the answer is not unique, so the scan
						// stops with 0.
						if (mask != 0)
							return 0;

						// The found bit is rebuilt at its original position, because input has
						// been shifted by now.
						mask = 1UL << index;
					}
				}

				input >>= 1;
				bitMask >>= 1;
				index++;
			}

			return mask;
		}

		/// <summary>
		/// IsOneSet writes the single matching bit to result and returns true, or writes 0 and
		/// returns false. A BitField.Bit mask gets no bit count, so all 64 bits are scanned.
		/// </summary>
		public static bool IsOneSet([Pure] this ref int value, BitField.Bit bits, out BitField.Bit result)
		{
			// (ulong)value sign-extends a negative int into bits 32 to 63. Those bits matter only
			// if the mask also has bits there.
			result = (BitField.Bit)ScanForOnlySetBit((ulong)value, (ulong)bits);
			return (ulong)result != 0;
		}

		public static bool IsOneSet([Pure] this ref int value, byte bits, out byte result)
		{
			result = (byte)ScanForOnlySetBit((ulong)value, bits, 8);
			return result != 0;
		}

		public static bool IsOneSet([Pure] this ref int value, short bits, out short result)
		{
			// (ulong)bits sign-extends a negative short, but the count of 16 limits the scan to
			// the low 16 bits. A hit on bit 15 casts to a negative short, which is still nonzero
			// and so still reports true.
			result = (short)ScanForOnlySetBit((ulong)value, (ulong)bits, 16);
			return result != 0;
		}

		public static bool IsOneSet([Pure] this ref int value, ushort bits, out ushort result)
		{
			result = (ushort)ScanForOnlySetBit((ulong)value, bits, 16);
			return result != 0;
		}

		public static bool IsOneSet([Pure] this ref int value, int bits, out int result)
		{
			result = (int)ScanForOnlySetBit((ulong)value, (ulong)bits, 32);
			return result != 0;
		}

		public static bool IsOneSet([Pure] this ref long value, BitField.Bit bits, out BitField.Bit result)
		{
			result = (BitField.Bit)ScanForOnlySetBit((ulong)value, (ulong)bits);
			return (ulong)result != 0;
		}

		public static bool IsOneSet([Pure] this ref long value, byte bits, out byte result)
		{
			result = (byte)ScanForOnlySetBit((ulong)value, bits, 8);
			return result != 0;
		}

		public static bool IsOneSet([Pure] this ref long value, short bits, out short result)
		{
			result = (short)ScanForOnlySetBit((ulong)value, (ulong)bits, 16);
			return result != 0;
		}

		public static bool IsOneSet([Pure] this ref long value, ushort bits, out ushort result)
		{
			result = (ushort)ScanForOnlySetBit((ulong)value, bits, 16);
			return result != 0;
		}

		public static bool IsOneSet([Pure] this ref long value, int bits, out int result)
		{
			result = (int)ScanForOnlySetBit((ulong)value, (ulong)bits, 32);
			return result != 0;
		}

		public static bool IsOneSet([Pure] this ref long value, uint bits, out uint result)
		{
			result = (uint)ScanForOnlySetBit((ulong)value, bits, 32);
			return result != 0;
		}

		public static bool IsOneSet([Pure] this ref long value, long bits, out long result)
		{
			result = (long)ScanForOnlySetBit((ulong)value, (ulong)bits);
			return result != 0;
		}

		public static bool IsOneSet([Pure] this ref uint value, BitField.Bit bits, out BitField.Bit result)
		{
			result = (BitField.Bit)ScanForOnlySetBit(value, (ulong)bits);
			return (ulong)result != 0;
		}

		public static bool IsOneSet([Pure] this ref uint value, byte bits, out byte result)
		{
			result = (byte)ScanForOnlySetBit(value, bits, 8);
			return result != 0;
		}

		public static bool IsOneSet([Pure] this ref uint value, short bits, out short result)
		{
			result = (short)ScanForOnlySetBit(value, (ulong)bits, 16);
			return result != 0;
		}

		public static bool IsOneSet([Pure] this ref uint value, ushort bits, out ushort result)
		{
			result = (ushort)ScanForOnlySetBit(value, bits, 16);
			return result != 0;
		}

		public static bool IsOneSet([Pure] this ref uint value, int bits, out int result)
		{
			result = (int)ScanForOnlySetBit(value, (ulong)bits, 32);
			return result != 0;
		}

		public static bool IsOneSet([Pure] this ref uint value, uint bits, out uint result)
		{
			result = (uint)ScanForOnlySetBit(value, bits, 32);
			return result != 0;
		}

		public static bool IsOneSet([Pure] this ref ulong value, BitField.Bit bits, out BitField.Bit result)
		{
			result = (BitField.Bit)ScanForOnlySetBit(value, (ulong)bits);
			return (ulong)result != 0;
		}

		public static bool IsOneSet([Pure] this ref ulong value, byte bits, out byte result)
		{
			result = (byte)ScanForOnlySetBit(value, bits, 8);
			return result != 0;
		}

		public static bool IsOneSet([Pure] this ref ulong value, short bits, out short result)
		{
			result = (short)ScanForOnlySetBit(value, (ulong)bits, 16);
			return result != 0;
		}

		public static bool IsOneSet([Pure] this ref ulong value, ushort bits, out ushort result)
		{
			result = (ushort)ScanForOnlySetBit(value, bits, 16);
			return result != 0;
		}

		public static bool IsOneSet([Pure] this ref ulong value, int bits, out int result)
		{
			result = (int)ScanForOnlySetBit(value, (ulong)bits, 32);
			return result != 0;
		}

		public static bool IsOneSet([Pure] this ref ulong value, uint bits, out uint result)
		{
			result = (uint)ScanForOnlySetBit(value, bits, 32);
			return result != 0;
		}

		public static bool IsOneSet([Pure] this ref ulong value, long bits, out long result)
		{
			result = (long)ScanForOnlySetBit(value, (ulong)bits);
			return result != 0;
		}

		public static bool IsOneSet([Pure] this ref ulong value, ulong bits, out ulong result)
		{
			result = ScanForOnlySetBit(value, bits);
			return result != 0;
		}

		#endregion

		#region IsSet

		/// <summary>
		/// IsSet is true only when every mask bit is also set in the target, and a zero mask always
		/// passes. For example, 0b0111 against mask 0b0101 is true, and 0b0100 against it is false.
		/// </summary>
		public static bool IsSet([Pure] this ref int value, BitField.Bit bits)
		{
			var mask = (int)bits;
			return (value & mask) == mask;
		}

		public static bool IsSet([Pure] this ref int value, byte bits)
		{
			return (value & bits) == bits;
		}

		public static bool IsSet([Pure] this ref int value, short bits)
		{
			// Both sides use the ushort form, so the compare sees the same zero-extended mask as
			// the AND. Against the raw negative short the result would never match.
			return (value & (ushort)bits) == (ushort)bits;
		}

		public static bool IsSet([Pure] this ref int value, ushort bits)
		{
			return (value & bits) == bits;
		}

		public static bool IsSet([Pure] this ref int value, int bits)
		{
			return (value & bits) == bits;
		}

		public static bool IsSet([Pure] this ref long value, BitField.Bit bits)
		{
			var mask = (long)bits;
			return (value & mask) == mask;
		}

		public static bool IsSet([Pure] this ref long value, byte bits)
		{
			return (value & bits) == bits;
		}

		public static bool IsSet([Pure] this ref long value, short bits)
		{
			return (value & (ushort)bits) == (ushort)bits;
		}

		public static bool IsSet([Pure] this ref long value, ushort bits)
		{
			return (value & bits) == bits;
		}

		public static bool IsSet([Pure] this ref long value, int bits)
		{
			// The int mask is zero-extended on both sides for the same reason, keeping a negative
			// mask from demanding the upper 32 bits.
			return (value & (uint)bits) == (uint)bits;
		}

		public static bool IsSet([Pure] this ref long value, uint bits)
		{
			return (value & bits) == bits;
		}

		public static bool IsSet([Pure] this ref long value, long bits)
		{
			return (value & bits) == bits;
		}

		public static bool IsSet([Pure] this ref uint value, BitField.Bit bits)
		{
			var mask = (uint)bits;
			return (value & mask) == mask;
		}

		public static bool IsSet([Pure] this ref uint value, byte bits)
		{
			return (value & bits) == bits;
		}

		public static bool IsSet([Pure] this ref uint value, short bits)
		{
			var mask = (ushort)bits;
			return (value & mask) == mask;
		}

		public static bool IsSet([Pure] this ref uint value, ushort bits)
		{
			return (value & bits) == bits;
		}

		public static bool IsSet([Pure] this ref uint value, int bits)
		{
			var mask = (uint)bits;
			return (value & mask) == mask;
		}

		public static bool IsSet([Pure] this ref uint value, uint bits)
		{
			return (value & bits) == bits;
		}

		public static bool IsSet([Pure] this ref ulong value, BitField.Bit bits)
		{
			var mask = (ulong)bits;
			return (value & mask) == mask;
		}

		public static bool IsSet([Pure] this ref ulong value, byte bits)
		{
			return (value & bits) == bits;
		}

		public static bool IsSet([Pure] this ref ulong value, short bits)
		{
			var mask = (ushort)bits;
			return (value & mask) == mask;
		}

		public static bool IsSet([Pure] this ref ulong value, ushort bits)
		{
			return (value & bits) == bits;
		}

		public static bool IsSet([Pure] this ref ulong value, int bits)
		{
			var mask = (uint)bits;
			return (value & mask) == mask;
		}

		public static bool IsSet([Pure] this ref ulong value, uint bits)
		{
			return (value & bits) == bits;
		}

		public static bool IsSet([Pure] this ref ulong value, long bits)
		{
			var mask = (ulong)bits;
			return (value & mask) == mask;
		}

		public static bool IsSet([Pure] this ref ulong value, ulong bits)
		{
			return (value & bits) == bits;
		}

		#endregion
	}
}
