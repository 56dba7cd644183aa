// Stand-in for WiimoteLib, which can't be had here: the Wii remote is a device, and none is ever
// found, so Connect throws a WiimoteException as WiimoteLib does without a remote (see README.md).
using System;
using System.Drawing;

namespace WiimoteLib
{
	public enum InputReport { IRAccel = 0x33 }

	public class WiimoteException : Exception
	{
		public WiimoteException(string message) : base(message) { }
	}

	public class Wiimote
	{
		public event EventHandler<WiimoteChangedEventArgs> WiimoteChanged;

		public void Connect()
		{
			throw new WiimoteException("Wiimote not found in HID device list.");
		}

		public void SetReportType(InputReport type, bool continuous) { }

		public void SetLEDs(bool led1, bool led2, bool led3, bool led4) { }
	}

	public class WiimoteChangedEventArgs : EventArgs
	{
		public WiimoteState WiimoteState;
	}

	public class WiimoteState
	{
		public IRState IRState;
		public AccelState AccelState;
	}

	public struct IRState
	{
		public IRSensor[] IRSensors;
	}

	public struct IRSensor
	{
		public bool Found;
		public PointF Position;
		public int Size;
	}

	public struct AccelState
	{
		public Point3F Values;
	}

	public struct Point3F
	{
		public float X, Y, Z;
	}
}
