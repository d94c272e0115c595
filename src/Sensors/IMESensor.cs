/*
 * Reports whether the input method editor of the focused window is open, as IME_Mode 1 or 0.
 * RetrieveData finds the focused window of the foreground thread, gets its default IME window and
 * sends that window IME control messages. Any failed step returns early, which leaves the previous
 * value in Data.
 */
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using CyneRex.PetiteMonitor.Core;
using static CyneRex.PetiteMonitor.Core.Win32;

namespace CyneRex.PetiteMonitor.Sensors;

public class IMESensor : Sensor
{
	public static readonly SensorDescription Description
		= new("IMESensor", typeof(IMESensor));

	public IMESensor() : base() { }

	protected override void Dispose(bool disposing)
	{
		base.Dispose(disposing);
	}

	public override void Start()
	{
		Data[IndicatorDataSource.IME_Mode] = 0;
	}

	public override List<IndicatorDataSource> GetAvailableDataSources()
		=> [ IndicatorDataSource.IME_Mode ];

	public override bool IgnoreError => true;

	public override void RetrieveData()
	{
		GUITHREADINFO GuiInfo;
		nint? ImeWindowHandle = null;

		bool? IsOpen = null;

		GuiInfo = new();
		// GetGUIThreadInfo requires cbSize to hold the structure's size before the call.
		GuiInfo.cbSize = Marshal.SizeOf(GuiInfo);

		bool result = Win32.GetGUIThreadInfo(0, ref GuiInfo);

		if ( result == false )
		{
			return;
		}

		ImeWindowHandle = Win32.ImmGetDefaultIMEWnd(GuiInfo.hwndFocus);

		if ( ImeWindowHandle == IntPtr.Zero )
		{
			return;
		}

		// The conversion-mode reply is not used; only the error check after it decides whether the
		// open status is queried.
		Win32.SendMessage(ImeWindowHandle.Value, WM.IME_CONTROL, IMC.GETCONVERSIONMODE, IntPtr.Zero);

		if ( Marshal.GetLastWin32Error() != 0 )
		{
			return;
		}

		IsOpen = Win32.SendMessage(ImeWindowHandle.Value, WM.IME_CONTROL, IMC.GETOPENSTATUS, IntPtr.Zero) != 0;

		if ( Marshal.GetLastWin32Error() != 0 )
		{
			return;
		}

		if ( IsOpen == true )
		{
			Data[IndicatorDataSource.IME_Mode] = 1;
		}
		else
		{
			Data[IndicatorDataSource.IME_Mode] = 0;
		}
	}
}
