using System;
using System.Linq;
using HalconDotNet;
using static HalconDotNet.HDorlelinPackage;

/* Find a USB camera and open its port. */
PfInitUsb("LAC_25C20000_002");
// PfInitUsb adds a port only for a new name, and ports keep their order, so port 0 is this camera
// only when no other has been initialised.
PfGetPortInfo(0, out HTuple portInfo);
PfOpenPort(0, 0);
Console.WriteLine("port 0: " + portInfo.S);

/* Read and set a property, then close the port. */
PfGetCameraPropertyF(0, "ExposureTime", out HTuple exposure);
// The first read is kept, so the doubled value can be compared with the second read.
PfSetCameraProperty(0, "ExposureTime", exposure.D * 2);
PfGetCameraPropertyF(0, "ExposureTime", out HTuple doubled);
PfClosePort(0);
Console.WriteLine("exposure time: " + exposure.D + ", set to " + doubled.D);

/* A DR image of 6 subframes of 2 x 2 pixels: subframe k holds 50 + k + 10 * column. */
var dr = new double[12, 2];
for (int r = 0; r < 12; r++)
{
  // Integer division makes rows 2k and 2k + 1 both hold 50 + k, so each subframe is two rows tall.
  dr[r, 0] = 50 + r / 2;
  dr[r, 1] = 60 + r / 2;
}
PfDrDemod(new HObject(dr), out HObject demod);
PfDrDemodColor(new HObject(dr), out HObject color);
Console.WriteLine("demodulated: " + string.Join(" ", demod.Channels[0].Cast<double>()));
Console.WriteLine("colour (red green blue): " + string.Join(" ", color.Channels.Select(c => c[0, 0])));

/* Two frames of 3 x 8 pixels: the line lies in row 1, then in row 2. */
double[,] first = new double[3, 8], second = new double[3, 8];
for (int c = 0; c < 8; c++)
{
  first[1, c] = second[2, c] = 255;
}
DetectLaserLine(new HObject(first, second), out HObject disparity, out HObject laser,
  6, "LAC_25C20000_002");
Console.WriteLine("laser line rows: " + string.Join(" ", laser.Rows));
Console.WriteLine("disparity: " + string.Join(" ", disparity.Channels[0].Cast<double>()));
