/*
 * Formats a time in seconds as minutes'seconds"milliseconds using the shared StringUtils builder,
 * and returns a dash placeholder only for exactly zero.
 */
using UnityEngine;

public class TimeConverter {
	public TimeConverter(){}

	public static string SecondConvert(float time) {
		if (time!=0) {
            StringUtils.Clear();
            var StrBuilder = StringUtils.StringBuilder;
            // For 75.25 this gives min 1, sec 15 and mil 250, so the result is 1'15"250. Seconds
            // are padded to two digits and milliseconds to three.
            int min = (int)(time / 60);
			int sec = (int)(time % 60);
			int mil = (int)((time % 1) * 1000);
			StrBuilder.Append (min);
			StrBuilder.Append ('\'');
			if (sec < 10) {
				StrBuilder.Append ('0');
			}
			StrBuilder.Append (sec);
			StrBuilder.Append ("\"");
			if (mil < 10) {
				StrBuilder.Append ("00");
			} else if (mil < 100) {
				StrBuilder.Append ('0');
			}
			StrBuilder.Append (mil);
			return StrBuilder.ToString ();
		} else {
			return "-'--''---";
		}
	}
}
