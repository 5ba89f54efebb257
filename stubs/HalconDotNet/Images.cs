/* Stand-in for the package's image operators: in HALCON the package's native
 * code runs them with the camera maker's image algorithms, which can't be had
 * here, so these are plain versions computed from the input. */
using System;

namespace HalconDotNet
{
  internal static class Images
  {
    private const int subframes = 6, baseOffset = 50;

    /* The stand-in's error number for a DR image of the wrong height. */
    private const int WrongHeight = 10000;

    /* Each pixel: the sum over the subframes, one under the other, of
     * (value - baseOffset), a term below 0 counting as 0. */
    private static double[,] Demod(HObject drImage)
    {
      double[,] dr = drImage.Channels[0];
      if (dr.GetLength(0) % subframes != 0)
      {
        throw new HOperatorException(WrongHeight);
      }
      var demod = new double[dr.GetLength(0) / subframes, dr.GetLength(1)];
      for (int r = 0; r < dr.GetLength(0); r++)
      {
        for (int c = 0; c < dr.GetLength(1); c++)
        {
          demod[r % demod.GetLength(0), c] += Math.Max(dr[r, c] - baseOffset, 0);
        }
      }
      return demod;
    }

    internal static void PfDrDemod(Call call)
    {
      call.OutObjects[1] = new HObject(Demod(call.InObjects[1]));
    }

    /* The colour pattern: red green / green blue. */
    internal static void PfDrDemodColor(Call call)
    {
      double[,] demod = Demod(call.InObjects[1]);
      int height = demod.GetLength(0) / 2, width = demod.GetLength(1) / 2;
      double[,] red = new double[height, width], green = new double[height, width], blue = new double[height, width];
      for (int r = 0; r < height; r++)
      {
        for (int c = 0; c < width; c++)
        {
          red[r, c] = demod[2 * r, 2 * c];
          green[r, c] = (demod[2 * r, 2 * c + 1] + demod[2 * r + 1, 2 * c]) / 2;
          blue[r, c] = demod[2 * r + 1, 2 * c + 1];
        }
      }
      call.OutObjects[1] = new HObject(red, green, blue);
    }

    /* In each column, the row of its brightest pixel, the first such. */
    private static double[] LineRows(double[,] frame)
    {
      var rows = new double[frame.GetLength(1)];
      for (int c = 0; c < rows.Length; c++)
      {
        for (int r = 1; r < frame.GetLength(0); r++)
        {
          if (frame[r, c] > frame[(int)rows[c], c])
          {
            rows[c] = r;
          }
        }
      }
      return rows;
    }

    /* The image holds two frames; the second is shifted by frameCombineValue columns. */
    internal static void DetectLaserLine(Call call)
    {
      if (call.InControls[1].S != "LAC_25C20000_002")
      {
        throw new HOperatorException(1302);
      }
      double[] first = LineRows(call.InObjects[1].Channels[0]), second = LineRows(call.InObjects[1].Channels[1]);
      int shift = call.InControls[0].I;
      var disparity = new double[1, first.Length];
      var cols = new double[first.Length];
      for (int c = 0; c < first.Length; c++)
      {
        cols[c] = c;
        if (c + shift >= 0 && c + shift < first.Length)
        {
          disparity[0, c] = Math.Abs(first[c] - second[c + shift]);
        }
      }
      call.OutObjects[1] = new HObject(disparity);
      call.OutObjects[2] = new HObject(first, cols);
    }
  }
}
