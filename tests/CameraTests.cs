/*
 * Exercises the camera operators through the package wrapper against cameras held in one static
 * port list that outlives each test. PfInitUsb appends a port only for a name not yet listed, so
 * tests look their camera up by name through Find instead of assuming a port number. Open
 * registers, finds and opens a camera, which every operator needing an open port requires first.
 */
using System;
using System.Collections.Generic;
using HalconDotNet;
using Xunit;
using static HalconDotNet.HDorlelinPackage;

namespace DorlelinPackage.Tests
{
  /* The ports are shared: each test uses a camera of its own name. */
  public class CameraTests
  {
    /// <summary>
    /// Scans ports from 0 up to the current count and returns the first whose name matches, or -1
    /// when none does.
    /// </summary>
    private static int Find(string name)
    {
      PfGetNumPort(out HTuple numPort);
      for (int port = 0; port < numPort.I; port++)
      {
        PfGetPortInfo(port, out HTuple portInfo);
        if (portInfo.S == name)
        {
          return port;
        }
      }
      return -1;
    }

    private static int Open(string name)
    {
      PfInitUsb(name);
      int port = Find(name);
      PfOpenPort(port, 0);
      return port;
    }

    /// <summary>
    /// Fails unless the call throws HOperatorException, and returns its error code.
    /// </summary>
    private static int Error(Action call) => Assert.Throws<HOperatorException>(call).GetErrorCode();

    [Fact]
    public void FindsPorts()
    {
      PfInitUsb("find");
      PfGetNumPort(out HTuple before);
      // Repeating a known name adds no port, so only "find 2" raises the count; being appended, it
      // lands at index before.I.
      PfInitUsb("find");
      PfInitUsb("find 2");
      PfGetNumPort(out HTuple after);
      PfGetPortInfo(before.I, out HTuple portInfo);
      Assert.Equal(before.I + 1, after.I);
      Assert.Equal("find 2", portInfo.S);
      Assert.NotEqual(-1, Find("find"));
    }

    [Fact]
    public void OpensAndClosesPort()
    {
      int port = Open("open");
      PfGetNumProperties(port, out HTuple numProperties);
      PfClosePort(port);
      Assert.Equal(4, numProperties.I);
      // The port is closed now, so the same query fails with 1301.
      Assert.Equal(1301, Error(() => PfGetNumProperties(port, out _)));
    }

    [Fact]
    public void ReadsProperty()
    {
      int port = Open("read");
      PfGetCameraPropertyS(port, "WindowWidth", out HTuple text);
      PfGetCameraPropertyI(port, "WindowWidth", out HTuple width);
      PfGetCameraPropertyF(port, "WindowWidth", out HTuple widthF);
      // The stored ExposureTime is the double 10.0; read through the integer getter it gives 10.
      PfGetCameraPropertyI(port, "ExposureTime", out HTuple exposureI);
      Assert.Equal("640", text.S);
      Assert.Equal(640, width.I);
      Assert.Equal(640.0, widthF.D);
      Assert.Equal(10, exposureI.I);
    }

    [Fact]
    public void SetsProperty()
    {
      int port = Open("set");
      PfSetCameraProperty(port, "WindowHeight", 240);
      // The int 2 is stored as a double because ExposureTime already holds one, and 2.0 formats
      // invariantly as "2".
      PfSetCameraProperty(port, "ExposureTime", 2);
      PfGetCameraPropertyI(port, "WindowHeight", out HTuple height);
      PfGetCameraPropertyS(port, "ExposureTime", out HTuple exposure);
      Assert.Equal(240, height.I);
      Assert.Equal("2", exposure.S);
    }

    [Fact]
    public void ListsProperties()
    {
      int port = Open("list");
      PfGetNumProperties(port, out HTuple numProperties);
      var listed = new List<string>();
      for (int id = 0; id < numProperties.I; id++)
      {
        PfGetPropertyInfo(port, id, out HTuple propInfo, out HTuple propType, out HTuple propFlag);
        listed.Add(propInfo.S + " " + propType.I + " " + propFlag.I);
      }
      Assert.Equal(new[]
      {
        "WindowWidth " + Camera.Integer + " " + Camera.ReadWrite,
        "WindowHeight " + Camera.Integer + " " + Camera.ReadWrite,
        "ExposureTime " + Camera.Float + " " + Camera.ReadWrite,
        "Name " + Camera.String + " " + Camera.ReadOnly
      }, listed);
    }

    [Fact]
    public void GivesVersion()
    {
      PfGetVersion(Open("version"), out HTuple version);
      Assert.Equal("1.0", version.S);
    }

    [Fact]
    public void RefusesMissingOrClosedPort()
    {
      PfInitUsb("closed");
      int closed = Find("closed");
      PfGetNumPort(out HTuple numPort);
      // numPort is one past the last valid index.
      Assert.Equal(1301, Error(() => PfGetPortInfo(numPort, out _)));
      // "closed" is registered but never opened.
      Assert.Equal(1301, Error(() => PfGetVersion(closed, out _)));
    }

    [Fact]
    public void RefusesMissingOrReadOnlyProperty()
    {
      int port = Open("errors");
      Assert.Equal(1302, Error(() => PfGetCameraPropertyF(port, "Gain", out _)));
      // The four properties have ids 0 to 3.
      Assert.Equal(1302, Error(() => PfGetPropertyInfo(port, 4, out _, out _, out _)));
      Assert.Equal(1302, Error(() => PfSetCameraProperty(port, "Name", "other")));
    }
  }
}
