/*
 * Holds a process-wide index into AdCallBackStatus, set on first read to 0 in the Prod environment
 * and 1 otherwise. Callers read it as a value or a name and cycle it with NextStatus.
 */
using System;
using EvroVan.Common;
using UnityEngine;

namespace EvroVan.AdSDK.Common
{
    public class AdDevModeManager
    {
        private static int index = -1;
        public static AdCallBackStatus GetStatus()
        {
            if (index == -1)
            {
                initStatus();
            }
            Debug.Log("current AdDevMode: " + (AdCallBackStatus)index);
            return (AdCallBackStatus)index;
        }

        public static String GetStatusString()
        {
            if (index == -1)
            {
                initStatus();
            }
            Debug.Log("current AdDevMode: " + (AdCallBackStatus)index);
            return Enum.GetName(typeof(AdCallBackStatus), index);
        }

        private static void initStatus()
        {
            index = 1;
            if (Constant.ENVIRONMENT == EnvironmentEnum.Prod)
            {
                index = 0;
            }
        }

        public static String NextStatus()
        {
            var list = Enum.GetValues(typeof(AdCallBackStatus));
            // NextStatus skips the lazy init, so from -1 it moves to 0. It wraps after the last
            // value; for example, with three values, 2 becomes 0.
            index++;
            if (index >= list.Length)
            {
                index = 0;
            }

            return Enum.GetName(typeof(AdCallBackStatus), index);
        }
    }
}
