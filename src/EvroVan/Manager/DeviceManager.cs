using UnityEngine;

namespace EvroVan.Manager
{
    public class DeviceManager
    {
		public static float DPI;

		/**
		 * dpi = sqrt( (x-resolution)^2 + (y-resolution)^2 ) / js screen inch
		 * e.g iphone6:  dpi = sqrt (1334^2 + 750^2)  / 4.7 = 325
		 * Galaxy S7 :   dpi = sqrt (2560^2 + 1440^2) / 5.1 = 576.34
		 */
		public static void GetScreenDpi()  {
			DPI = Screen.dpi;
		}

    }
}
