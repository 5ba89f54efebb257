/* Stand-in for HALCON, the host of the DorlelinPackage extension package:
 * the HalconDotNet types that the package's .NET interface calls, and a
 * runtime that runs the package's operators in memory. */
using System;
using System.Runtime.InteropServices;

namespace HalconDotNet
{
  public enum HTupleType
  {
    INTEGER,
    DOUBLE
  }

  /* A tuple of values, each an int, a double or a string. */
  public class HTuple
  {
    private readonly object[] values;

    internal HTuple(params object[] values)
    {
      this.values = values;
    }

    public static implicit operator HTuple(int value) => new HTuple(value);
    public static implicit operator HTuple(double value) => new HTuple(value);
    public static implicit operator HTuple(string value) => new HTuple(value);

    public object this[int index] => values[index];
    public int I => (int)values[0];
    public double D => (double)values[0];
    public string S => (string)values[0];

    public void UnPinTuple()
    {
    }

    /* A number converted to the type; a string stays as it is. */
    internal static object ConvertTo(object value, HTupleType type)
    {
      return value is string ? value
        : type == HTupleType.INTEGER ? (int)Convert.ToDouble(value) : (object)Convert.ToDouble(value);
    }

    public static int LoadNew(IntPtr proc, int parIndex, int err, out HTuple tuple)
    {
      tuple = err == HalconAPI.MsgTrue ? HalconAPI.GetCall(proc).OutControls[parIndex] : null;
      return err;
    }

    public static int LoadNew(IntPtr proc, int parIndex, HTupleType type, int err, out HTuple tuple)
    {
      LoadNew(proc, parIndex, err, out tuple);
      if (err == HalconAPI.MsgTrue)
      {
        tuple = new HTuple(Array.ConvertAll(tuple.values, value => ConvertTo(value, type)));
      }
      return err;
    }
  }

  /* An image, of one or more channels of pixel values [row, column], or an
   * XLD contour through points (Rows[i], Cols[i]). */
  public class HObject
  {
    /// <summary>
    /// Pixel data is held here in managed arrays, unlike HALCON, where an HObject refers to an
    /// object kept by the HALCON runtime.
    /// </summary>
    public readonly double[][,] Channels;
    public readonly double[] Rows, Cols;

    public HObject(params double[][,] channels)
    {
      Channels = channels;
    }

    public HObject(double[] rows, double[] cols)
    {
      Rows = rows;
      Cols = cols;
    }

    public static int LoadNew(IntPtr proc, int parIndex, int err, out HObject obj)
    {
      obj = err == HalconAPI.MsgTrue ? HalconAPI.GetCall(proc).OutObjects[parIndex] : null;
      return err;
    }
  }

  public class HOperatorException : Exception
  {
    private readonly int errorCode;

    public HOperatorException(int errorCode, string info = null)
      : base("HALCON error #" + errorCode + (info == null ? "" : ": " + info))
    {
      this.errorCode = errorCode;
    }

    public int GetErrorCode() => errorCode;

    public static void throwInfo(int err, string info)
    {
      throw new HOperatorException(err, info);
    }
  }

  /* One call of an operator: inputs and outputs by parameter number. */
  internal class Call
  {
    public int Operator;
    public readonly HObject[] InObjects = new HObject[3], OutObjects = new HObject[3];
    public readonly HTuple[] InControls = new HTuple[3], OutControls = new HTuple[3];
  }

  public static class HalconAPI
  {
    /* H_MSG_TRUE: an operator ran. */
    internal const int MsgTrue = 2;

    /* HALCON's own operators come first, the package's follow. */
    private const int packageOffset = 1;

    /* The package's operators, in the order of the wrapper's localProcIndex. */
    private static readonly Action<Call>[] package =
    {
      Images.DetectLaserLine, Images.PfDrDemodColor, Images.PfDrDemod,
      Camera.PfGetCameraPropertyS, Camera.PfGetCameraProperty, Camera.PfGetCameraProperty,
      Camera.PfSetCameraProperty, Camera.PfInitUsb, Camera.PfClosePort, Camera.PfOpenPort,
      Camera.PfGetPropertyInfo, Camera.PfGetNumProperties, Camera.PfGetPortInfo,
      Camera.PfGetNumPort, Camera.PfGetVersion
    };

    [DllImport("DorlelinPackage", EntryPoint = "HDorlelinPackageSetOffset")]
    private static extern void HDorlelinPackageSetOffset(int offset);

    /* HALCON starts at the first call: it loads the package. */
    static HalconAPI()
    {
      HDorlelinPackageSetOffset(packageOffset);
    }

    internal static Call GetCall(IntPtr proc) => (Call)GCHandle.FromIntPtr(proc).Target;

    public static IntPtr PreCall(int procIndex)
    {
      return GCHandle.ToIntPtr(GCHandle.Alloc(new Call { Operator = procIndex }));
    }

    public static void Store(IntPtr proc, int parIndex, HObject inObject)
    {
      GetCall(proc).InObjects[parIndex] = inObject;
    }

    public static void Store(IntPtr proc, int parIndex, HTuple inControl)
    {
      GetCall(proc).InControls[parIndex] = inControl;
    }

    /* Outputs need no preparation here: the operator fills them. */
    public static void InitOCT(IntPtr proc, int parIndex)
    {
    }

    public static int CallProcedure(IntPtr proc)
    {
      Call call = GetCall(proc);
      try
      {
        package[call.Operator - packageOffset](call);
        return MsgTrue;
      }
      catch (HOperatorException e)
      {
        return e.GetErrorCode();
      }
    }

    public static void PostCall(IntPtr proc, int err)
    {
      GCHandle.FromIntPtr(proc).Free();
      if (err != MsgTrue)
      {
        throw new HOperatorException(err);
      }
    }
  }
}
