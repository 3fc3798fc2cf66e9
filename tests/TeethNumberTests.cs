/*
 * Checks the static tooth-number conversions: DexisTeethToFdiTeeth expands a code into each FDI
 * tooth it covers, and UniversalToothToFdiTooth maps Universal numbers and letters to FDI numbers.
 */
using System;
using DiamondIntegration;
using Xunit;

namespace Tests
{
    [Collection("Capture")]
    public class TeethNumberTests
    {
        [Fact]
        public void DexisTeethToFdiTeeth_GivesEachToothOfTheRange()
        {
            Assert.Equal(new[] { 16 }, TeethControl.DexisTeethToFdiTeeth(16));
            // A range runs from its second number down to its first, and a range that crosses the
            // arches, such as 1644, lists the upper teeth and then the lower ones; 1999 ends on no
            // valid tooth and gives none.
            Assert.Equal(new[] { 17, 16, 15, 14 }, TeethControl.DexisTeethToFdiTeeth(1417));
            Assert.Equal(new[] { 16, 15, 14, 46, 45, 44 }, TeethControl.DexisTeethToFdiTeeth(1644));
            Assert.Equal(new[] { 55, 54, 53 }, TeethControl.DexisTeethToFdiTeeth(5355));
            Assert.Empty(TeethControl.DexisTeethToFdiTeeth(1999));
        }

        [Fact]
        public void UniversalToothToFdiTooth_MapsNumbersAndLetters()
        {
            Assert.Equal(18, TeethControl.UniversalToothToFdiTooth("1"));
            Assert.Equal(38, TeethControl.UniversalToothToFdiTooth("17"));
            Assert.Equal(55, TeethControl.UniversalToothToFdiTooth("a"));
            Assert.Equal(85, TeethControl.UniversalToothToFdiTooth("T"));
            // Assert.Throws needs the exact Exception type, so the code must throw a plain
            // Exception for 33, not a subclass.
            Assert.Throws<Exception>(() => TeethControl.UniversalToothToFdiTooth("33"));
        }
    }
}
