using System;
using System.Runtime.InteropServices;
using HalconDotNet;

namespace HalconDotNet
{
  /// <summary>
  /// Static wrappers around the procedures exported by the native DorlelinPackage library. Each one
  /// resolves its handle, stores inputs, calls the procedure, then loads outputs and releases the
  /// handle in that order.
  /// </summary>
  public class HDorlelinPackage
  {

    /// <summary>
    /// Holds -1 until the native library reports its offset. Any negative value means it has not
    /// been resolved yet and makes PreCallUser ask again.
    /// </summary>
    private static int offset = -1;

    [DllImport("DorlelinPackage", EntryPoint = "HDorlelinPackageGetOffset")]
    private static extern int HDorlelinPackageGetOffset();

    /// <summary>
    /// Turns a procedure index local to this library into a global HALCON procedure handle. The
    /// offset is fetched once and cached, so every later call costs only an addition.
    /// </summary>
    private static IntPtr PreCallUser(int localProcIndex)
    {
      /* Get address offset first time. */
      if (offset < 0)
      {
        offset = HDorlelinPackageGetOffset();

        /* If offset is still negative the library is probably not loaded
         * using a HDevelop extension executable. */
        if (offset < 0)
        {
          // A throwaway PreCall/PostCall pair goes through the HALCON interface before the offset
          // is asked for a second time. The handle it opens is closed straight away, so nothing is
          // left pending.
          IntPtr tmp = HalconAPI.PreCall(0);
          HalconAPI.PostCall(tmp, 2);
          offset = HDorlelinPackageGetOffset();

          /* If offset is still negative something went wrong. */
          if (offset < 0)
          {
            // Raises a HALCON operator exception instead of returning a handle built from a
            // negative offset.
            HOperatorException.throwInfo(2205, "<unknown>");
          }
        }
      }

      // The local index must match the procedure's position in the native library. Wrappers here
      // use 0 to 14, so reordering or inserting a procedure means renumbering the calls below.
      return HalconAPI.PreCall(offset + localProcIndex);
    }


    // Main procedures 
    /* Procedure `DetectLaserLine' */
    /// <summary>
    /// Segment and derive disparity of the shifted laser line.
    /// </summary>
    /// <param name="cameraType">
    /// camera type (default: 'LAC_25C20000_002')
    /// </param>
    /// <param name="frameCombineValue">
    /// mode for combining two consecutible frames
    ///  (default: 'left' + 'right shifted byy 6 columns')
    /// </param>
    /// <param name="disparityImage">
    /// Disparity image of the absolute pixel shift of
    /// the laser line between two captured frames
    /// </param>
    /// <param name="image">
    /// Recorded image of the laser line profile
    /// </param>
    /// <param name="laserXLD">
    /// Segmented laser line (monochrome light profile)
    /// </param>
    public static void DetectLaserLine(HObject image, out HObject disparityImage, out HObject laserXLD,
      HTuple frameCombineValue, HTuple cameraType)
    {



      IntPtr proc = PreCallUser(0);
      // Object and control parameters have separate index ranges. The image therefore takes object
      // slot 1 while cameraType takes control slot 1.
      HalconAPI.Store(proc, 1, image);
      HalconAPI.Store(proc, 0, frameCombineValue);
      HalconAPI.Store(proc, 1, cameraType);
      // Output object slots 1 and 2 are prepared before the call, and results are read back from
      // them after it.
      HalconAPI.InitOCT(proc, 1);
      HalconAPI.InitOCT(proc, 2);
      int err = HalconAPI.CallProcedure(proc);
      // Store pinned the input tuples for the native call. They are unpinned after it returns and
      // before any outputs are loaded.
      frameCombineValue.UnPinTuple();
      cameraType.UnPinTuple();
      int procResult = 0;
      // Each load takes the previous status and returns a new one. The first failure carries
      // through to PostCall, which reports it after the handle is released.
      procResult = HObject.LoadNew(proc, 1, err, out disparityImage);
      procResult = HObject.LoadNew(proc, 2, procResult, out laserXLD);
      HalconAPI.PostCall(proc, procResult);
      // Keeps the input image reachable until the native call has finished. Otherwise a collection
      // could finalize it while the procedure still uses it.
      GC.KeepAlive(image);
    }

    /* Procedure `PfDrDemodColor' */
    /// <summary>
    /// demodulates HDR images with 6 subframes, base offset 50 and color pattern
    /// </summary>
    /// <param name="DRImage">
    /// DRImage
    /// </param>
    /// <param name="demodImage">
    /// demodImage
    /// </param>
    public static void PfDrDemodColor(HObject DRImage, out HObject demodImage)
    {



      IntPtr proc = PreCallUser(1);
      HalconAPI.Store(proc, 1, DRImage);
      HalconAPI.InitOCT(proc, 1);
      int err = HalconAPI.CallProcedure(proc);
      int procResult = 0;
      procResult = HObject.LoadNew(proc, 1, err, out demodImage);
      HalconAPI.PostCall(proc, procResult);
      GC.KeepAlive(DRImage);
    }

    /* Procedure `PfDrDemod' */
    /// <summary>
    /// demodulates HDR images with 6 subframes and base offset 50
    /// </summary>
    /// <param name="DRImage">
    /// DRImage
    /// </param>
    /// <param name="demodImage">
    /// demodImage
    /// </param>
    public static void PfDrDemod(HObject DRImage, out HObject demodImage)
    {



      IntPtr proc = PreCallUser(2);
      HalconAPI.Store(proc, 1, DRImage);
      HalconAPI.InitOCT(proc, 1);
      int err = HalconAPI.CallProcedure(proc);
      int procResult = 0;
      procResult = HObject.LoadNew(proc, 1, err, out demodImage);
      HalconAPI.PostCall(proc, procResult);
      GC.KeepAlive(DRImage);
    }

    /* Procedure `PfGetCameraPropertyS' */
    /// <summary>
    /// PfGetCameraPropertyS
    /// </summary>
    /// <param name="port">
    /// port
    /// </param>
    /// <param name="property">
    /// property
    /// </param>
    /// <param name="value">
    /// value
    /// </param>
    public static void PfGetCameraPropertyS(HTuple port, HTuple property, out HTuple value)
    {



      IntPtr proc = PreCallUser(3);
      HalconAPI.Store(proc, 0, port);
      HalconAPI.Store(proc, 1, property);
      HalconAPI.InitOCT(proc, 0);
      int err = HalconAPI.CallProcedure(proc);
      port.UnPinTuple();
      property.UnPinTuple();
      int procResult = 0;
      procResult = HTuple.LoadNew(proc, 0, err, out value);
      HalconAPI.PostCall(proc, procResult);
    }

    /* Procedure `PfGetCameraPropertyI' */
    /// <summary>
    /// PfGetCameraPropertyI
    /// </summary>
    /// <param name="port">
    /// port
    /// </param>
    /// <param name="property">
    /// property
    /// </param>
    /// <param name="value">
    /// value
    /// </param>
    public static void PfGetCameraPropertyI(HTuple port, HTuple property, out HTuple value)
    {



      IntPtr proc = PreCallUser(4);
      HalconAPI.Store(proc, 0, port);
      HalconAPI.Store(proc, 1, property);
      HalconAPI.InitOCT(proc, 0);
      int err = HalconAPI.CallProcedure(proc);
      port.UnPinTuple();
      property.UnPinTuple();
      int procResult = 0;
      // The typed load fixes the output element type to integer. The S variant loads whatever type
      // the procedure returns, and the F variant asks for double.
      procResult = HTuple.LoadNew(proc, 0, HTupleType.INTEGER, err, out value);
      HalconAPI.PostCall(proc, procResult);
    }

    /* Procedure `PfGetCameraPropertyF' */
    /// <summary>
    /// PfGetCameraPropertyF
    /// </summary>
    /// <param name="port">
    /// port
    /// </param>
    /// <param name="property">
    /// property
    /// </param>
    /// <param name="value">
    /// value
    /// </param>
    public static void PfGetCameraPropertyF(HTuple port, HTuple property, out HTuple value)
    {



      IntPtr proc = PreCallUser(5);
      HalconAPI.Store(proc, 0, port);
      HalconAPI.Store(proc, 1, property);
      HalconAPI.InitOCT(proc, 0);
      int err = HalconAPI.CallProcedure(proc);
      port.UnPinTuple();
      property.UnPinTuple();
      int procResult = 0;
      procResult = HTuple.LoadNew(proc, 0, HTupleType.DOUBLE, err,
                                   out value);
      HalconAPI.PostCall(proc, procResult);
    }

    /* Procedure `PfSetCameraProperty' */
    /// <summary>
    /// PfSetCameraProperty
    /// </summary>
    /// <param name="port">
    /// port
    /// </param>
    /// <param name="property">
    /// property
    /// </param>
    /// <param name="value">
    /// value
    /// </param>
    public static void PfSetCameraProperty(HTuple port, HTuple property, HTuple value)
    {



      IntPtr proc = PreCallUser(6);
      HalconAPI.Store(proc, 0, port);
      HalconAPI.Store(proc, 1, property);
      HalconAPI.Store(proc, 2, value);
      int err = HalconAPI.CallProcedure(proc);
      port.UnPinTuple();
      property.UnPinTuple();
      value.UnPinTuple();
      // This procedure has no outputs, so the call status goes straight to PostCall.
      HalconAPI.PostCall(proc, err);
    }

    /* Procedure `PfInitUsb' */
    /// <summary>
    /// PfInitUsb
    /// </summary>
    /// <param name="name">
    /// name
    /// </param>
    public static void PfInitUsb(HTuple name)
    {



      IntPtr proc = PreCallUser(7);
      HalconAPI.Store(proc, 0, name);
      int err = HalconAPI.CallProcedure(proc);
      name.UnPinTuple();
      HalconAPI.PostCall(proc, err);
    }

    /* Procedure `PfClosePort' */
    /// <summary>
    /// PfClosePort
    /// </summary>
    /// <param name="port">
    /// port
    /// </param>
    public static void PfClosePort(HTuple port)
    {



      IntPtr proc = PreCallUser(8);
      HalconAPI.Store(proc, 0, port);
      int err = HalconAPI.CallProcedure(proc);
      port.UnPinTuple();
      HalconAPI.PostCall(proc, err);
    }

    /* Procedure `PfOpenPort' */
    /// <summary>
    /// PfOpenPort
    /// </summary>
    /// <param name="port">
    /// port
    /// </param>
    /// <param name="checkHigherBaudrate">
    /// checkHigherBaudrate
    /// </param>
    public static void PfOpenPort(HTuple port, HTuple checkHigherBaudrate)
    {



      IntPtr proc = PreCallUser(9);
      HalconAPI.Store(proc, 0, port);
      HalconAPI.Store(proc, 1, checkHigherBaudrate);
      int err = HalconAPI.CallProcedure(proc);
      port.UnPinTuple();
      checkHigherBaudrate.UnPinTuple();
      HalconAPI.PostCall(proc, err);
    }

    /* Procedure `PfGetPropertyInfo' */
    /// <summary>
    /// PfGetPropertyInfo
    /// </summary>
    /// <param name="port">
    /// port
    /// </param>
    /// <param name="propID">
    /// propID
    /// </param>
    /// <param name="propInfo">
    /// propInfo
    /// </param>
    /// <param name="propType">
    /// propType
    /// </param>
    /// <param name="propFlag">
    /// propFlag
    /// </param>
    public static void PfGetPropertyInfo(HTuple port, HTuple propID, out HTuple propInfo,
      out HTuple propType, out HTuple propFlag)
    {



      IntPtr proc = PreCallUser(10);
      HalconAPI.Store(proc, 0, port);
      HalconAPI.Store(proc, 1, propID);
      HalconAPI.InitOCT(proc, 0);
      HalconAPI.InitOCT(proc, 1);
      HalconAPI.InitOCT(proc, 2);
      int err = HalconAPI.CallProcedure(proc);
      port.UnPinTuple();
      propID.UnPinTuple();
      int procResult = 0;
      procResult = HTuple.LoadNew(proc, 0, err, out propInfo);
      // propType and propFlag are loaded as integers, while propInfo keeps the type the procedure
      // returns.
      procResult = HTuple.LoadNew(proc, 1, HTupleType.INTEGER, procResult,
        out propType);
      procResult = HTuple.LoadNew(proc, 2, HTupleType.INTEGER, procResult,
        out propFlag);
      HalconAPI.PostCall(proc, procResult);
    }

    /* Procedure `PfGetNumProperties' */
    /// <summary>
    /// get property information
    /// </summary>
    /// <param name="port">
    /// port
    /// </param>
    public static void PfGetNumProperties(HTuple port, out HTuple numProperties)
    {



      IntPtr proc = PreCallUser(11);
      HalconAPI.Store(proc, 0, port);
      HalconAPI.InitOCT(proc, 0);
      int err = HalconAPI.CallProcedure(proc);
      port.UnPinTuple();
      int procResult = 0;
      procResult = HTuple.LoadNew(proc, 0, HTupleType.INTEGER, err, out numProperties);
      HalconAPI.PostCall(proc, procResult);
    }

    /* Procedure `PfGetPortInfo' */
    /// <summary>
    /// get port information
    /// </summary>
    /// <param name="num">
    /// number of the port
    /// </param>
    /// <param name="portInfo">
    /// information about the port
    /// </param>
    public static void PfGetPortInfo(HTuple num, out HTuple portInfo)
    {



      IntPtr proc = PreCallUser(12);
      HalconAPI.Store(proc, 0, num);
      HalconAPI.InitOCT(proc, 0);
      int err = HalconAPI.CallProcedure(proc);
      num.UnPinTuple();
      int procResult = 0;
      procResult = HTuple.LoadNew(proc, 0, err, out portInfo);
      HalconAPI.PostCall(proc, procResult);
    }

    /* Procedure `PfGetNumPort' */
    /// <summary>
    /// PfGetNumPort
    /// </summary>
    /// <param name="numPort">
    /// numPort
    /// </param>
    public static void PfGetNumPort(out HTuple numPort)
    {



      // There are no inputs, only output control slot 0, so nothing needs unpinning after the
      // call.
      IntPtr proc = PreCallUser(13);
      HalconAPI.InitOCT(proc, 0);
      int err = HalconAPI.CallProcedure(proc);
      int procResult = 0;
      procResult = HTuple.LoadNew(proc, 0, HTupleType.INTEGER, err, out numPort);
      HalconAPI.PostCall(proc, procResult);
    }

    /* Procedure `PfGetVersion' */
    /// <summary>
    /// PfGetVersion
    /// </summary>
    /// <param name="port">
    /// port
    /// </param>
    /// <param name="version">
    /// version
    /// </param>
    public static void PfGetVersion(HTuple port, out HTuple version)
    {



      IntPtr proc = PreCallUser(14);
      HalconAPI.Store(proc, 0, port);
      HalconAPI.InitOCT(proc, 0);
      int err = HalconAPI.CallProcedure(proc);
      port.UnPinTuple();
      int procResult = 0;
      procResult = HTuple.LoadNew(proc, 0, err, out version);
      HalconAPI.PostCall(proc, procResult);
    }
  }

}
