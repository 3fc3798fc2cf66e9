/*
 * Draws a two-row dental chart in a WinForms control and lets the user pick one tooth or a span of
 * teeth, which it reports as one integer. The selection is stored only in each Tooth's Selected
 * flag. The SelectedTeeth getter scans those flags and encodes the first and last selected slots
 * as first*100+last. The setter decodes a code through DexisTeethToFdiTeeth and rewrites the
 * flags. A mouse click reads the current code, builds a new one, assigns it and raises
 * SelectedTeethChanged. The primary-teeth checkbox decides which tooth numbers are reported and
 * how far a second click may reach.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NorviTo;

namespace DiamondIntegration
{
  public class TeethControl : UserControl
  {
    /// <summary>
    /// Holds 32 slots: 0–15 form the upper row and 16–31 the lower row, drawn left to right. The
    /// Fdi arrays use the same slot order.
    /// </summary>
    private readonly Tooth[] _teeth;

    #region Initialize
    /// <summary>
    /// Assigns tooth numbers by slot, then lays out three rows: the upper teeth, the bitewing
    /// buttons and the lower teeth. Cells in a row are 2 px apart, and each row starts 2 px below
    /// the bottom of the row above.
    /// </summary>
    public TeethControl()
    {
      InitializeComponent();

      // Both image arrays are instance fields, so the numbers and bounds written below belong to
      // this control alone.
      _teeth = NorviTo.CaptureSettings.UseInternationalTeeth ? _internationalTeeth : _universalTeeth;

      for(int i = 0; i < _teeth.Length; i++)
      {
        _teeth[i].Permanent = FdiPermanents[i];
        _teeth[i].Primary = FdiPrimaries[i];
      }

      // Every upper cell takes the size of slot 0's image, and DrawImage scales each bitmap into
      // its cell.
      int left = 0, top = 0, width = _teeth[0].Image.Width, height = _teeth[0].Image.Height;
      for(int i = 0; i < 16; i++)
      {
        _teeth[i].Bounds = new Rectangle(left, top, width, height);
        left += width + 2; // 2 for BW border
      }

      top = _teeth[0].Bounds.Bottom + 2;
      width = _bitewings[0].Image.Width;
      height = _bitewings[0].Image.Height;
      // This is the horizontal centre of slot 2. Bitewing 0 ends there and bitewing 1 starts
      // there. With 30 px teeth, slot 2 spans 64–94, so the pair meets at 79.
      left = _teeth[2].Bounds.Right - (_teeth[2].Bounds.Width / 2);
      _bitewings[0].Bounds = new Rectangle(left - width, top, width, height);
      _bitewings[1].Bounds = new Rectangle(left, top, width, height);
      left = _teeth[13].Bounds.Right - (_teeth[13].Bounds.Width / 2);
      _bitewings[2].Bounds = new Rectangle(left - width, top, width, height);
      _bitewings[3].Bounds = new Rectangle(left, top, width, height);

      left = 0;
      top = _bitewings[0].Bounds.Bottom + 2;
      width = _teeth[16].Image.Width;
      height = _teeth[16].Image.Height;
      for(int i = 16; i < 32; i++)
      {
        _teeth[i].Bounds = new Rectangle(left, top, width, height);
        left += width + 2; // 2 for BW border
      }
    }

    /// <summary>
    /// Gives the permanent tooth number for each slot.
    /// </summary>
    private static readonly int[] FdiPermanents = {
      18, 17, 16, 15, 14, 13, 12, 11, 21, 22, 23, 24, 25, 26, 27, 28, 48, 47, 46,
      45, 44, 43, 42, 41, 31, 32, 33, 34, 35, 36, 37, 38
    };
    /// <summary>
    /// Gives the primary tooth number for each slot. Slots with no primary tooth keep the permanent
    /// number, such as 18, 17 and 16 in slots 0–2.
    /// </summary>
    private static readonly int[] FdiPrimaries = {
      18, 17, 16, 55, 54, 53, 52, 51, 61, 62, 63, 64, 65, 26, 27, 28, 48, 47, 46,
      85, 84, 83, 82, 81, 71, 72, 73, 74, 75, 36, 37, 38
    };
    /// <summary>
    /// Entry k-1 is the number that universal tooth k converts to. Only UniversalToothToFdiTooth
    /// reads it.
    /// </summary>
    private static readonly int[] FdiUniversal = {
      18, 17, 16, 15, 14, 13, 12, 11, 21, 22, 23, 24, 25, 26, 27, 28, 38, 37, 36,
      35, 34, 33, 32, 31, 41, 42, 43, 44, 45, 46, 47, 48
    };
    #endregion Initialize

    #region Interface
    public event EventHandler SelectedTeethChanged;

    /// <summary>
    /// Returns 0 when nothing is selected, the tooth number for one tooth, and first*100+last for a
    /// span. The numbers are primary or permanent as the checkbox says.
    /// </summary>
    public int SelectedTeeth
    {
      get
      {
        if(_teeth == null)
          return 0;

        int firstTooth = 0,
            secondTooth = 0;
        // Scans forward for the first selected slot and backward for the last. With slots 2–4 and
        // 18–20 selected, first is 16 and last is 44, giving 1644.
        for(int i = 0; i < 32; i++)
        {
          if(_teeth[i].Selected)
          {
            firstTooth = checkBoxPrimary.Checked ? _teeth[i].Primary : _teeth[i].Permanent;
            break;
          }
        }

        for(int i = 31; i >= 0; i--)
        {
          if(_teeth[i].Selected)
          {
            secondTooth = checkBoxPrimary.Checked ? _teeth[i].Primary : _teeth[i].Permanent;
            break;
          }
        }

        // With one tooth, or none, both scans give the same number. The leading half is zeroed so
        // the code is just that number, or 0.
        if(firstTooth == secondTooth)
          firstTooth = 0;

        return firstTooth * 100 + secondTooth;
      }
      // The setter does not raise SelectedTeethChanged. A code of 0 or an unknown code decodes to
      // an empty array and clears every tooth.
      set
      {
        if(_teeth == null)
          return;

        var fdiTeeth = DexisTeethToFdiTeeth(value);

        // A slot is selected if either of its numbers is listed, whatever the checkbox shows. For
        // example, 55 selects slot 3.
        for(int i = 0; i < 32; i++)
          _teeth[i].Selected = fdiTeeth.Contains(_teeth[i].Permanent) || fdiTeeth.Contains(_teeth[i].Primary);

        Refresh();
      }
    }

    /// <summary>
    /// Expands a code into the list of tooth numbers it covers, taken from one row or from both.
    /// </summary>
    public static int[] DexisTeethToFdiTeeth(int dexisTeeth)
    {
      var teeth = new List<int>();

      int firstTooth = dexisTeeth / 100,
          lastTooth = dexisTeeth % 100;
      // A single-tooth code, such as 14, becomes the one-slot range 14–14.
      if(firstTooth == 0) firstTooth = lastTooth;

      // Any half above 50 makes the output use primary numbers. For 1855, the output is 18, 17,
      // 16, 55.
      var primary = firstTooth > 50 || lastTooth > 50;
      var firstIndex = Array.IndexOf(FdiPermanents, firstTooth);
      var lastIndex = Array.IndexOf(FdiPermanents, lastTooth);
      if(firstIndex == -1) firstIndex = Array.IndexOf(FdiPrimaries, firstTooth);
      if(lastIndex == -1) lastIndex = Array.IndexOf(FdiPrimaries, lastTooth);
      // Returns an empty array for 0 or any number not found in either table.
      if(firstIndex == -1 || lastIndex == -1) return new int[0];

      // Swapping the slots lets 1416 and 1614 give the same result.
      if(firstIndex > lastIndex)
      {
        var t = firstIndex;
        firstIndex = lastIndex;
        lastIndex = t;
      }

      var list = primary ? FdiPrimaries : FdiPermanents;
      // When both slots are in one row, every slot between them is taken.
      if((firstIndex < 16 && lastIndex < 16) || (firstIndex > 15 && lastIndex > 15))
      {
        for(int i = firstIndex; i <= lastIndex; i++)
          teeth.Add(list[i]);
      }
      else
      {
        // Across arches, the same column span is taken on both rows. For 1644,
        // firstIndex = 2 and lastIndex = 20, giving 16–14 and 46–44.
        var upperStart = Math.Min(firstIndex, lastIndex - 16);
        var upperEnd = Math.Max(firstIndex, lastIndex - 16);
        var lowerStart = Math.Min(firstIndex + 16, lastIndex);
        var lowerEnd = Math.Max(firstIndex + 16, lastIndex);

        for(int i = upperStart; i <= upperEnd; i++)
          teeth.Add(list[i]);

        for(int i = lowerStart; i <= lowerEnd; i++)
          teeth.Add(list[i]);
      }

      return teeth.ToArray();
    }

    /// <summary>
    /// Converts a universal tooth label to a tooth number. Numbers 1–32 go through FdiUniversal, so
    /// "1" gives 18 and "17" gives 38. Letters A–T give primary teeth.
    /// </summary>
    public static int UniversalToothToFdiTooth(string universal)
    {
      int num;
      // Numbers outside 1–32, such as "0" or "33", fall through to the letter switch and throw
      // there.
      if(int.TryParse(universal, out num) && num >= 1 && num <= FdiUniversal.Length)
        return FdiUniversal[num - 1];

      // int.TryParse returns false for null, so a null label reaches ToUpperInvariant and throws a
      // NullReferenceException.
      switch(universal.ToUpperInvariant())
      {
      case "A": return 55;
      case "B": return 54;
      case "C": return 53;
      case "D": return 52;
      case "E": return 51;
      case "F": return 61;
      case "G": return 62;
      case "H": return 63;
      case "I": return 64;
      case "J": return 65;
      case "K": return 75;
      case "L": return 74;
      case "M": return 73;
      case "N": return 72;
      case "O": return 71;
      case "P": return 81;
      case "Q": return 82;
      case "R": return 83;
      case "S": return 84;
      case "T": return 85;
      default: throw new Exception("Invalid universal tooth: " + universal);
      }
    }

    /// <summary>
    /// Sets how many columns a second click may be from the first tooth and still extend it to a
    /// span. The limit is 6 with primary teeth checked and 4 otherwise.
    /// </summary>
    private int BoundsWidth => checkBoxPrimary.Checked ? 6 : 4;
    #endregion Interface

    #region Events
    /// <summary>
    /// Draws every tooth, using its selected or normal image, then draws the four bitewing buttons
    /// in the middle row.
    /// </summary>
    private void TeethControl_Paint(object sender, PaintEventArgs e)
    {
      if(_teeth == null)
        return;

      NorviTo.PaintUtility.SetHighQualityPaint(e.Graphics);

      for(int i = 0; i < 32; i++)
        e.Graphics.DrawImage(_teeth[i].Selected ? _teeth[i].SelectedImage : _teeth[i].Image, _teeth[i].Bounds);

      for(int i = 0; i < 4; i++)
        e.Graphics.DrawImage(_bitewings[i].Image, _bitewings[i].Bounds);
    }

    /// <summary>
    /// Handles only single left clicks. A bitewing button is hit-tested first, so it takes priority
    /// over teeth.
    /// </summary>
    private void TeethControl_MouseDown(object sender, MouseEventArgs e)
    {
      if(e.Button != MouseButtons.Left || e.Clicks != 1)
        return;

      var bitewing = _bitewings.FirstOrDefault(b => b.Bounds.Contains(e.Location));
      if(bitewing != null)
      {
        // Each button sets a span across both arches. For 1846, slots 0 and 18 give upper slots
        // 0–2 (18, 17, 16) and lower slots 16–18 (48, 47, 46).
        switch(bitewing.Index)
        {
        case 0: SelectedTeeth = 1846; break; // R
        case 1: SelectedTeeth = 1644; break; // L
        case 2: SelectedTeeth = 2436; break; // R
        case 3: SelectedTeeth = 2638; break; // L
        }

        Refresh();

        SelectedTeethChanged?.Invoke(this, EventArgs.Empty);
      }
      else
      {
        var tooth = _teeth.FirstOrDefault(t => t.Bounds.Contains(e.Location));
        if(tooth == null)
          return;

        // The clicked tooth's number follows the checkbox, so it matches the numbers the getter
        // returns.
        var clickedTooth = checkBoxPrimary.Checked ? tooth.Primary : tooth.Permanent;
        // Here firstTooth is the first selected tooth (0 if only one is selected), and lastTooth is
        // the last or only one.
        var firstTooth = SelectedTeeth / 100;
        var lastTooth = SelectedTeeth % 100;

        // Clicking a selected tooth cuts the selection to one tooth. With 1614, clicking 16 leaves
        // 14, while clicking 15 or 14 leaves 16. With only 16 selected, firstTooth is 0, so the
        // click assigns 0 and clears all.
        if(tooth.Selected)
        {
          SelectedTeeth = firstTooth == clickedTooth ? lastTooth : firstTooth;
        }
        else
        {
          // Here no tooth or one tooth is selected. Nothing selected means the click selects just
          // the clicked tooth.
          if(firstTooth == 0)
          {
            if(lastTooth == 0)
            {
              SelectedTeeth = clickedTooth;
            }
            else
            {
              // One tooth is already selected. Both teeth are looked up in the permanent table
              // first, then the primary table.
              var clickedIndex = Array.IndexOf(FdiPermanents, clickedTooth);
              var lastIndex = Array.IndexOf(FdiPermanents, lastTooth);
              if(clickedIndex == -1) clickedIndex = Array.IndexOf(FdiPrimaries, clickedTooth);
              if(lastIndex == -1) lastIndex = Array.IndexOf(FdiPrimaries, lastTooth);
              // Folding lower slots onto 0–15 compares columns only, so a tooth straight across
              // the arch counts as adjacent.
              if(clickedIndex > 15) clickedIndex -= 16;
              if(lastIndex > 15) lastIndex -= 16;

              // With 14 selected (column 4), clicking 16 (column 2) gives 2 < 4 and so 1614.
              // Clicking 44 (slot 20, column 4) gives 4414, which selects 14 and 44. Clicking 18
              // (column 0) gives 4, which is not under 4, so only 18 stays selected.
              if(Math.Abs(clickedIndex - lastIndex) < BoundsWidth)
                SelectedTeeth = (clickedTooth * 100) + lastTooth;
              else
                SelectedTeeth = clickedTooth;
            }
          }
          else
          {
            // When a span is already selected, clicking an unselected tooth starts over with that
            // tooth alone.
            SelectedTeeth = clickedTooth;
          }
        }

        Refresh();

        SelectedTeethChanged?.Invoke(this, EventArgs.Empty);
      }
    }
    #endregion Events

    #region Teeth Types
    /// <summary>
    /// Holds one chart slot. Permanent and Primary are filled in by slot in the constructor, and
    /// Bounds is set by the layout code.
    /// </summary>
    private class Tooth
    {
      public int Permanent { get; set; }
      public int Primary { get; set; }
      public Bitmap Image { get; set; }
      public Bitmap SelectedImage { get; set; }
      public Rectangle Bounds { get; set; }
      public bool Selected { get; set; }
    }

    /// <summary>
    /// The order must follow FdiPermanents, because the constructor numbers the entries by index.
    /// The loops also need exactly 32 entries.
    /// </summary>
    private readonly Tooth[] _universalTeeth = new Tooth[]
    {
      new Tooth { Image = Properties.Resources._18, SelectedImage = Properties.Resources._18S },
      new Tooth { Image = Properties.Resources._17, SelectedImage = Properties.Resources._17S },
      new Tooth { Image = Properties.Resources._16, SelectedImage = Properties.Resources._16S },
      new Tooth { Image = Properties.Resources._15, SelectedImage = Properties.Resources._15S },
      new Tooth { Image = Properties.Resources._14, SelectedImage = Properties.Resources._14S },
      new Tooth { Image = Properties.Resources._13, SelectedImage = Properties.Resources._13S },
      new Tooth { Image = Properties.Resources._12, SelectedImage = Properties.Resources._12S },
      new Tooth { Image = Properties.Resources._11, SelectedImage = Properties.Resources._11S },

      new Tooth { Image = Properties.Resources._21, SelectedImage = Properties.Resources._21S },
      new Tooth { Image = Properties.Resources._22, SelectedImage = Properties.Resources._22S },
      new Tooth { Image = Properties.Resources._23, SelectedImage = Properties.Resources._23S },
      new Tooth { Image = Properties.Resources._24, SelectedImage = Properties.Resources._24S },
      new Tooth { Image = Properties.Resources._25, SelectedImage = Properties.Resources._25S },
      new Tooth { Image = Properties.Resources._26, SelectedImage = Properties.Resources._26S },
      new Tooth { Image = Properties.Resources._27, SelectedImage = Properties.Resources._27S },
      new Tooth { Image = Properties.Resources._28, SelectedImage = Properties.Resources._28S },

      new Tooth { Image = Properties.Resources._48, SelectedImage = Properties.Resources._48S },
      new Tooth { Image = Properties.Resources._47, SelectedImage = Properties.Resources._47S },
      new Tooth { Image = Properties.Resources._46, SelectedImage = Properties.Resources._46S },
      new Tooth { Image = Properties.Resources._45, SelectedImage = Properties.Resources._45S },
      new Tooth { Image = Properties.Resources._44, SelectedImage = Properties.Resources._44S },
      new Tooth { Image = Properties.Resources._43, SelectedImage = Properties.Resources._43S },
      new Tooth { Image = Properties.Resources._42, SelectedImage = Properties.Resources._42S },
      new Tooth { Image = Properties.Resources._41, SelectedImage = Properties.Resources._41S },

      new Tooth { Image = Properties.Resources._31, SelectedImage = Properties.Resources._31S },
      new Tooth { Image = Properties.Resources._32, SelectedImage = Properties.Resources._32S },
      new Tooth { Image = Properties.Resources._33, SelectedImage = Properties.Resources._33S },
      new Tooth { Image = Properties.Resources._34, SelectedImage = Properties.Resources._34S },
      new Tooth { Image = Properties.Resources._35, SelectedImage = Properties.Resources._35S },
      new Tooth { Image = Properties.Resources._36, SelectedImage = Properties.Resources._36S },
      new Tooth { Image = Properties.Resources._37, SelectedImage = Properties.Resources._37S },
      new Tooth { Image = Properties.Resources._38, SelectedImage = Properties.Resources._38S },
    };

    /// <summary>
    /// This array has the same slot order and count as the universal set, but uses the other image
    /// set.
    /// </summary>
    private readonly Tooth[] _internationalTeeth = new Tooth[]
    {
      new Tooth { Image = Properties.Resources.I18, SelectedImage = Properties.Resources.I18S },
      new Tooth { Image = Properties.Resources.I17, SelectedImage = Properties.Resources.I17S },
      new Tooth { Image = Properties.Resources.I16, SelectedImage = Properties.Resources.I16S },
      new Tooth { Image = Properties.Resources.I15, SelectedImage = Properties.Resources.I15S },
      new Tooth { Image = Properties.Resources.I14, SelectedImage = Properties.Resources.I14S },
      new Tooth { Image = Properties.Resources.I13, SelectedImage = Properties.Resources.I13S },
      new Tooth { Image = Properties.Resources.I12, SelectedImage = Properties.Resources.I12S },
      new Tooth { Image = Properties.Resources.I11, SelectedImage = Properties.Resources.I11S },

      new Tooth { Image = Properties.Resources.I21, SelectedImage = Properties.Resources.I21S },
      new Tooth { Image = Properties.Resources.I22, SelectedImage = Properties.Resources.I22S },
      new Tooth { Image = Properties.Resources.I23, SelectedImage = Properties.Resources.I23S },
      new Tooth { Image = Properties.Resources.I24, SelectedImage = Properties.Resources.I24S },
      new Tooth { Image = Properties.Resources.I25, SelectedImage = Properties.Resources.I25S },
      new Tooth { Image = Properties.Resources.I26, SelectedImage = Properties.Resources.I26S },
      new Tooth { Image = Properties.Resources.I27, SelectedImage = Properties.Resources.I27S },
      new Tooth { Image = Properties.Resources.I28, SelectedImage = Properties.Resources.I28S },

      new Tooth { Image = Properties.Resources.I48, SelectedImage = Properties.Resources.I48S },
      new Tooth { Image = Properties.Resources.I47, SelectedImage = Properties.Resources.I47S },
      new Tooth { Image = Properties.Resources.I46, SelectedImage = Properties.Resources.I46S },
      new Tooth { Image = Properties.Resources.I45, SelectedImage = Properties.Resources.I45S },
      new Tooth { Image = Properties.Resources.I44, SelectedImage = Properties.Resources.I44S },
      new Tooth { Image = Properties.Resources.I43, SelectedImage = Properties.Resources.I43S },
      new Tooth { Image = Properties.Resources.I42, SelectedImage = Properties.Resources.I42S },
      new Tooth { Image = Properties.Resources.I41, SelectedImage = Properties.Resources.I41S },

      new Tooth { Image = Properties.Resources.I31, SelectedImage = Properties.Resources.I31S },
      new Tooth { Image = Properties.Resources.I32, SelectedImage = Properties.Resources.I32S },
      new Tooth { Image = Properties.Resources.I33, SelectedImage = Properties.Resources.I33S },
      new Tooth { Image = Properties.Resources.I34, SelectedImage = Properties.Resources.I34S },
      new Tooth { Image = Properties.Resources.I35, SelectedImage = Properties.Resources.I35S },
      new Tooth { Image = Properties.Resources.I36, SelectedImage = Properties.Resources.I36S },
      new Tooth { Image = Properties.Resources.I37, SelectedImage = Properties.Resources.I37S },
      new Tooth { Image = Properties.Resources.I38, SelectedImage = Properties.Resources.I38S },
    };

    /// <summary>
    /// Index picks the preset span in the click handler.
    /// </summary>
    private class BW
    {
      public int Index { get; set; }
      public Bitmap Image { get; set; }
      public Rectangle Bounds { get; set; }
    }

    /// <summary>
    /// All four buttons share one bitmap. The constructor places them left and right of the centres
    /// of slots 2 and 13.
    /// </summary>
    private readonly BW[] _bitewings = new BW[]
    {
      new BW { Index = 0, Image = Properties.Resources.BW },
      new BW { Index = 1, Image = Properties.Resources.BW },
      new BW { Index = 2, Image = Properties.Resources.BW },
      new BW { Index = 3, Image = Properties.Resources.BW },
    };
    #endregion Teeth Types

    #region Designer
    private IContainer components;
    private CheckBox checkBoxPrimary;

    /// <summary>
    /// Disposes the designer container when disposing, then defers to the base control.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if(disposing && components != null)
        components.Dispose();

      base.Dispose(disposing);
    }

    /// <summary>
    /// Creates the checkbox that the getter and click handler read, sizes the control, and wires
    /// the Paint and MouseDown handlers.
    /// </summary>
    private void InitializeComponent()
    {
      checkBoxPrimary = new CheckBox();
      SuspendLayout();

      checkBoxPrimary.AutoSize = true;
      checkBoxPrimary.Location = new Point(255, 105);
      checkBoxPrimary.Name = "checkBoxPrimary";
      checkBoxPrimary.Size = new Size(113, 17);
      checkBoxPrimary.TabIndex = 15;
      checkBoxPrimary.Text = "Use Primary Teeth";
      checkBoxPrimary.UseVisualStyleBackColor = true;

      AutoScaleDimensions = new SizeF(6F, 13F);
      AutoScaleMode = AutoScaleMode.Font;
      BackColor = Color.White;
      Controls.Add(checkBoxPrimary);
      Margin = new Padding(3, 0, 3, 0);
      Name = "TeethControl";
      Size = new Size(622, 226);
      Paint += new PaintEventHandler(TeethControl_Paint);
      MouseDown += new MouseEventHandler(TeethControl_MouseDown);
      ResumeLayout(false);
      PerformLayout();
    }
    #endregion Designer
  }
}
