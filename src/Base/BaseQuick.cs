using UnityEngine;

namespace Base
{
    /// <summary>
    /// Small helpers.
    /// </summary>
    public static class BaseQuick
    {
        // A wait in real time, so it also ends while the game is paused (timeScale 0).
        public static WaitForSecondsRealtime WaitTime(float seconds)
        {
            return new WaitForSecondsRealtime(seconds);
        }

        // Minutes run past 59 ("65:07") unless showHours ("1:05:07"); padFirst pads the first field
        // ("05:07"); without showSeconds only the minutes; showUnits writes "5m 07s" instead of colons.
        public static string SecondsToTimeString(int seconds, bool showHours, bool padFirst, bool showSeconds, bool showUnits)
        {
            int minutes = seconds / 60;
            string text = "";
            if (showHours)
            {
                text = (minutes / 60).ToString(padFirst ? "00" : "0") + (showUnits ? "h " : ":");
                minutes %= 60;
            }
            text += minutes.ToString(showHours || padFirst ? "00" : "0") + (showUnits ? "m" : "");
            if (showSeconds)
                text += (showUnits ? " " : ":") + (seconds % 60).ToString("00") + (showUnits ? "s" : "");
            return text;
        }
    }
}
