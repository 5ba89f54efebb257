/* Stand-in for the cameras that the DorlelinPackage drives on its ports, and
 * for the package's camera operators: no camera is attached here, so each
 * port holds a plain camera in memory. */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace HalconDotNet
{
  public class Camera
  {
    /* Codes of a property's type and flag, as PfGetPropertyInfo gives them. */
    public const int Integer = 0, Float = 1, String = 2;
    public const int ReadWrite = 0, ReadOnly = 1;

    private static readonly List<Camera> ports = new List<Camera>();

    private readonly string name;
    private readonly string version = "1.0";
    private bool open;
    private readonly string[] properties = { "WindowWidth", "WindowHeight", "ExposureTime", "Name" };
    private readonly object[] values;

    private Camera(string name)
    {
      this.name = name;
      values = new object[] { 640, 480, 10.0, name };
    }

    private bool IsReadOnly(int id) => properties[id] == "Name";

    /* The camera on the port of control parameter 1. */
    private static Camera Port(Call call)
    {
      int port = call.InControls[0].I;
      if (port < 0 || port >= ports.Count)
      {
        throw new HOperatorException(1301);
      }
      return ports[port];
    }

    private static Camera OpenPort(Call call)
    {
      Camera camera = Port(call);
      if (!camera.open)
      {
        throw new HOperatorException(1301);
      }
      return camera;
    }

    /* The index of the property named by control parameter 2. */
    private int Property(Call call)
    {
      int id = Array.IndexOf(properties, call.InControls[1].S);
      if (id < 0)
      {
        throw new HOperatorException(1302);
      }
      return id;
    }

    internal static void PfInitUsb(Call call)
    {
      string name = call.InControls[0].S;
      if (!ports.Exists(camera => camera.name == name))
      {
        ports.Add(new Camera(name));
      }
    }

    internal static void PfGetNumPort(Call call)
    {
      call.OutControls[0] = ports.Count;
    }

    internal static void PfGetPortInfo(Call call)
    {
      call.OutControls[0] = Port(call).name;
    }

    /* There is no serial link here, so checkHigherBaudrate changes nothing. */
    internal static void PfOpenPort(Call call)
    {
      Port(call).open = true;
    }

    internal static void PfClosePort(Call call)
    {
      OpenPort(call).open = false;
    }

    internal static void PfGetNumProperties(Call call)
    {
      call.OutControls[0] = OpenPort(call).properties.Length;
    }

    internal static void PfGetPropertyInfo(Call call)
    {
      Camera camera = OpenPort(call);
      int id = call.InControls[1].I;
      if (id < 0 || id >= camera.properties.Length)
      {
        throw new HOperatorException(1302);
      }
      object value = camera.values[id];
      call.OutControls[0] = camera.properties[id];
      call.OutControls[1] = value is int ? Integer : value is double ? Float : String;
      call.OutControls[2] = camera.IsReadOnly(id) ? ReadOnly : ReadWrite;
    }

    internal static void PfGetCameraPropertyS(Call call)
    {
      Camera camera = OpenPort(call);
      call.OutControls[0] = Convert.ToString(camera.values[camera.Property(call)], CultureInfo.InvariantCulture);
    }

    /* PfGetCameraPropertyI and ...F: the wrapper loads the value as its type. */
    internal static void PfGetCameraProperty(Call call)
    {
      Camera camera = OpenPort(call);
      call.OutControls[0] = new HTuple(camera.values[camera.Property(call)]);
    }

    internal static void PfSetCameraProperty(Call call)
    {
      Camera camera = OpenPort(call);
      int id = camera.Property(call);
      if (camera.IsReadOnly(id))
      {
        throw new HOperatorException(1302);
      }
      /* Only numeric properties can be set. */
      HTupleType type = camera.values[id] is int ? HTupleType.INTEGER : HTupleType.DOUBLE;
      camera.values[id] = HTuple.ConvertTo(call.InControls[2][0], type);
    }

    internal static void PfGetVersion(Call call)
    {
      call.OutControls[0] = OpenPort(call).version;
    }
  }
}
