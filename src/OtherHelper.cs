/*
 * Converts local times to second counts, age labels and padded date or clock strings, and gates
 * Unity console logging behind one static switch. DateHelper keeps no state; every DebugHelper
 * overload reads the shared CanUse flag, and the titled overloads put a colored title line before
 * the body.
 */
using UnityEngine;
using System;

#region Date
/// <summary>
/// 날짜 관련
/// </summary>
public class DateHelper : ScriptableObject
{
    #region 날짜와 시간
    /// <summary>
    /// 현재 시각을 초 단위 long으로 반환
    /// </summary>
    public static long Tick()
    {
        return Tick(DateTime.Now);
    }

    public static long Tick(DateTime time)
    {
        // Ticks are 100-nanosecond units since 0001-01-01, so dividing by 10,000,000 yields whole
        // seconds and drops the fraction.
        return time.Ticks / 10000000L;
    }

    public static string TimeDiff(DateTime a, DateTime b)
    {
        // The difference is negative when a is earlier than b, and a negative value also falls
        // into the first branch.
        double diffSec = (a - b).TotalSeconds;

        if (diffSec < 60.0)
        {
            return "1min-";
        }
        else if (diffSec < 3600.0)
        {
            // Each branch floors to whole units, so 150 seconds gives "2min" and 7200 seconds
            // gives "2hour".
            int min = Mathf.FloorToInt((float)(diffSec / 60f));
            return string.Format("{0}min", min);
        }
        else if (diffSec < 3600.0 * 24)
        {
            int hour = Mathf.FloorToInt((float)(diffSec / 3600f));
            return string.Format("{0}hour", hour);
        }
        else
        {
            int day = Mathf.FloorToInt((float)(diffSec / (3600f * 24f)));
            return string.Format("{0}day", day);
        }
    }

    public static string GetDateString(DateTime dt, string sepereter = "/")
    {
        return dt.Year.ToString("0000") + sepereter + dt.Month.ToString("00") + sepereter + dt.Day.ToString("00");
    }

    public static string GetTimeString(DateTime dt, string sepereter = ":")
    {
        return dt.Hour.ToString("00") + sepereter + dt.Minute.ToString("00") + sepereter + dt.Second.ToString("00");
    }

    public static string GetTimeShortString(DateTime dt, string sepereter = ":")
    {
        return dt.Hour.ToString("00") + sepereter + dt.Minute.ToString("00");
    }

    public static string SecToTimeFormat(long sec)
    {
        TimeSpan time = TimeSpan.FromSeconds(sec);
        // TimeSpan.Hours leaves out whole days, so 90000 seconds (25 hours) prints as 01:00:00.
        return string.Format("{0}:{1}:{2}", time.Hours.ToString("00"), time.Minutes.ToString("00"), time.Seconds.ToString("00"));
    }

    /// <summary>
    /// A값이 B와 C사이에 있는지
    /// </summary>
    public static bool IsInLifespanTime(DateTime Target, DateTime MinVal, DateTime MaxVal)
    {
        // Both bounds are exclusive, so a Target equal to MinVal or MaxVal returns false.
        if (Target <= MinVal) return false;
        if (Target >= MaxVal) return false;

        return true;
    }
    #endregion

    /// <summary>
    /// 현재 시각을 게임 데이라 데이트로 변환합니다.
    /// </summary>
    public static DateTime CurrentDate(DateTime Target)
    {
        // Stepping back five hours before taking the date moves the date change to 05:00. For
        // example, 03:00 on the 10th maps to the 9th, and 06:00 maps to the 10th.
        return Target.AddHours(-5).Date;
    }
}
#endregion

#region Debug
/// <summary>
/// CanUse가 켜져 있을 때만 로그를 출력합니다.
/// </summary>
public class DebugHelper
{
    /// <summary>
    /// While this keeps its default of false, every logging call does nothing.
    /// </summary>
    public static bool CanUse = false;

    public static void L(object Body)
    {
        if (CanUse)
        {
            Debug.Log(Body);
        }
    }

    public static void L(object Body, string Title)
    {
        if (CanUse)
        {
            // This call goes through the untitled overload, which checks CanUse again.
            L(string.Format("<color=#{2}>{0}</color>\n{1}", Title, Body.ToString(), RandomDarkColor()));
        }
    }

    public static void W(object Body)
    {
        if (CanUse)
        {
            Debug.LogWarning(Body);
        }
    }

    public static void W(object Body, string Title)
    {
        if (CanUse)
        {
            W(string.Format("<color=#{2}>{0}</color>\n{1}", Title, Body.ToString(), RandomDarkColor()));
        }
    }

    public static void E(object Body)
    {
        if (CanUse)
        {
            Debug.LogError(Body);
        }
    }

    public static void E(object Body, string Title)
    {
        if (CanUse)
        {
            E(string.Format("<color=#{2}>{0}</color>\n{1}", Title, Body.ToString(), RandomDarkColor()));
        }
    }

    public static void A(bool Result)
    {
        if (CanUse)
        {
        }
    }

    public static void AN(object Target)
    {
        if (CanUse)
        {
        }
    }


    static string RandomDarkColor()
    {
        string[] colorList = { "F00", "0F0", "00F", "F0F" };
        // The int overload of Range excludes its upper bound, so the index runs from 0 to 3.
        return colorList[UnityEngine.Random.Range(0, colorList.Length)];
    }
}

/// <summary>
/// Static members resolve through this subclass, so DB.L(...) is the same call as
/// DebugHelper.L(...).
/// </summary>
public class DB : DebugHelper { }
#endregion
