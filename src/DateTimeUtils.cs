/*
 * Converts between DateTime and epoch-based seconds or Java millisecond timestamps, returning
 * local time, and compares calendar days.
 */
using UnityEngine;
using System;

public class DateTimeUtils {
    static readonly System.DateTime standardDate = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);

    public static System.DateTime JavaTimeStampToDateTime(double javaTimeStamp)
    {
        return standardDate.AddMilliseconds(javaTimeStamp).ToLocalTime();
    }

    public static System.DateTime TimestampToDateTime(int totalSecs)
    {
        // 10,000,000 ticks make a second; 90 gives epoch plus 90 seconds, converted to local time.
        return standardDate.AddTicks(((long)totalSecs) * 10000000).ToLocalTime();
    }
    /// <summary>
    /// 将c# DateTime时间格式转换为Unix时间戳格式
    /// </summary>
    /// <param name="dt">时间</param>
    /// <returns>int</returns>
    public static int DateTimeToTimestamp(System.DateTime dt)
    {
        dt = dt.ToUniversalTime();

        // Integer division drops any fraction of a second.
        return (int)((dt - standardDate).Ticks / 10000000);
    }

    /// <summary>  
    /// 精确比较年月日是否是同一天  
    /// </summary>  
    public static bool IsSameDate(System.DateTime dt1, System.DateTime dt2)
    {
        dt1 = dt1.ToLocalTime();
        dt2 = dt2.ToLocalTime();
        return dt1.Year == dt2.Year && dt1.DayOfYear == dt2.DayOfYear;
    }
}
