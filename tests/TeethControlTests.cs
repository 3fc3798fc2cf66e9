/*
 * Simulates left clicks on TeethControl at points on the upper row, on the lower row and between
 * the rows, checking SelectedTeeth and the number of SelectedTeethChanged events after each click.
 * It also checks that the primary checkbox switches the selection to primary tooth numbers. The
 * test runs with UseInternationalTeeth both false and true and expects the same codes in both
 * cases.
 */
using System.Drawing;
using System.Windows.Forms;
using DiamondIntegration;
using NorviTo;
using Xunit;

namespace Tests
{
    [Collection("Capture")]
    public class TeethControlTests
    {
        /// <summary>
        /// Presses the left mouse button on the control as a user does.
        /// </summary>
        private class ClickableTeethControl : TeethControl
        {
            /// <summary>
            /// OnMouseDown is protected, so this subclass exposes it; the event carries one click
            /// with the left button and no wheel delta.
            /// </summary>
            public void ClickAt(int x, int y) => OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
        }

        // Teeth are 36 x 90 at a 38 pixel pitch; the bitewings lie between the rows.
        private static Point Upper(int column) => new Point(column * 38 + 18, 45);
        /// <summary>
        /// For example, column 4 gives x = 4 * 38 + 18 = 170, so Upper(4) is (170, 45) and Lower(4)
        /// is (170, 181).
        /// </summary>
        private static Point Lower(int column) => new Point(column * 38 + 18, 181);

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ClicksSelectTeethAndBitewings(bool international)
        {
            CaptureSettings.UseInternationalTeeth = international;
            using (var teeth = new ClickableTeethControl())
            {
                var changes = 0;
                teeth.SelectedTeethChanged += (s, e) => changes++;

                // A point near the left edge, between the rows, selects the bitewing code 1846.
                teeth.ClickAt(64, 113);
                Assert.Equal(1846, teeth.SelectedTeeth);
                // A tooth click replaces the bitewing with 14; tooth 16 then joins 14 as the range
                // 1614, and a second click on 14 leaves only 16.
                teeth.ClickAt(Upper(4).X, Upper(4).Y);
                Assert.Equal(14, teeth.SelectedTeeth);
                teeth.ClickAt(Upper(2).X, Upper(2).Y);
                Assert.Equal(1614, teeth.SelectedTeeth);
                teeth.ClickAt(Upper(4).X, Upper(4).Y);
                Assert.Equal(16, teeth.SelectedTeeth);
                // 44 after 16 assigns 4416, the block of 16 to 14 and 46 to 44, which reads back in
                // index order.
                teeth.ClickAt(Lower(4).X, Lower(4).Y);
                Assert.Equal(1644, teeth.SelectedTeeth);
                // A second click on 44 removes it, leaving 16; tooth 12 then replaces 16 instead
                // of forming a range, and a second click on 12 clears the selection to 0.
                teeth.ClickAt(Lower(4).X, Lower(4).Y);
                Assert.Equal(16, teeth.SelectedTeeth);
                teeth.ClickAt(Upper(6).X, Upper(6).Y);
                Assert.Equal(12, teeth.SelectedTeeth);
                teeth.ClickAt(Upper(6).X, Upper(6).Y);
                Assert.Equal(0, teeth.SelectedTeeth);
                // Each of the eight clicks above changed the selection, so the event fired once
                // for each click.
                Assert.Equal(8, changes);

                teeth.ClickAt(Upper(5).X, Upper(5).Y);
                Assert.Equal(13, teeth.SelectedTeeth);
                // Checking the primary box turns 13 into 53, and tooth 51 then joins it as 5351.
                Ui.Find<CheckBox>(teeth, "checkBoxPrimary").Checked = true;
                Assert.Equal(53, teeth.SelectedTeeth);
                teeth.ClickAt(Upper(7).X, Upper(7).Y);
                Assert.Equal(5351, teeth.SelectedTeeth);
            }
        }
    }
}
