/*
 * Runs the image operators on small hand-built images whose expected outputs are traced by hand
 * below.
 */
using System;
using HalconDotNet;
using Xunit;
using static HalconDotNet.HDorlelinPackage;

namespace DorlelinPackage.Tests
{
  public class ImageTests
  {
    [Fact]
    public void DemodulatesSubframes()
    {
      /* Six subframes of 1 x 2; a value below the base offset 50 counts as 0. */
      var dr = new double[,] { { 51, 40 }, { 52, 60 }, { 53, 60 }, { 54, 60 }, { 55, 60 }, { 56, 60 } };
      PfDrDemod(new HObject(dr), out HObject demod);
      // Demod height is 6 / 6 = 1, so all six rows add into row 0: column 0 gives 1 + 2 + ... + 6
      // = 21, column 1 gives 0 + 5 * 10 = 50.
      Assert.Equal(new double[,] { { 21, 50 } }, demod.Channels[0]);
    }

    [Fact]
    public void DemodulatesColourPattern()
    {
      var dr = new double[12, 2];
      for (int r = 0; r < 12; r++)
      {
        for (int c = 0; c < 2; c++)
        {
          dr[r, c] = r < 2 ? 60 + 20 * r + 10 * c : 50;
        }
      }
      // Only rows 0 and 1 exceed 50, giving demod [[10, 20], [30, 40]]; the colour pixel is red
      // 10, green (20 + 30) / 2 = 25, blue 40.
      PfDrDemodColor(new HObject(dr), out HObject color);
      Assert.Equal(new[] { 10.0, 25, 40 }, Array.ConvertAll(color.Channels, channel => channel[0, 0]));
    }

    [Fact]
    public void DetectsLaserLine()
    {
      var first = new double[,] { { 9, 0, 0 }, { 0, 0, 9 }, { 0, 9, 0 } };
      var second = new double[,] { { 0, 0, 9 }, { 0, 0, 0 }, { 0, 9, 9 } };
      // Brightest rows are 0 2 1 in the first frame and 0 2 0 in the second, ties keeping the
      // lower row; with shift 1, column 0 gives |0 - 2|, column 1 |2 - 0|, column 2 has no
      // partner.
      DetectLaserLine(new HObject(first, second), out HObject disparity, out HObject laser, 1, "LAC_25C20000_002");
      Assert.Equal(new double[] { 0, 2, 1 }, laser.Rows);
      Assert.Equal(new double[] { 0, 1, 2 }, laser.Cols);
      Assert.Equal(new double[,] { { 2, 2, 0 } }, disparity.Channels[0]);
    }

    [Fact]
    public void RefusesWrongHeightOrCameraType()
    {
      var image = new HObject(new double[7, 2], new double[7, 2]);
      Assert.Equal(10000, Assert.Throws<HOperatorException>(() => PfDrDemod(image, out _)).GetErrorCode());
      Assert.Equal(1302, Assert.Throws<HOperatorException>(
        () => DetectLaserLine(image, out _, out _, 6, "other")).GetErrorCode());
    }
  }
}
