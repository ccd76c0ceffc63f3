/*
 * These tests pin down how BitField and the BitOp extension methods behave: setting, clearing,
 * toggling and testing masked bits held in one 64-bit value. Each step feeds the next: a call
 * changes the stored value and also returns it, so every expected number builds on the one before.
 * Masks come in every integer width. The tests check that the sign bit counts like any other bit,
 * and that a negative mask of a narrow signed type adds only the bits of its own width rather than
 * spreading into the upper bits of the wider target.
 */
using Xunit;

namespace Renlerio.Core.Utility.Tests
{
    public class BitsTests
    {
        [Fact]
        public void J11_BitFieldSetsClearsTogglesAndTestsBits()
        {
            // Starts at 10. The asserts below then trace 10 → 11 → 9 → 1, and the indexer set
            // brings it to 5. This only holds because each call both changes `bits` and returns
            // the new value.
            var bits = new BitField(BitField.Bit.F1 | BitField.Bit.F3);
            Assert.Equal(10L, bits.Value);

            Assert.Equal(11L, bits.SetOn(BitField.Bit.F0));
            Assert.Equal(9L, bits.SetOff(BitField.Bit.F1));
            Assert.Equal(1L, bits.Toggle(BitField.Bit.F3));
            bits[BitField.Bit.F2] = true;
            Assert.Equal(5L, bits.Value);
            Assert.True(bits[BitField.Bit.F2]);
            // IsSet needs every bit in the mask to be set, while IsAnySet needs at least one of
            // them.
            Assert.True(bits.IsSet(BitField.Bit.F0 | BitField.Bit.F2));
            Assert.False(bits.IsSet(BitField.Bit.F0 | BitField.Bit.F1));
            Assert.True(bits.IsAnySet(BitField.Bit.F0 | BitField.Bit.F1));
            Assert.False(bits.IsAnySet(BitField.Bit.F1 | BitField.Bit.F3));
            // IsOneSet succeeds only when exactly one bit of the mask is set, and it passes that
            // single bit out. The next assert fails because both of its masked bits are set in 5.
            Assert.True(bits.IsOneSet(BitField.Bit.F1 | BitField.Bit.F2, out var one));
            Assert.Equal(BitField.Bit.F2, one);
            Assert.False(bits.IsOneSet(BitField.Bit.F0 | BitField.Bit.F2, out _));

            bits.Clear();
            Assert.Equal(0L, bits.Value);
            bits.Fill();
            // Fill sets all 64 bits, which reads as -1 in a signed long.
            Assert.Equal(-1L, bits.Value);

            // The object constructor parses numeric text. Text that does not parse leaves the
            // value at 0.
            Assert.Equal(12L, new BitField((object)"12").Value);
            Assert.Equal(0L, new BitField((object)"twelve").Value);
        }

        [Fact]
        public void J11_BitFieldWorksForEachIntegerType()
        {
            // Starts at 0x0F. Then 0x0F|0x10 = 0x1F, clearing 0x01 gives 0x1E, toggling 0x100
            // gives 0x11E, and setting 0x200 gives 0x31E.
            var bits = new BitField((byte)0x0F);

            Assert.Equal(0x1FL, bits.SetOn((short)0x10));
            Assert.Equal(0x1EL, bits.SetOff((ushort)0x01));
            Assert.Equal(0x11EL, bits.Toggle(0x100));
            bits[0x200u] = true;
            Assert.Equal(0x31EL, bits.Value);
            Assert.True(bits[(byte)0x0E]);
            Assert.True(bits.IsSet(0x300L));
            Assert.False(bits.IsAnySet((short)0x01));
            // Against 0x31E, the mask 0x3 finds only 0x2 set and the mask 0x201 finds only 0x200
            // set. The out value keeps the mask's own type.
            Assert.True(bits.IsOneSet(0x3, out int single));
            Assert.Equal(2, single);
            Assert.True(bits.IsOneSet((ushort)0x201, out ushort high));
            Assert.Equal((ushort)0x200, high);
        }

        [Fact]
        public void J11_BitFieldIsAnySetSeesTheSignBit()
        {
            var bits = new BitField(0L);
            bits.Fill();

            Assert.True(bits.IsSet(BitField.Bit.F63));
            Assert.True(bits.IsAnySet(BitField.Bit.F63));
            Assert.True(bits.IsAnySet(long.MinValue));
            Assert.True(bits.IsAnySet(int.MinValue));
            Assert.True(bits.IsAnySet(short.MinValue));
        }

        [Fact]
        public void J11_BitFieldKeepsSignedMasksToTheirOwnWidth()
        {
            var bits = new BitField(0L);
            // An int.MinValue mask adds only 0x80000000, so the long stays positive instead of
            // becoming negative.
            bits[int.MinValue] = true;
            Assert.True(bits[int.MinValue]);
            Assert.Equal(0x80000000L, bits.Value);
        }

        [Fact]
        public void J12_BitOpExtensionsOnEachIntegerType()
        {
            // The extensions work on the variable in place: the 5 from SetOn is the starting point
            // for the SetOff that gives 4, and the explicit `ref` call further down shows this.
            int i = 0;
            Assert.Equal(5, i.SetOn(0x5));
            Assert.Equal(4, i.SetOff((byte)1));
            Assert.Equal(7, i.Toggle((short)3));
            Assert.True(i.IsSet(6));
            Assert.False(i.IsAnySet(8));
            Assert.True(i.IsOneSet(0xC, out int oneInt));
            Assert.Equal(4, oneInt);

            long l = 0;
            // The return value is ignored here; the IsSet that follows sees the change through the
            // variable itself.
            l.SetOn(BitField.Bit.F40);
            Assert.True(l.IsSet(BitField.Bit.F40));
            Assert.Equal(0L, l.Toggle(BitField.Bit.F40));

            uint u = 0;
            Assert.Equal(0x80000001u, u.SetOn(0x80000001u));
            Assert.True(u.IsAnySet(0x80000000u));
            // This is false because both masked bits are set in u, not because none is.
            Assert.False(BitOp.IsOneSet(ref u, 0x80000001u, out uint noneUint));
            Assert.Equal(1u, u.SetOff(0x80000000u));

            ulong ul = 0;
            ul.SetOn(BitField.Bit.F63);
            Assert.True(ul.IsAnySet(BitField.Bit.F63));
            // Only the top bit is set, so a mask of all bits still finds exactly one, and that one
            // is 1UL << 63.
            Assert.True(ul.IsOneSet(ulong.MaxValue, out ulong oneUlong));
            Assert.Equal(1UL << 63, oneUlong);
        }

        [Fact]
        public void J12_BitOpKeepsSignedMasksToTheirOwnWidth()
        {
            long l = -1;
            // The narrow mask clears only its own bit: -1 with bit 0 cleared gives -2.
            Assert.Equal(-2L, l.SetOff(1u));

            ulong ul = ulong.MaxValue;
            Assert.Equal(ulong.MaxValue - 1, ul.SetOff(1u));
            // Each negative mask clears only 0x80000000 or 0x8000, and leaves every higher bit of
            // the ulong set.
            Assert.Equal(ulong.MaxValue - 1 - 0x80000000UL, ul.SetOff(int.MinValue));
            Assert.Equal(ulong.MaxValue - 1 - 0x80000000UL - 0x8000UL, ul.SetOff(short.MinValue));

            int i = -1;
            // Clearing a short.MinValue mask from -1 removes only bit 0x8000 and keeps the upper
            // 16 bits of the int, which gives ~0x8000.
            Assert.Equal(~0x8000, i.SetOff(short.MinValue));
            i = 0;
            Assert.Equal(0x8000, i.Toggle(short.MinValue));
            Assert.True(i.IsSet(short.MinValue));

            uint u = 0;
            Assert.Equal(0x8000u, u.Toggle(short.MinValue));
        }

        [Fact]
        public void J12_BitOpIsAnySetSeesTheSignBit()
        {
            // A value whose only set bit is the sign bit must still be reported by IsAnySet.
            int i = int.MinValue;
            Assert.True(i.IsAnySet(int.MinValue));
            Assert.True(i.IsAnySet(BitField.Bit.F31));

            long l = long.MinValue;
            Assert.True(l.IsAnySet(long.MinValue));
            Assert.True(l.IsAnySet(BitField.Bit.F63));
        }
    }
}
